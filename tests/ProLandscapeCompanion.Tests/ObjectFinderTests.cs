/*
 * Every test gets its own database file in a unique temp folder, built by
 * VendorServer.Server.BuildDatabase, plus a symbol resolver. ObjectFinder.Instance is shared, and
 * its database path and resolver are static, so the constructor sets both and Dispose sets them
 * back to null and deletes the folder. The tests check reads, edits, catalogue queries and what
 * happens when the database file is missing.
 */
using System;
using System.IO;
using System.Linq;
using ProPresenter;
using Xunit;

namespace ProLandscapeCompanion.Tests
{
	/// <summary>ObjectFinder over a mobile database built from the shipped schema and the vendor server's rows, in a temp folder.</summary>
	public class ObjectFinderTests : IDisposable
	{
		readonly string dir = Path.Combine(Path.GetTempPath(), "objectfinder-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// The shared instance, so only the static settings above separate one test from another.
		/// </summary>
		readonly ObjectFinder finder = ObjectFinder.Instance;

		public ObjectFinderTests()
		{
			Directory.CreateDirectory(dir);
			ObjectFinder.DatabaseFile = Path.Combine(dir, "mobile.db");
			VendorServer.Server.BuildDatabase(ObjectFinder.DatabaseFile);
			// Maps the symbol name tree_1 to 7001 and every other name to 0; the favourites read
			// their SymbolID through it.
			ObjectFinder.SymbolResource = name => name == "tree_1" ? 7001 : 0;
		}

		public void Dispose()
		{
			ObjectFinder.DatabaseFile = null;
			ObjectFinder.SymbolResource = null;
			Directory.Delete(dir, true);
		}

		[Fact]
		public void FavouritesAreThePlantsByNameWithTheirTypeAndSymbol()
		{
			var favs = finder.GetFavoriteObjects();
			// Favourites come back sorted by name under the current culture.
			Assert.Equal(favs.Select(f => f.Name).OrderBy(n => n, StringComparer.CurrentCulture), favs.Select(f => f.Name));
			// Only category ids 1 to 3 appear; the hardscape item on the last line of this test is
			// left out.
			Assert.Equal(new[] { 1, 2, 3 }, favs.Select(f => f.nCategoryID).Distinct().OrderBy(n => n));
			var serviceberry = favs.Single(f => f.Name == "Apple Serviceberry");
			Assert.Equal((1, "Trees", "Deciduous Trees", "tree_1", 7001), (serviceberry.ObjectID, serviceberry.Category, serviceberry.SubCategory, serviceberry.SymbolName, serviceberry.SymbolID));
			Assert.DoesNotContain(favs, f => f.Name == "Holland Paver");
		}

		[Fact]
		public void ObjectDataIsFoundByIdOrElseByName()
		{
			var item = new ObjectsDataItem();
			// A nonzero id is looked up by id, and the name is not used.
			Assert.True(finder.GetObjectData(item, 6, "ignored"));
			Assert.Equal(("Black-eyed Susan", "Perennials", 3, "12.50", "1 gal"), (item.CommonName, item.Category, item.CategoryID, item.Price, item.Size));
			item = new ObjectsDataItem();
			// An id of 0 falls back to a lookup by name, which fills in the matching ObjectID.
			Assert.True(finder.GetObjectData(item, 0, "Red Maple"));
			Assert.Equal(2, item.ObjectID);
			// An unknown nonzero id fails even though the name exists, so the name is a fallback
			// only for id 0.
			Assert.False(finder.GetObjectData(new ObjectsDataItem(), 999, "Red Maple"));

			var info = new ObjectsInfoItem();
			Assert.True(finder.GetObjectInfo(info, 4));
			Assert.Equal(("Hydrangea macrophylla", "Blue"), (info.BotanicalName, info.Color));
			var card = new InfoDataItem();
			Assert.True(finder.GetInfoData(card));
			Assert.Equal(("Vendor Nursery", "24.0.1"), (card.Company, card.Version));
		}

		[Fact]
		public void EditsArePersistedAndSymbolsReplaced()
		{
			Assert.True(finder.EditPrice(6, "", "14.75"));
			Assert.True(finder.EditSize(6, "", "2 gal"));
			Assert.True(finder.EditDescription(6, "", "Deer resistant"));
			// Edits return true when the row exists and false for an unknown id, and they are read
			// back through GetObjectInfo.
			Assert.False(finder.EditPrice(999, "", "1.00"));
			var item = new ObjectsInfoItem();
			finder.GetObjectInfo(item, 6);
			Assert.Equal(("14.75", "2 gal", "Deer resistant"), (item.Price, item.Size, item.Description));

			Assert.True(finder.EditSymbolID(1, "tree", 42));
			Assert.Equal(42, finder.GetFavoriteObjects().Single(f => f.ObjectID == 1).SymbolID);
			// Deleting a symbol works once; CreateSymbol then succeeds only while none exists, so
			// the first value, 43, is the one kept.
			Assert.True(finder.DeleteSymbol(2));
			Assert.False(finder.DeleteSymbol(2));
			Assert.True(finder.CreateSymbol(2, 43));
			Assert.False(finder.CreateSymbol(2, 44));
			Assert.Equal(43, finder.GetFavoriteObjects().Single(f => f.ObjectID == 2).SymbolID);
		}

		[Fact]
		public void CatalogueListsCategoriesObjectsAndSearches()
		{
			var cats = finder.GetCategories();
			// Categories are listed in alphabetical order, each with its subcategories and their
			// object counts.
			Assert.Equal(new[] { "Hardscape", "Perennials", "Tall Shrubs", "Trees" }, cats.Select(c => c.Category.CategoryName));
			var trees = cats.Single(c => c.Category.Id == 1);
			Assert.Equal(new[] { ("Deciduous Trees", 2), ("Evergreen Trees", 1) }, trees.SubCategories.Select(s => (s.SubCategoryName, s.Count)));
			// Objects for id 11 are returned in name order, each with a remote thumbnail URL.
			var objects = finder.GetObjects(11);
			Assert.Equal(new[] { "Apple Serviceberry", "Red Maple" }, objects.Select(o => o.Name));
			Assert.StartsWith("http://www.vendor.example/", objects[0].RemoteThumbnailImageUrl);
			Assert.Equal(new[] { "Red Maple" }, finder.FindObjects("acer").Select(o => o.Name));
		}

		[Fact]
		public void WithoutADatabaseNothingIsFoundAndNothingEdited()
		{
			// Pointing at a file that does not exist: queries return empty or false, edits fail,
			// and the file is not created.
			ObjectFinder.DatabaseFile = Path.Combine(dir, "missing.db");
			Assert.Empty(finder.GetFavoriteObjects());
			Assert.False(finder.GetInfoData(new InfoDataItem()));
			Assert.False(finder.EditPrice(1, "", "1"));
			Assert.False(File.Exists(ObjectFinder.DatabaseFile));
		}
	}
}
