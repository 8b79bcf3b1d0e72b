using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace ProPresenter
{
	/// <summary>
	/// Look-ups and edits in the mobile database (DatabaseFile, set by App with the folders; its
	/// schema is Data/mobile.sql). With no database file, look-ups find nothing and edits fail.
	/// </summary>
	public class ObjectFinder
	{
		public static readonly ObjectFinder Instance = new ObjectFinder();
		public static string DatabaseFile;
		/// <summary>The raw resource id of a symbol name (set by the app); used where a symbol row has no id.</summary>
		public static Func<string, int> SymbolResource;

		const string ObjectColumns = "SELECT o.ObjectID AS ID, o.ObjectID, o.PictureID, s.CategoryID, o.SubCategoryID AS SubcategoryID, c.Name AS Category, s.Name AS Subcategory, "
			+ "o.CommonName, o.BotanicalName, o.MobileName, o.Zone, o.Size, o.Price{0} FROM Objects o "
			+ "JOIN SubCategories s ON s.SubCategoryID = o.SubCategoryID JOIN Categories c ON c.CategoryID = s.CategoryID ";
		const string InfoColumns = ", o.Color, o.Soil, o.Description, o.TypicalHeight, o.MaximumHeight, o.Width, o.ImageContributor, o.ContributorWebSite";
		const string LandscapeObjectColumns = "SELECT CommonName AS Name, BotanicalName AS Botanical, ThumbnailUrl AS RemoteThumbnailImageUrl, ImageUrl AS RemoteImageUrl, ObjectID, PictureID FROM Objects ";
		// An object is found by its id, or by its common name when no id is given.
		const string ById = "(o.ObjectID = @p0 OR (@p0 < 1 AND o.CommonName = @p1))";

		/// <summary>The plan's favourite plants with their symbols and plant types, by name.</summary>
		public List<LandscapeFavObject> GetFavoriteObjects()
		{
			var list = Query<LandscapeFavObject>("SELECT o.CommonName AS Name, o.ObjectID, c.Name AS Category, s.Name AS SubCategory, y.SymbolName, IFNULL(y.SymbolID, 0) AS SymbolID, c.CategoryID AS nCategoryID "
				+ "FROM Favorites f JOIN Objects o ON o.ObjectID = f.ObjectID JOIN SubCategories s ON s.SubCategoryID = o.SubCategoryID JOIN Categories c ON c.CategoryID = s.CategoryID "
				+ "LEFT JOIN Symbols y ON y.ObjectID = f.ObjectID ORDER BY o.CommonName");
			foreach (var fav in list)
				if (fav.SymbolID == 0 && !string.IsNullOrEmpty(fav.SymbolName) && SymbolResource != null) fav.SymbolID = SymbolResource(fav.SymbolName);
			return list;
		}

		public bool GetObjectData(ObjectsDataItem item, int nObjectID, string sName) { return Read(item, string.Format(ObjectColumns, "") + "WHERE " + ById, nObjectID, sName); }

		public bool GetObjectInfo(ObjectsInfoItem item, int nObjectID) { return Read(item, string.Format(ObjectColumns, InfoColumns) + "WHERE " + ById, nObjectID, ""); }

		public bool GetInfoData(InfoDataItem item) { return Read(item, "SELECT * FROM Info LIMIT 1"); }

		public bool EditPrice(int nObjectID, string sName, string sPrice) { return Edit("Price", nObjectID, sName, sPrice); }

		public bool EditDescription(int nObjectID, string sName, string sDescription) { return Edit("Description", nObjectID, sName, sDescription); }

		public bool EditSize(int nObjectID, string sName, string sSize) { return Edit("Size", nObjectID, sName, sSize); }

		/// <summary>Sets the favourite's symbol (its id and name), adding the symbol row if it has none.</summary>
		public bool EditSymbolID(int nObjectID, string sSymbolName, int nSymbolID)
		{
			return Execute("INSERT INTO Symbols (ObjectID, SymbolID, SymbolName) VALUES (@p0, @p1, @p2) "
				+ "ON CONFLICT (ObjectID) DO UPDATE SET SymbolID = excluded.SymbolID, SymbolName = excluded.SymbolName", nObjectID, nSymbolID, sSymbolName) > 0;
		}

		public bool DeleteSymbol(int nObjectID) { return Execute("DELETE FROM Symbols WHERE ObjectID = @p0", nObjectID) > 0; }

		public bool CreateSymbol(int nObjectID, int nSymbolID) { return Execute("INSERT INTO Symbols (ObjectID, SymbolID) VALUES (@p0, @p1)", nObjectID, nSymbolID) > 0; }

		/// <summary>The catalogue's categories by name, each with its sub-categories and their object counts.</summary>
		public List<HttpCategories> GetCategories()
		{
			var subs = Query<LandscapeSubCategory>("SELECT s.CategoryID AS CategoryId, s.SubCategoryID AS SubCategoryId, s.Name AS SubCategoryName, COUNT(o.ObjectID) AS Count "
				+ "FROM SubCategories s LEFT JOIN Objects o ON o.SubCategoryID = s.SubCategoryID GROUP BY s.SubCategoryID ORDER BY s.Name");
			return Query<LandscapeCategory>("SELECT CategoryID AS Id, Name AS CategoryName, (SELECT GROUP_CONCAT(Name, ', ') FROM SubCategories s WHERE s.CategoryID = c.CategoryID) AS Subcategories "
				+ "FROM Categories c ORDER BY Name")
				.Select(c => new HttpCategories { Category = c, SubCategories = subs.Where(s => s.CategoryId == c.Id).ToList() }).ToList();
		}

		public List<LandscapeObject> GetObjects(int nSubCategoryID) { return Query<LandscapeObject>(LandscapeObjectColumns + "WHERE SubCategoryID = @p0 ORDER BY CommonName", nSubCategoryID); }

		/// <summary>Objects whose common or botanical name contains sName (case-insensitive for ASCII).</summary>
		public List<LandscapeObject> FindObjects(string sName)
		{
			return Query<LandscapeObject>(LandscapeObjectColumns + "WHERE CommonName LIKE @p0 OR BotanicalName LIKE @p0 ORDER BY CommonName", "%" + sName + "%");
		}

		bool Edit(string column, int nObjectID, string sName, string value)
		{
			return Execute("UPDATE Objects AS o SET " + column + " = @p2 WHERE " + ById, nObjectID, sName, value) > 0;
		}

		bool Read(object item, string sql, params object[] args)
		{
			return Run(false, cmd =>
			{
				using (var r = Command(cmd, sql, args).ExecuteReader())
				{
					if (!r.Read()) return false;
					Fill(item, r);
					return true;
				}
			});
		}

		List<T> Query<T>(string sql, params object[] args) where T : new()
		{
			return Run(new List<T>(), cmd =>
			{
				var list = new List<T>();
				using (var r = Command(cmd, sql, args).ExecuteReader())
					while (r.Read())
					{
						var item = new T();
						Fill(item, r);
						list.Add(item);
					}
				return list;
			});
		}

		int Execute(string sql, params object[] args) { return Run(0, cmd => Command(cmd, sql, args).ExecuteNonQuery()); }

		static SqliteCommand Command(SqliteCommand cmd, string sql, object[] args)
		{
			cmd.CommandText = sql;
			for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
			return cmd;
		}

		/// <summary>Runs work on a new connection to DatabaseFile; failed when there is no file or SQLite fails.</summary>
		static T Run<T>(T failed, Func<SqliteCommand, T> work)
		{
			if (string.IsNullOrEmpty(DatabaseFile) || !File.Exists(DatabaseFile)) return failed;
			// No pooling: the file is replaced when a new database is downloaded.
			var cs = new SqliteConnectionStringBuilder { DataSource = DatabaseFile, Mode = SqliteOpenMode.ReadWrite, Pooling = false }.ToString();
			try
			{
				using (var connection = new SqliteConnection(cs))
				{
					connection.Open();
					using (var cmd = connection.CreateCommand()) return work(cmd);
				}
			}
			catch (SqliteException)
			{
				return failed;
			}
		}

		/// <summary>Sets each column on the item's property or field of the same name.</summary>
		static void Fill(object item, SqliteDataReader r)
		{
			var type = item.GetType();
			for (int i = 0; i < r.FieldCount; i++)
			{
				var p = type.GetProperty(r.GetName(i));
				var f = p == null ? type.GetField(r.GetName(i)) : null;
				var target = p != null ? p.PropertyType : f != null ? f.FieldType : null;
				if (target == null) continue;
				object v = r.IsDBNull(i) ? null : Convert.ChangeType(r.GetValue(i), target, CultureInfo.InvariantCulture);
				if (p != null) p.SetValue(item, v); else f.SetValue(item, v);
			}
		}
	}
}
