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
	public class InteractiveDesignActivity : MXFragmentView<InteractiveDesign>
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
			return designLayout;
		}

		public override void OnStart()
		{
			base.OnStart();
			MainActivity.designView = this;
			MainActivity.SetDesignViewBar();
		}

		public override void OnDestroyView()
		{
			if (MainActivity.designView == this)
				MainActivity.designView = null;
			base.OnDestroyView();
		}

		/// <summary>Places a picked product or catalogue image (its file item.ImageDirectory/item.ImageFileName) on the design, selected.</summary>
		public DesignItemView AddDesignItem(DesignItem item, Bitmap image)
		{
			if (item.Width <= 0) { item.Width = image.Width; item.Height = image.Height; }
			DesignItemView v = new DesignItemView(Activity, item);
			v.SetImageBitmap(image);
			Model.Items.Add(item);
			designLayout.AddView(v);
			selectedView = v;
			MainActivity.ShowObjectIcon();
			bIsDirty = true;
			return v;
		}

		/// <summary>The product gallery popover, null until ShowGallery opens it.</summary>
		public PopoverExpandableListView GetPELV()
		{
			return pelv;
		}

		// issue 8: ask to save before leaving, then carry out the pending navigation (b...Pressed).
		public void ShowSaveDialog() { throw new NotImplementedException(); }
		// issue 8: the back key / home action: save prompt when dirty, else back to the list.
		public void DoBackKey() { throw new NotImplementedException(); }
		// issue 8: camera or gallery; the picked photo becomes the background.
		public void ShowCameraDialog() { throw new NotImplementedException(); }
		// issue 8: turns the background (the code passes 3 and 6).
		public void RotateBackground(int nRotation) { throw new NotImplementedException(); }
		// issue 8: the background stops (or starts) following touches.
		public void SetBackgroundLock(bool bLock) { throw new NotImplementedException(); }
		// issue 8: zooms the design in.
		public void DoZoom(bool bFromPinch) { throw new NotImplementedException(); }
		// issue 8: the product gallery popover (GetPELV); a tap places the product.
		public void ShowGallery() { throw new NotImplementedException(); }
		// issue 8: checks the mobile database (MainActivity.GetMobileDatabase), then the image library.
		public void ShowImageLibraryDialogWithProgress() { throw new NotImplementedException(); }
		// issue 8: the image library dialog (HttpImageExpandableListView, HttpImageGridView).
		public void ShowImageLibraryDialog(bool bDownloaded) { throw new NotImplementedException(); }
		// issue 8: the tools of the selected object.
		public void ShowToolsDialog() { throw new NotImplementedException(); }
		public void DismissToolsDialog() { throw new NotImplementedException(); }
		// issue 8: lists of the objects to lock, hide, select.
		public void ShowLockDialog() { throw new NotImplementedException(); }
		public void ShowHideDialog() { throw new NotImplementedException(); }
		public void ShowSelectDialog() { throw new NotImplementedException(); }
		// issue 8: "back to top": the selected object moves in front of the others.
		public void MakeBeforeObject(bool bFirst, bool bSecond) { throw new NotImplementedException(); }
		// issue 8: pattern and scissor mode.
		public void CancelPattern() { throw new NotImplementedException(); }
		public void CancelLastPoint() { throw new NotImplementedException(); }
		public void InvalidateDesignView() { throw new NotImplementedException(); }
		public void PresentScissorOptions() { throw new NotImplementedException(); }
		// issue 8: save / save as (names checked with GetInvalidFileNameCharacters).
		public void ShowSaveChoiceDialog() { throw new NotImplementedException(); }
		// issue 8: email the design image or save it to the gallery.
		public void ShowSendDesignDialog() { throw new NotImplementedException(); }
		// issue 8: a send intent with the design image.
		public void CreateShareIntent() { throw new NotImplementedException(); }
		// issue 8: a price list of the design's objects with the total.
		public void ShowInstantProposalWithProgress(InteractiveDesignActivity ida) { throw new NotImplementedException(); }
		// issue 8: the settings the design screen reads.
		public void ShowSettingsDialog() { throw new NotImplementedException(); }
	}
}
