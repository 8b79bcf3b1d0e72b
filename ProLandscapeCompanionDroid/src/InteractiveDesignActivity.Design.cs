/*
 * Runs the design canvas: a DesignSurface view draws the background bitmap and the DesignItemViews
 * over it through one fit-zoom-pan transform, and sends touches back to select, drag, pan or add
 * outline points. Design coordinates are the background's pixels, so item positions and outline
 * points stay the same under any zoom or pan. Pattern and scissor modes share one point list and
 * end in FinishPattern, which reshapes or recuts the selected item. Other members rebuild the
 * views from Model, save it as XML plus a JPEG, render it flat for email, gallery or sharing, and
 * build a priced proposal.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using ProPresenter;
using Path = Android.Graphics.Path;
using Preferences = Xamarin.Essentials.Preferences;

namespace ProLandscapeCompanion.Droid
{
	/// <summary>
	/// The design itself: the background photo (bitmap pixels are the design's coordinates), its objects
	/// drawn over it in order, touches, pattern and scissor outlines, files, sharing and the proposal.
	/// </summary>
	public partial class InteractiveDesignActivity
	{
		/// <summary>
		/// Request codes checked in OnActivityResult to tell a camera capture from a gallery pick.
		/// </summary>
		const int RequestCamera = 1, RequestGallery = 2;
		/// <summary>
		/// Draw order and hit order: later entries draw on top and are hit first, and SaveDesign
		/// writes Model.Items back in this order.
		/// </summary>
		readonly List<DesignItemView> itemViews = new List<DesignItemView>();
		/// <summary>
		/// Outline points in design coordinates, shared by pattern and scissor modes.
		/// </summary>
		readonly List<PointF> patternPoints = new List<PointF>();
		DesignSurface surface;
		LinearLayout toolsPanel;
		Bitmap background;
		/// <summary>
		/// fZoom multiplies the fit scale (1 shows the whole background); fPanX and fPanY are
		/// screen pixels added to the centring offset; fLastX and fLastY hold the previous touch
		/// position for move deltas.
		/// </summary>
		float fZoom = 1f, fPanX, fPanY, fLastX, fLastY;
		/// <summary>
		/// bPatternMode sends touches to outline taps; bKeepInside picks which side of a scissor
		/// outline is kept.
		/// </summary>
		bool bPatternMode, bKeepInside;
		/// <summary>
		/// The item dragged since the last Down; null when the touch began on empty space or on a
		/// locked item.
		/// </summary>
		DesignItemView dragView;
		/// <summary>
		/// Longer side, in design pixels, given to new items that have no size; replaced from the
		/// preferences in CreateDesignViews.
		/// </summary>
		int nObjectSize = 300;

		/// <summary>The folder of the objects' images (DesignItem.ImageFileName).</summary>
		public static string ImageFolder { get { return System.IO.Path.Combine(App.documentDir, "Images"); } }
		/// <summary>
		/// The camera writes its photo here through ExtraOutput, and OnActivityResult reads it
		/// back.
		/// </summary>
		string CameraFile { get { return System.IO.Path.Combine(App.cacheDir, "camera.jpg"); } }
		string DesignName { get { return string.IsNullOrEmpty(Model.Name) ? "Design" : Model.Name; } }

		/// <summary>
		/// A full-size view that hands drawing and touches to the activity, so all design state
		/// stays in the activity.
		/// </summary>
		class DesignSurface : Android.Views.View
		{
			readonly InteractiveDesignActivity ida;
			public DesignSurface(Context context, InteractiveDesignActivity ida) : base(context) { this.ida = ida; }
			protected override void OnDraw(Canvas canvas) { ida.DrawDesign(canvas); }
			public override bool OnTouchEvent(MotionEvent e) { return ida.OnDesignTouch(e); }
		}

		/// <summary>
		/// Must run before drawing or touches: it creates the surface and the tools panel, loads
		/// the background and builds one view per model item.
		/// </summary>
		void CreateDesignViews()
		{
			Context c = designLayout.Context;
			// The preferences hold these numbers as strings; ShowSettingsDialog writes them with
			// int.ToString.
			fGalleryWidth = float.Parse(Preferences.Get("DesignGalleryWidth", "350"), CultureInfo.InvariantCulture);
			nObjectSize = int.Parse(Preferences.Get("DesignObjectSize", "300"), CultureInfo.InvariantCulture);
			surface = new DesignSurface(c, this);
			designLayout.AddView(surface, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
			toolsPanel = new LinearLayout(c) { Orientation = Orientation.Horizontal, Visibility = ViewStates.Gone };
			toolsPanel.SetBackgroundColor(Color.Argb(220, 230, 230, 230));
			foreach (string sTool in new[] { "Bigger", "Smaller", "Rotate", "Pattern", "Delete" })
			{
				Button b = new Button(c) { Text = sTool };
				// Each button's handler captures its own sTool, and DoTool dispatches on that
				// text.
				b.Click += (o, e) => DoTool(sTool);
				toolsPanel.AddView(b);
			}
			designLayout.AddView(toolsPanel, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));
			// A missing or undecodable file leaves background null, which the next step replaces
			// with a blank bitmap, so Scale and drawing always have a background.
			if (!string.IsNullOrEmpty(Model.BackgroundImage)) background = BitmapFactory.DecodeFile(System.IO.Path.Combine(App.documentDir, Model.BackgroundImage));
			if (background == null) background = GraphicsUtility.CreateBlankBitmap(Resources.DisplayMetrics.WidthPixels, nDisplayHeight, Color.White, true);
			// Cleared so that a second call does not duplicate the views.
			itemViews.Clear();
			foreach (DesignItem item in Model.Items)
			{
				item.ImageDirectory = ImageFolder;
				// A file that cannot be decoded leaves Image null, and the item stays in the list.
				itemViews.Add(new DesignItemView(c, item) { Image = BitmapFactory.DecodeFile(System.IO.Path.Combine(ImageFolder, item.ImageFileName ?? "")) });
			}
		}

		/// <summary>
		/// Places a picked product or catalogue image on the design, selected. Its image is kept as
		/// ImageFolder/item.ImageFileName (written from image unless that file exists; a name is made when
		/// none is given); with no size the item is fitted to the object size setting in the middle of the screen.
		/// </summary>
		public DesignItemView AddDesignItem(DesignItem item, Bitmap image)
		{
			// A random 32-hex-digit name ending in .png, so SaveImage writes PNG and keeps
			// transparency.
			if (string.IsNullOrEmpty(item.ImageFileName)) item.ImageFileName = Guid.NewGuid().ToString("N") + ".png";
			// An existing file is reused as it is and not rewritten.
			if (!File.Exists(System.IO.Path.Combine(ImageFolder, item.ImageFileName))) SaveImage(image, item.ImageFileName);
			item.ImageDirectory = ImageFolder;
			if (item.Width <= 0 || item.Height <= 0)
			{
				// f scales the longer side to nObjectSize: a 600x400 image with size 300 gives f =
				// 0.5, so 300x200. The screen centre is mapped back to design coordinates by
				// undoing Scale; before the surface is laid out (s = 0) the background's centre is
				// used.
				float f = (float)nObjectSize / Math.Max(image.Width, image.Height), s = Scale(out float ox, out float oy);
				item.Width = image.Width * f;
				item.Height = image.Height * f;
				item.X = (s > 0 ? (surface.Width / 2f - ox) / s : background.Width / 2f) - item.Width / 2;
				item.Y = (s > 0 ? (surface.Height / 2f - oy) / s : background.Height / 2f) - item.Height / 2;
			}
			// Added last, so it draws on top and is hit first.
			DesignItemView v = new DesignItemView(Activity, item) { Image = image };
			itemViews.Add(v);
			bIsDirty = true;
			SelectView(v);
			// Items marked as patterns go straight into outline mode.
			if (item.IsPattern != 0) StartPattern(false);
			return v;
		}

		void SaveImage(Bitmap image, string sName)
		{
			Directory.CreateDirectory(ImageFolder);
			// The extension picks the format: .png writes PNG, anything else JPEG at quality 90.
			using (FileStream f = File.Create(System.IO.Path.Combine(ImageFolder, sName)))
				image.Compress(sName.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? Bitmap.CompressFormat.Png : Bitmap.CompressFormat.Jpeg, 90, f);
		}

		// --- drawing and touches: screen = offset + design * scale (the background fitted, zoomed, panned)
		float Scale(out float ox, out float oy)
		{
			// The fit factor is the smaller of the width and height ratios, so the whole
			// background shows, times fZoom. A 1000x800 surface with a 2000x1000 background gives
			// min(0.5, 0.8) = 0.5; at zoom 1 and no pan, ox = 0 and oy = (800 - 500) / 2 = 150. It
			// is 0 while the surface is missing or not laid out.
			float s = surface == null || surface.Width == 0 ? 0 : Math.Min((float)surface.Width / background.Width, (float)surface.Height / background.Height) * fZoom;
			ox = (surface == null ? 0 : surface.Width - background.Width * s) / 2 + fPanX;
			oy = (surface == null ? 0 : surface.Height - background.Height * s) / 2 + fPanY;
			return s;
		}

		void DrawDesign(Canvas canvas)
		{
			float s = Scale(out float ox, out float oy);
			canvas.Save();
			canvas.Translate(ox, oy);
			canvas.Scale(s, s);
			// After the translate and scale, everything is drawn in design coordinates.
			canvas.DrawBitmap(background, 0, 0, null);
			// 1 / s is passed as the selected item's line width so it stays about one screen pixel
			// wide at any zoom.
			DrawItems(canvas, 1 / s);
			if (patternPoints.Count > 0)
			{
				// Widths and radii are divided by s so the outline marks keep a constant size on
				// screen.
				Paint paint = new Paint { Color = Color.Red, StrokeWidth = 3 / s, AntiAlias = true };
				paint.SetStyle(Paint.Style.Stroke);
				Path path = new Path();
				path.MoveTo(patternPoints[0].X, patternPoints[0].Y);
				foreach (PointF p in patternPoints)
				{
					path.LineTo(p.X, p.Y);
					canvas.DrawCircle(p.X, p.Y, 6 / s, paint);
				}
				canvas.DrawPath(path, paint);
			}
			canvas.Restore();
		}

		void DrawItems(Canvas canvas, float fLine)
		{
			foreach (DesignItemView v in itemViews)
				if (v.Item.IsHidden == 0) v.DrawItem(canvas, v == selectedView ? fLine : 0);
		}

		bool OnDesignTouch(MotionEvent e)
		{
			// The screen point is mapped to design coordinates by inverting Scale: x = (screenX -
			// ox) / s.
			float s = Scale(out float ox, out float oy), x = (e.GetX() - ox) / s, y = (e.GetY() - oy) / s;
			// Deltas are taken from the previous event of any kind, and the last position is
			// updated on every event, so the first Move measures from its Down.
			float dx = e.GetX() - fLastX, dy = e.GetY() - fLastY;
			fLastX = e.GetX();
			fLastY = e.GetY();
			// In pattern mode Down and Move do nothing (no selection, drag or pan); only Up adds
			// or closes points.
			if (e.ActionMasked == MotionEventActions.Down && !bPatternMode)
			{
				// LastOrDefault, because later items draw on top: the topmost shown item under the
				// finger wins, and a touch on empty space deselects.
				DesignItemView hit = itemViews.LastOrDefault(v => v.Item.IsHidden == 0 && v.Contains(x, y));
				if (hit != selectedView) SelectView(hit);
				// Locked items can be selected but not dragged.
				dragView = hit != null && hit.Item.IsLocked == 0 ? hit : null;
			}
			else if (e.ActionMasked == MotionEventActions.Move && !bPatternMode)
			{
				if (dragView != null)
				{
					// The screen delta divided by s gives design pixels, so a dragged item follows
					// the finger at any zoom.
					dragView.Item.X += dx / s;
					dragView.Item.Y += dy / s;
					bIsDirty = true;
				}
				else if (selectedView == null && !bLockBackground)
				{
					// Empty-space drags pan only with nothing selected and the background
					// unlocked; the pan is in screen pixels.
					fPanX += dx;
					fPanY += dy;
				}
				surface.Invalidate();
			}
			else if (e.ActionMasked == MotionEventActions.Up && bPatternMode)
			{
				// a tap on the first point closes the outline
				if (patternPoints.Count >= 3 && Math.Abs(x - patternPoints[0].X) < 20 / s && Math.Abs(y - patternPoints[0].Y) < 20 / s) FinishPattern();
				else patternPoints.Add(new PointF(x, y));
				surface.Invalidate();
			}
			// The event is always consumed, so the view keeps getting the gesture's Move and Up
			// events.
			return true;
		}

		void SelectView(DesignItemView v)
		{
			// Besides storing the selection, it shows or hides the object icon in the bar and
			// redraws.
			selectedView = v;
			if (v != null) MainActivity.ShowObjectIcon();
			else MainActivity.HideObjectIcon();
			InvalidateDesignView();
		}

		public void InvalidateDesignView()
		{
			// Does nothing until CreateDesignViews has made the surface.
			if (surface != null) surface.Invalidate();
		}

		// --- background
		public void ShowCameraDialog()
		{
			// Camera writes to CameraFile through a file Uri and Gallery asks for any image; both
			// results come back to OnActivityResult.
			new AlertDialog.Builder(Activity).SetTitle("Background Photo")
				.SetItems(new[] { "Camera", "Gallery" }, (o, e) =>
				{
					if (e.Which == 0)
					{
						Intent intent = new Intent(Android.Provider.MediaStore.ActionImageCapture);
						intent.PutExtra(Android.Provider.MediaStore.ExtraOutput, Android.Net.Uri.FromFile(new Java.IO.File(CameraFile)));
						StartActivityForResult(intent, RequestCamera);
					}
					else StartActivityForResult(new Intent(Intent.ActionGetContent).SetType("image/*"), RequestGallery);
				})
				.SetNegativeButton("Cancel", (o, e) => { }).Create().Show();
		}

		public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			// Cancelled picks and other request codes are ignored.
			if (resultCode != Result.Ok || (requestCode != RequestCamera && requestCode != RequestGallery)) return;
			Bitmap b;
			// A camera result is read from CameraFile, not from data; a gallery result's Uri is
			// opened through the content resolver.
			using (Stream s = requestCode == RequestCamera ? File.OpenRead(CameraFile) : Activity.ContentResolver.OpenInputStream(data.Data))
				b = BitmapFactory.DecodeStream(s);
			if (b == null)
			{
				App.ShowAlertDialog("Unable to Open Photo", "The picked file is not a picture.", false);
				return;
			}
			background = b;
			// A new background resets zoom and pan, since its size can differ.
			fZoom = 1;
			fPanX = fPanY = 0;
			bIsDirty = true;
			InvalidateDesignView();
		}

		/// <summary>Turns the background by an EXIF orientation code: 6 a quarter turn clockwise, 3 a half turn, 8 three quarters.</summary>
		public void RotateBackground(int nRotation)
		{
			// Any other code, such as 1, means no turn and returns at once.
			int nDegrees = nRotation == 6 ? 90 : nRotation == 3 ? 180 : nRotation == 8 ? 270 : 0;
			if (nDegrees == 0) return;
			// Quarter turns swap width and height: a 400x300 bitmap turned 90 degrees becomes
			// 300x400.
			bool bSwap = nDegrees != 180;
			Bitmap b = Bitmap.CreateBitmap(bSwap ? background.Height : background.Width, bSwap ? background.Width : background.Height, Bitmap.Config.Argb8888);
			using (Canvas c = new Canvas(b))
			{
				// Rotating about the new bitmap's centre, with the old bitmap drawn centred on the
				// origin, lands it exactly inside the new bounds.
				c.Translate(b.Width / 2f, b.Height / 2f);
				c.Rotate(nDegrees);
				c.DrawBitmap(background, -background.Width / 2f, -background.Height / 2f, null);
			}
			background = b;
			bIsDirty = true;
			InvalidateDesignView();
		}

		/// <summary>A locked background no longer pans with touches.</summary>
		public void SetBackgroundLock(bool bLock)
		{
			// Read by OnDesignTouch; dragging objects is not affected.
			bLockBackground = bLock;
			Toast.MakeText(Activity, bLock ? "Background Locked" : "Background Unlocked", ToastLength.Short).Show();
		}

		/// <summary>Zooms in by half again, back to the whole design after 4x (bOut zooms out).</summary>
		public void DoZoom(bool bOut)
		{
			// Zooming in steps through 1, 1.5, 2.25, 3.375 and 5.0625, then the next step from 4
			// or more returns to 1. Zooming out divides by 1.5 and never goes below 1.
			fZoom = bOut ? Math.Max(1f, fZoom / 1.5f) : fZoom >= 4f ? 1f : fZoom * 1.5f;
			// The pan is cleared at full view so the whole background is centred again.
			if (fZoom == 1f) fPanX = fPanY = 0;
			InvalidateDesignView();
		}

		// --- objects
		public void ShowToolsDialog()
		{
			// The tools are an overlay panel in designLayout that is shown or hidden, not a
			// dialog.
			if (toolsPanel != null) toolsPanel.Visibility = ViewStates.Visible;
		}

		public void DismissToolsDialog()
		{
			if (toolsPanel != null) toolsPanel.Visibility = ViewStates.Gone;
		}

		void DoTool(string sTool)
		{
			// Tools act on the selected item only: with nothing selected they do nothing, and a
			// locked item gets only a toast.
			DesignItem item = selectedView?.Item;
			if (item == null) return;
			if (item.IsLocked != 0)
			{
				Toast.MakeText(Activity, "The object is locked", ToastLength.Short).Show();
				return;
			}
			// Delete and Pattern apply to any unlocked item; the other tools skip pattern items.
			if (sTool == "Delete")
			{
				// Removing the view drops the item from the design, since SaveDesign rebuilds
				// Model.Items from itemViews.
				itemViews.Remove(selectedView);
				SelectView(null);
			}
			else if (sTool == "Pattern") StartPattern(false);
			else if (item.IsPattern != 0) return;
			else if (sTool == "Rotate") item.Angle = (item.Angle + 15) % 360;
			else
			{
				// Rotate steps 15 degrees and wraps at 360. Bigger and Smaller scale by 1.25 or
				// 0.8 about the centre: a 200-wide item at X 100 made Bigger moves to X 75 and
				// becomes 250 wide, its centre staying at 200.
				float f = sTool == "Bigger" ? 1.25f : 0.8f;
				item.X -= item.Width * (f - 1) / 2;
				item.Y -= item.Height * (f - 1) / 2;
				item.Width *= f;
				item.Height *= f;
			}
			bIsDirty = true;
			InvalidateDesignView();
		}

		/// <summary>
		/// Lists each item as its label plus the state text, in draw order; the chosen entry's view
		/// goes to pick, then the design redraws.
		/// </summary>
		void ShowObjectList(string sTitle, Func<DesignItem, string> state, Action<DesignItemView> pick)
		{
			if (itemViews.Count == 0)
			{
				App.ShowAlertDialog(sTitle, "There are no objects in the design.", false);
				return;
			}
			// The click index maps into this snapshot, taken when the dialog opens.
			DesignItemView[] views = itemViews.ToArray();
			new AlertDialog.Builder(Activity).SetTitle(sTitle)
				.SetItems(views.Select(v => v.Label + state(v.Item)).ToArray(), (o, e) => { pick(views[e.Which]); InvalidateDesignView(); })
				.SetNegativeButton("Cancel", (o, e) => { }).Create().Show();
		}

		public void ShowLockDialog()
		{
			// Each pick flips the flag between 0 and 1.
			ShowObjectList("Lock Objects", i => i.IsLocked != 0 ? " - Locked" : " - Unlocked", v => { v.Item.IsLocked = v.Item.IsLocked != 0 ? 0 : 1; bIsDirty = true; });
		}

		public void ShowHideDialog()
		{
			ShowObjectList("Hide Objects", i => i.IsHidden != 0 ? " - Hidden" : " - Shown", v =>
			{
				v.Item.IsHidden = v.Item.IsHidden != 0 ? 0 : 1;
				bIsDirty = true;
				// A selected item that becomes hidden is deselected, since hidden items are
				// neither drawn nor hit.
				if (v == selectedView && v.Item.IsHidden != 0) SelectView(null);
			});
		}

		public void ShowSelectDialog()
		{
			ShowObjectList("Select Object", i => "", v => SelectView(v));
		}

		/// <summary>Moves the selected object in front of the others (bBehind: behind them; bOneStep: past one object only).</summary>
		public void MakeBeforeObject(bool bBehind, bool bOneStep)
		{
			if (selectedView == null) return;
			int i = itemViews.IndexOf(selectedView);
			// Removing first shifts the later indices. With items A, B, C, D and B selected, one
			// step in front puts B after C and one step behind puts it first; the full moves go to
			// the start or to the end, which draws last and on top.
			itemViews.RemoveAt(i);
			itemViews.Insert(bOneStep ? Math.Max(0, Math.Min(itemViews.Count, i + (bBehind ? -1 : 1))) : bBehind ? 0 : itemViews.Count, selectedView);
			bIsDirty = true;
			InvalidateDesignView();
		}

		// --- pattern and scissor: taps outline an area on the design; a tap on the first point closes it
		void StartPattern(bool bScissor)
		{
			// bScissorMode decides what FinishPattern does with the outline.
			bScissorMode = bScissor;
			bPatternMode = true;
			patternPoints.Clear();
			DismissToolsDialog();
			MainActivity.ShowPatternIcons();
			Toast.MakeText(Activity, "Tap the outline point by point, then the first point to close it", ToastLength.Long).Show();
		}

		public void CancelLastPoint()
		{
			// Undoes the last tapped point; with none it only redraws.
			if (patternPoints.Count > 0) patternPoints.RemoveAt(patternPoints.Count - 1);
			InvalidateDesignView();
		}

		public void CancelPattern()
		{
			// Also callable outside pattern mode, where it only clears the points and the scissor
			// flag.
			patternPoints.Clear();
			bScissorMode = false;
			if (bPatternMode)
			{
				bPatternMode = false;
				MainActivity.HidePatternIcons();
				if (selectedView != null) MainActivity.ShowObjectIcon();
			}
			InvalidateDesignView();
		}

		public void PresentScissorOptions()
		{
			// The scissor needs a selected item with a decoded image, since it cuts pixels.
			if (selectedView == null || selectedView.Image == null)
			{
				App.ShowAlertDialog("No Object Selected", "Select the object to cut, then choose the scissor.", false);
				return;
			}
			// The first choice keeps the inside and the second cuts it away; both then start
			// outline mode as a scissor.
			new AlertDialog.Builder(Activity).SetTitle("Scissor")
				.SetItems(new[] { "Keep Inside Outline", "Cut Away Inside Outline" }, (o, e) => { bKeepInside = e.Which == 0; StartPattern(true); })
				.SetNegativeButton("Cancel", (o, e) => { }).Create().Show();
		}

		void FinishPattern()
		{
			DesignItem item = selectedView.Item;
			if (bScissorMode)
			{
				// the outline in the image's pixels; the image keeps (or loses) what lies inside it
				Bitmap src = selectedView.Image, cut = GraphicsUtility.CreateBlankBitmap(src.Width, src.Height, Color.Transparent, false);
				Path path = new Path();
				for (int i = 0; i < patternPoints.Count; i++)
				{
					// Each design point goes into the item's local frame and is scaled from item
					// size to image pixels: with the item 150 wide over a 600-pixel image, local x
					// 30 becomes 120.
					PointF l = selectedView.ToLocal(patternPoints[i].X, patternPoints[i].Y);
					float px = l.X * src.Width / item.Width, py = l.Y * src.Height / item.Height;
					if (i == 0) path.MoveTo(px, py); else path.LineTo(px, py);
				}
				path.Close();
				// Inverse winding fills outside the outline, so the inside is cleared instead of
				// kept.
				if (!bKeepInside) path.SetFillType(Path.FillType.InverseWinding);
				Paint paint = new Paint();
				// A clamped bitmap shader paints the source pixels at their own positions through
				// the path; the rest of cut stays transparent.
				paint.SetShader(new BitmapShader(src, Shader.TileMode.Clamp, Shader.TileMode.Clamp));
				using (Canvas c = new Canvas(cut)) c.DrawPath(path, paint);
				// A new PNG name keeps the transparency and does not overwrite the previous file.
				item.ImageFileName = Guid.NewGuid().ToString("N") + ".png";
				SaveImage(cut, item.ImageFileName);
				selectedView.Image = cut;
			}
			else
			{
				// the object becomes a pattern: its image fills the outline (Var2: the points from X, Y)
				float minX = patternPoints.Min(p => p.X), minY = patternPoints.Min(p => p.Y);
				// The item's box becomes the outline's bounding box, unrotated, and Var2 stores
				// the points relative to its top-left as invariant "x,y" pairs joined by ";".
				// Points (10,20), (50,20), (30,60) give X 10, Y 20, a 40x40 box and Var2
				// "0,0;40,0;20,40".
				item.IsPattern = 1;
				item.Angle = 0;
				item.X = minX;
				item.Y = minY;
				item.Width = patternPoints.Max(p => p.X) - minX;
				item.Height = patternPoints.Max(p => p.Y) - minY;
				item.Var2 = string.Join(";", patternPoints.Select(p => (p.X - minX).ToString(CultureInfo.InvariantCulture) + "," + (p.Y - minY).ToString(CultureInfo.InvariantCulture)));
			}
			bIsDirty = true;
			// Ends the mode and clears the points once they have been used.
			CancelPattern();
		}

		// --- files: <name>.plcs (the InteractiveDesign XML) and <name>.jpg (the background) in the documents folder
		public void SaveDesign(string sName)
		{
			// Saving under an existing name overwrites that design's files.
			Model.Name = sName;
			Model.FileName = System.IO.Path.Combine(App.documentDir, sName + InteractiveDesign.Extension);
			Model.BackgroundImage = sName + ".jpg";
			// The background is rewritten on every save, so a rotation or a new photo is kept.
			using (FileStream f = File.Create(System.IO.Path.Combine(App.documentDir, Model.BackgroundImage)))
				background.Compress(Bitmap.CompressFormat.Jpeg, 90, f);
			// Model.Items is replaced by the views' items in draw order, which takes in deletions
			// and reordering.
			Model.Items = itemViews.Select(v => v.Item).ToList();
			using (FileStream f = File.Create(Model.FileName))
				new XmlSerializer(typeof(InteractiveDesign)).Serialize(f, Model);
			// Clears both change flags so that leaving no longer prompts.
			bIsDirty = bCancelExit = false;
			MainActivity._legacybar.Title = sName;
			Toast.MakeText(Activity, "Design Saved", ToastLength.Short).Show();
		}

		bool CheckName(string sName)
		{
			// The first invalid character found is named in the alert.
			int pos = sName.IndexOfAny(GraphicsUtility.GetInvalidFileNameCharacters());
			if (sName.Length == 0) App.ShowAlertDialog("No Design Name Entered.", "Please enter a Design name to save the design.", false);
			else if (pos >= 0) App.ShowAlertDialog("Invalid File Name.  The name has an invalid character of: \"" + sName[pos] + "\"", "Please re-enter file name without invalid characters.", false);
			// True only for a non-empty name with no invalid character; the callers trim the name
			// first.
			return sName.Length > 0 && pos < 0;
		}

		EditText NameEntry()
		{
			return new EditText(Activity) { Text = Model.Name ?? "", Hint = "Design Name" };
		}

		/// <summary>Save (under the design's own file, when it has one) or Save As the entered name.</summary>
		public void ShowSaveChoiceDialog()
		{
			EditText name = NameEntry();
			AlertDialog.Builder b = new AlertDialog.Builder(Activity).SetTitle("Save Design").SetView(name);
			// Save keeps the current name and is offered only when the model's file already
			// exists; Save As checks the entered name first.
			if (!string.IsNullOrEmpty(Model.FileName) && File.Exists(Model.FileName)) b.SetPositiveButton("Save", (o, e) => SaveDesign(Model.Name));
			b.SetNeutralButton("Save As", (o, e) => { if (CheckName(name.Text.Trim())) SaveDesign(name.Text.Trim()); });
			b.SetNegativeButton("Cancel", (o, e) => { }).Create().Show();
		}

		/// <summary>Save before leaving: Yes saves, No drops the changes, both then go where the user was going (b...Pressed); Cancel stays.</summary>
		public void ShowSaveDialog()
		{
			EditText name = NameEntry();
			// With an invalid name, Yes neither saves nor leaves.
			new AlertDialog.Builder(Activity).SetTitle("Before Leaving Save \"" + DesignName + "\"?").SetView(name)
				.SetPositiveButton("Yes", (o, e) => { if (CheckName(name.Text.Trim())) { SaveDesign(name.Text.Trim()); ContinueLeaving(); } })
				.SetNeutralButton("No", (o, e) => { bIsDirty = bCancelExit = false; ContinueLeaving(); })
				.SetNegativeButton("Cancel", (o, e) => { bBackKeyPressed = bHomePressed = bShowPressed = bPlanPressed = false; })
				.SetCancelable(false).Create().Show();
		}

		void ContinueLeaving()
		{
			// Back wins over the others; after it come Plan, Show and Home. The flags are cleared
			// before acting so they do not carry into a later prompt.
			bool bBack = bBackKeyPressed;
			// nPos is the bar drop-down entry to select: 3 for Plan, 1 for Show, 0 for Home.
			int nPos = bPlanPressed ? 3 : bShowPressed ? 1 : bHomePressed ? 0 : -1;
			bBackKeyPressed = bHomePressed = bShowPressed = bPlanPressed = false;
			if (bBack) Activity.OnBackPressed();
			else if (nPos >= 0) MainActivity._legacybar.DropDownSelectedItemPosition = nPos;
		}

		/// <summary>The bar's home action: the save prompt when there are changes, else back (to the design list).</summary>
		public void DoBackKey()
		{
			bBackKey = true;
			// Either flag sends the user through the save prompt, with Back as the destination.
			if (bCancelExit || bIsDirty)
			{
				bBackKeyPressed = true;
				ShowSaveDialog();
			}
			else Activity.OnBackPressed();
		}

		// --- the design as a picture: email, gallery, share
		/// <summary>Writes the design (background and shown objects, no marks) as sDir/&lt;name&gt;.jpg; returns the path.</summary>
		string WriteDesignImage(string sDir)
		{
			// Drawn at the background's own size without zoom, pan or selection marks, so the
			// picture has the design's full resolution.
			Bitmap b = Bitmap.CreateBitmap(background.Width, background.Height, Bitmap.Config.Argb8888);
			using (Canvas c = new Canvas(b))
			{
				c.DrawBitmap(background, 0, 0, null);
				foreach (DesignItemView v in itemViews)
					if (v.Item.IsHidden == 0) v.DrawItem(c, 0);
			}
			Directory.CreateDirectory(sDir);
			// The file is named after the design, so an earlier export of the same design is
			// overwritten.
			string sFile = System.IO.Path.Combine(sDir, DesignName + ".jpg");
			using (FileStream f = File.Create(sFile))
				b.Compress(Bitmap.CompressFormat.Jpeg, 90, f);
			return sFile;
		}

		public void ShowSendDesignDialog()
		{
			new AlertDialog.Builder(Activity).SetTitle("Send Design")
				.SetItems(new[] { "Email Design", "Save Design To Gallery" }, (o, e) =>
				{
					if (e.Which == 0)
					{
						var message = new Xamarin.Essentials.EmailMessage { Subject = "Landscape Design: " + DesignName, Body = "The landscape design \"" + DesignName + "\" is attached." };
						// The picture is written to the cache folder before the mail composer is
						// opened.
						message.Attachments.Add(new Xamarin.Essentials.EmailAttachment(WriteDesignImage(App.cacheDir)));
						Xamarin.Essentials.Email.ComposeAsync(message);
						return;
					}
					// Writes to the public Pictures folder and asks the media scanner to index the
					// file so it shows in gallery apps.
					string sFile = WriteDesignImage(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).AbsolutePath);
					Activity.SendBroadcast(new Intent(Intent.ActionMediaScannerScanFile, Android.Net.Uri.FromFile(new Java.IO.File(sFile))));
					Toast.MakeText(Activity, "Design saved to the gallery", ToastLength.Short).Show();
				})
				.SetNegativeButton("Cancel", (o, e) => { }).Create().Show();
		}

		public void CreateShareIntent()
		{
			Intent intent = new Intent(Intent.ActionSend).SetType("image/jpeg");
			intent.PutExtra(Intent.ExtraSubject, "Landscape Design: " + DesignName);
			intent.PutExtra(Intent.ExtraStream, Android.Net.Uri.FromFile(new Java.IO.File(WriteDesignImage(App.cacheDir))));
			StartActivity(Intent.CreateChooser(intent, "Share Design"));
		}

		// --- proposal and settings
		public void ShowInstantProposalWithProgress(InteractiveDesignActivity ida)
		{
			App.ShowLoadingView("Preparing the proposal, please wait...", ida.Activity);
			// The loading view is shown first and the proposal is built in a posted callback, so
			// the view can draw before the work runs on the UI thread.
			ida.View.Post(() =>
			{
				string sText = ida.ProposalText();
				App.DisposeLoadingView();
				new AlertDialog.Builder(ida.Activity).SetTitle("Instant Proposal").SetMessage(sText).SetPositiveButton("OK", (o, e) => { }).Create().Show();
			});
		}

		/// <summary>One line per product of the database on the design (count, name, price, amount), then the total.</summary>
		public string ProposalText()
		{
			StringBuilder sb = new StringBuilder();
			CultureInfo us = new CultureInfo("en-US");
			double fTotal = 0;
			// Items are grouped by product id and label, so repeats of one product make one line
			// with their count.
			foreach (var g in itemViews.GroupBy(v => ((int)v.Item.ObjectID, v.Label)))
			{
				ObjectsDataItem data = new ObjectsDataItem();
				// A group whose product is not found in the database is left out of both the lines
				// and the total.
				if (!ObjectFinder.Instance.GetObjectData(data, g.Key.Item1, g.Key.Label)) continue;
				// Prices are parsed as US currency, such as "$12.50"; a price that cannot be
				// parsed counts as 0.
				double.TryParse(data.Price, NumberStyles.Currency, us, out double fPrice);
				fTotal += g.Count() * fPrice;
				// Three items at $12.50 give a line ending "at $12.50 = $37.50".
				sb.AppendLine(string.Format(us, "{0} x {1} {2} at {3:C} = {4:C}", g.Count(), data.CommonName, data.Size, fPrice, g.Count() * fPrice));
			}
			return sb.AppendLine(string.Format(us, "Total: {0:C}", fTotal)).ToString();
		}

		/// <summary>The product gallery's width and the size new objects get, kept in the preferences.</summary>
		public void ShowSettingsDialog()
		{
			LinearLayout layout = new LinearLayout(Activity) { Orientation = Orientation.Vertical };
			EditText width = new EditText(Activity) { Text = ((int)fGalleryWidth).ToString(), Hint = "Gallery Width" };
			EditText size = new EditText(Activity) { Text = nObjectSize.ToString(), Hint = "New Object Size" };
			layout.AddView(new TextView(Activity) { Text = "Gallery Width" });
			layout.AddView(width);
			layout.AddView(new TextView(Activity) { Text = "New Object Size" });
			layout.AddView(size);
			new AlertDialog.Builder(Activity).SetTitle("Design Settings").SetView(layout)
				.SetPositiveButton("OK", (o, e) =>
				{
					// Only positive whole numbers are kept; any other entry leaves that setting as
					// it was. Both are stored as strings that CreateDesignViews reads back.
					if (int.TryParse(width.Text, out int w) && w > 0) { fGalleryWidth = w; Preferences.Set("DesignGalleryWidth", w.ToString()); }
					if (int.TryParse(size.Text, out int n) && n > 0) { nObjectSize = n; Preferences.Set("DesignObjectSize", n.ToString()); }
				})
				.SetNegativeButton("Cancel", (o, e) => { }).Create().Show();
		}
	}
}
