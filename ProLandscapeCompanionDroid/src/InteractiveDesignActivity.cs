using System;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using MonoCross.Droid;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
	/// <summary>
	/// The design screen: a background photo with design objects placed over it (a MonoCross
	/// fragment view despite its name).
	/// </summary>
	public partial class InteractiveDesignActivity : MXFragmentView<InteractiveDesign>
	{
		public bool bCancelExit = false;
		public bool bIsDirty = false;
		public bool bHomePressed = false;
		public bool bShowPressed = false;
		public bool bPlanPressed = false;
		public bool bBackKey = false;
		public bool bBackKeyPressed = false;
		public bool bLockBackground = false;
		public bool bScissorMode = false;
		public float fGalleryWidth = 350.0f;
		public int nDisplayHeight = 0;
		public DesignItemView selectedView = null;
		PopoverExpandableListView pelv = null;
		FrameLayout designLayout = null;

		public InteractiveDesignActivity()
		{
		}

		public static class GraphicsUtility
		{
			/// <summary>
			/// A new ARGB bitmap of the given size, filled with color when bFill, else transparent.
			/// </summary>
			public static Bitmap CreateBlankBitmap(int nWidth, int nHeight, Color color, bool bFill)
			{
				Bitmap bitmap = Bitmap.CreateBitmap(nWidth, nHeight, Bitmap.Config.Argb8888);
				bitmap.EraseColor(bFill ? color : Color.Transparent);
				return bitmap;
			}

			/// <summary>
			/// The characters a design or plan name may not hold (the file systems the files go to).
			/// </summary>
			public static char[] GetInvalidFileNameCharacters()
			{
				return new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|', '\0' };
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			nDisplayHeight = Resources.DisplayMetrics.HeightPixels;
			designLayout = new FrameLayout(container.Context);
			designLayout.SetBackgroundColor(Color.Gray);
			CreateDesignViews();
			return designLayout;
		}

		public override void OnStart()
		{
			base.OnStart();
			MainActivity.designView = this;
			MainActivity.SetDesignViewBar();
			MainActivity._legacybar.Title = string.IsNullOrEmpty(Model.Name) ? "New Design" : Model.Name;
		}

		public override void OnDestroyView()
		{
			if (MainActivity.designView == this)
				MainActivity.designView = null;
			MainActivity._legacybar.Title = "PRO Landscape Contractor";
			base.OnDestroyView();
		}

		/// <summary>The product gallery popover, null until ShowGallery opens it.</summary>
		public PopoverExpandableListView GetPELV()
		{
			return pelv;
		}

		/// <summary>The product gallery popover (GetPELV) of the favourites; a tap places the product.</summary>
		public void ShowGallery()
		{
			// The media action toggles the gallery.
			if (pelv != null && pelv.IsShowing)
			{
				pelv.Dismiss();
				return;
			}
			var favorites = ObjectFinder.Instance.GetFavoriteObjects();
			if (favorites.Count == 0)
			{
				Toast.MakeText(Activity, "Couldn't open product gallery - no favorites in database", ToastLength.Long).Show();
				return;
			}
			int nSize = (int)(Resources.DisplayMetrics.HeightPixels * 0.1375f);
			var products = new System.Collections.Generic.List<Product>();
			foreach (LandscapeFavObject fav in favorites)
			{
				bool bFill;
				// The favourite's symbol, else the generic image of its plant type (as the plan's symbol gallery).
				int nGeneric = fav.nCategoryID == (int)CategoryID.tall_shrubs ? Resource.Drawable.hydrangea_600w : fav.nCategoryID == (int)CategoryID.perennials ? Resource.Drawable.black_eyed_susan : Resource.Drawable.serviceberry_generic;
				Bitmap image = XamSvg.SvgFactory.GetBitmap(Resources, fav.SymbolID, nSize, nSize, out bFill, null) ?? BitmapFactory.DecodeResource(Resources, nGeneric);
				products.Add(new Product { Name = fav.Name, Category = fav.Category, nObjectID = fav.ObjectID, Image = image });
			}
			if (pelv == null)
			{
				pelv = new PopoverExpandableListView(Activity, this);
				pelv.expandableListView.ChildClick += (sender, e) =>
				{
					Product product = pelv.iela.GetSelectedProduct();
					if (product == null || product.Image == null) return;
					pelv.Dismiss();
					Toast.MakeText(Activity, product.Name, ToastLength.Short).Show();
					AddDesignItem(new DesignItem { Name = product.Name, Common = product.Name, ObjectID = product.nObjectID, Type = "Product", ImageFileName = "product_" + product.nObjectID + ".png" }, product.Image);
				};
			}
			pelv.GetData(products, nSize);
			pelv.PopoverSize = new Rect(0, 0, (int)fGalleryWidth, View.Height);
			pelv.Window.SetBackgroundDrawableResource(Resource.Drawable.background_bottom);
			pelv.Window.SetLayout((int)fGalleryWidth, View.Height);
			pelv.Window.Attributes.Gravity = GravityFlags.Left | GravityFlags.Top;
			pelv.Window.Attributes.X = 0;
			pelv.Window.Attributes.Y = nDisplayHeight - View.Height;
			pelv.SetCanceledOnTouchOutside(true);
			pelv.Show();
		}
		/// <summary>Checks the mobile database (MainActivity.GetMobileDatabase), then opens the image library.</summary>
		public void ShowImageLibraryDialogWithProgress()
		{
			App.ShowLoadingView("Loading Image Library\nPlease wait...", Activity);
			View.Post(() =>
			{
				bool bReady;
				try { bReady = MainActivity.GetMobileDatabase(Activity, View, this); }
				finally { App.DisposeLoadingView(); }
				// Otherwise GetMobileDatabase asks to download it and opens the library once downloaded.
				if (bReady) ShowImageLibraryDialog(false);
			});
		}
		/// <summary>The image library: categories and name search, then a grid of catalogue images; a pick places the image.</summary>
		public void ShowImageLibraryDialog(bool bDownloaded)
		{
			var categories = ObjectFinder.Instance.GetCategories();
			if (categories.Count == 0)
			{
				App.ShowAlertDialog("Image Library", "The mobile database has no image library.\nPlease download the current mobile database.", false);
				return;
			}
			if (bDownloaded) Toast.MakeText(Activity, "Mobile database downloaded", ToastLength.Short).Show();
			int nSize = (int)(100 * Resources.DisplayMetrics.Density);
			var library = new HttpImageExpandableListView(Activity, this);
			library.GetData(categories, nSize);
			library.exitButton.Click += (sender, e) => library.Dismiss();
			library.expandableListView.ChildClick += (sender, e) =>
			{
				LandscapeSubCategory sub = categories[e.GroupPosition].SubCategories[e.ChildPosition];
				ShowGrid(ObjectFinder.Instance.GetObjects(sub.SubCategoryId), sub.SubCategoryName, null);
			};
			library.searchView.QueryTextSubmit += (sender, e) => ShowGrid(ObjectFinder.Instance.FindObjects(e.Query), null, e.Query);
			library.Show();

			void ShowGrid(System.Collections.Generic.List<LandscapeObject> list, string sCategory, string sSearch)
			{
				if (list.Count == 0) list.Add(new LandscapeObject { Name = "No results found" });
				var grid = new HttpImageGridView(Activity, this);
				grid.gridView.SetColumnWidth(nSize);
				grid.GetData(list, sCategory, sSearch);
				grid.httpexitButton.Click += (sender, e) => grid.Dismiss();
				grid.httpcancelButton.Click += (sender, e) => { grid.Dismiss(); library.Dismiss(); };
				grid.gridView.ItemClick += (sender, e) =>
				{
					LandscapeObject o = list[e.Position];
					if (!string.IsNullOrEmpty(o.RemoteImageUrl)) Pick(o, grid);
				};
				grid.Show();
			}

			// The catalogue image loads off the UI thread, then is placed and the library closes.
			void Pick(LandscapeObject o, HttpImageGridView grid)
			{
				App.ShowLoadingView("Loading Image\nPlease wait...", Activity);
				System.Threading.Tasks.Task.Run(() =>
				{
					Bitmap image = null;
					try { image = BitmapFactory.DecodeStream(new System.IO.MemoryStream(HttpImageListAdapter.Http.GetByteArrayAsync(o.RemoteImageUrl).Result)); }
					catch { }
					Activity.RunOnUiThread(() =>
					{
						App.DisposeLoadingView();
						if (image == null)
						{
							Toast.MakeText(Activity, "Unable to load the image of " + o.Name, ToastLength.Long).Show();
							return;
						}
						grid.Dismiss();
						library.Dismiss();
						AddDesignItem(new DesignItem { Name = o.Name, Common = o.Name, Botanical = o.Botanical, ObjectID = o.ObjectID, PictureIndex = o.PictureID, Type = "Image",
							ImageFileName = System.IO.Path.GetFileName(new Uri(o.RemoteImageUrl).LocalPath) }, image);
					});
				});
			}
		}
	}
}
