/*
 * Handles cleanup for the plan view fragment's lifecycle, loads the favourite plant symbols from
 * the object database into the shared dbArray, and shows them in a side gallery popover that
 * switches the plan into plant drawing. Symbols flow from GetSymbolsFromDatabase through
 * FillSymbolArray on a worker thread to ShowSymbolGallery, which builds the popover once from
 * dbArray and then only toggles it until ChangePlanSymbol or OnDestroyView disposes it. The
 * Show*Dialog helpers wrap UI work in Task.Run plus RunOnUiThread. GetEdgingTotal turns the drawn
 * edging points into a length in feet or metres and a priced line of text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;

using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Print;
using Android.Provider;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;

using MonoCross.Droid;
using MonoCross.Navigation;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
	public partial class PlanViewFragment : MXFragmentView<ProPresenter.InteractivePlan>
	{
		#region Init

		/// <summary>
		/// Runs before the fragment leaves the screen, so the plant popup is dismissed and disposed
		/// here. The null check and reset make a repeat call, or a later OnDestroyView, skip it.
		/// </summary>
		public override void OnStop()
		{
			try
			{
				ClearSelectedButtons();
				if(popPlant != null)
				{
					popPlant.Dismiss();
					popPlant.Dispose();
					popPlant = null;
				}
			}
			catch(Exception ex)
			{
			}
			base.OnStop();
		}

		public override void OnActivityCreated(Android.OS.Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);
		}

		public override void OnResume()
		{
			try
			{
				ClearSelectedButtons();
			}
			catch(Exception ex)
			{
				string s = ex.Message;
			}

			base.OnResume();
		}

		public override void OnPause()
		{
			try
			{
				ClearSelectedButtons();
			}
			catch(Exception ex)
			{
				string s = ex.Message;
			}

			base.OnPause();
		}

		/// <summary>
		/// Releases every popup this view owns and detaches the fragment from MainActivity. Each
		/// object is nulled after Dispose so no later lifecycle call or posted callback reuses a
		/// disposed Java peer.
		/// </summary>
		public override void OnDestroyView()
		{
			try
			{
				// Clearing the static reference stops MainActivity from reaching this fragment
				// once its view is gone. The title goes back to the app name and the
				// unsaved-changes flag is dropped.
				MainActivity.planView = null;
				MainActivity._legacybar.Title = "PRO Landscape Companion";
				bIsDirty = false;

				if(this.View != null)
				{
					if(pop != null)
					{
						pop.Dismiss();
						pop.Dispose();
						pop = null;
					}
					if(popPlant != null)
					{
						popPlant.Dismiss();
						popPlant.Dispose();
						popPlant = null;
					}
				}
				// The gallery popover is torn down only when its list view still exists. Its list
				// view is disposed before the dialog, matching the teardown in ChangePlanSymbol.
				if (popover != null && popover.expandableListView != null)
				{
					popover.expandableListView.DestroyDrawingCache();
					popover.expandableListView.Dispose();
					popover.expandableListView = null;
					popover.Dispose();
					popover = null;
				}
			}
			catch(Exception ex)
			{
				string s = ex.Message;
			}
			base.OnDestroyView();
		}

		#endregion

		#region MonoCross Overrides

		/// <summary>
		/// Deliberately empty: the MonoCross render callback does no drawing for this view.
		/// </summary>
		public override void Render()
		{

		}

		#endregion

		#region SQLite database

		/// <summary>
		/// Stores a new symbol for a placed object and updates the drawn plants to match. Calls
		/// with nSymbolID below 0 or nObjectID of 0 or less do nothing at all.
		/// </summary>
		private async Task ChangePlanSymbol(int nObjectID, int nSymbolID, string sSymbolName)
		{
			if(nSymbolID > -1 && nObjectID > 0)
			{
				try
				{
					// The database write runs on the thread pool. Any exception inside it comes
					// back as false, so the catch below only sees failures in the UI updates that
					// follow.
					bool b = await EditSymbolInDatabase(nObjectID, nSymbolID, sSymbolName);
					if(b)
					{
						Toast.MakeText(View.Context, "Symbol selected:\nSymbolID: " + nSymbolID.ToString() + "\nSymbol Name: " + sSymbolName, ToastLength.Short).Show();

						// Every plantArray entry with this object ID gets the new symbol, so all
						// copies of one plant change together. Entries beyond the end of SymbolID
						// are skipped. The polygon's symbols are then cleared and the whole array
						// is added again.
						if(plantPolygon != null && plantArray != null && plantArray.Points.Count > 0)
						{
							plantPolygon.ClearSymbolArray();
							for(int i = 0; i < plantArray.ObjectID.Count; i++)
							{
								if(plantArray.SymbolID.Count > i)
								{
									if(plantArray.ObjectID[i] == nObjectID)
										plantArray.SymbolID[i] = nSymbolID;
								}
							}
							plantPolygon.AddPointArray(plantArray);
						}

					}
					// Runs whether or not the write succeeded. ShowSymbolGallery builds its list
					// only when popover is null, so disposing the popover here makes the next open
					// rebuild it.
					View.Post(() => {
						if (popover != null && popover.expandableListView != null)
						{
							popover.expandableListView.DestroyDrawingCache();
							popover.expandableListView.Dispose();
							popover.expandableListView = null;
							popover.Dispose();
							popover = null;
						}
					});
				}
				catch
				{
					Toast.MakeText(View.Context, "Couldn't change symbol: " + sSymbolName, ToastLength.Long).Show();
				}
			}	
		}

		/// <summary>
		/// Returns the result of EditSymbolID, or false if it throws. Callers never see an
		/// exception from the database layer.
		/// </summary>
		private Task<bool> EditSymbolInDatabase(int nObjectID, int nSymbolID, string sSymbolName)
		{
			return Task.Run(() => {
				try
				{
					return ProPresenter.ObjectFinder.Instance.EditSymbolID(nObjectID, sSymbolName, nSymbolID);
				}
				catch
				{
					return false;
				}
			});
		}

		/// <summary>
		/// Reloads dbArray from scratch. It reuses the existing instance after clearing it, so
		/// other code holding the array sees the new contents.
		/// </summary>
		private async Task GetSymbolsFromDatabase(bool bShowDlg = false)
		{
			if(dbArray == null)
				dbArray = new DatabaseSymbolArray();
			else
				dbArray.ClearArray();
			bool bSuccess = await FillSymbolArray();
			// Picks a current symbol only when none is set yet, meaning CurrentID is below 1.
			// Settings are written straight away so the choice persists.
			if(bSuccess && ProPresenter.App.Settings.CurrentID < 1)
			{
				// The first favourite is used only if it is a tree, tall shrub or perennial. For
				// example, a first entry of another category falls through to the built-in
				// serviceberry tree with CurrentID 1.
				if(dbArray.ObjectID.Count > 0 && (dbArray.Type[0] == (int)CategoryID.trees || dbArray.Type[0] == (int)CategoryID.tall_shrubs || dbArray.Type[0] == (int)CategoryID.perennials))
				{
					ProPresenter.App.Settings.DrawType = dbArray.Type[0];
					ProPresenter.App.Settings.CurrentName = dbArray.SymbolName[0];
					ProPresenter.App.Settings.CurrentID = dbArray.ObjectID[0];
					ProPresenter.App.Settings.CurrentSymbolID = dbArray.SymbolID[0];
					ProPresenter.App.Settings.Write();
				}
				else
				{
					ProPresenter.App.Settings.DrawType = (int)CategoryID.trees;
					ProPresenter.App.Settings.CurrentName = "Apple Serviceberry";
					ProPresenter.App.Settings.CurrentID = 1;
					ProPresenter.App.Settings.CurrentSymbolID = Resource.Drawable.serviceberry_generic;
					ProPresenter.App.Settings.Write();
				}
			}
			
			if(!bSuccess)
				Toast.MakeText(View.Context, "Couldn't load symbols...", ToastLength.Long).Show();
			else
			{
				// bShowDlg is passed as true only by ShowSymbolGallery when dbArray was empty. A
				// successful fill always adds at least one entry, so the reopen builds the gallery
				// instead of fetching again. On failure the gallery is not reopened.
				if(bShowDlg)
				{
					Activity.RunOnUiThread(() => {
						Toast.MakeText(View.Context, "Opening Symbol Gallery, please wait...", ToastLength.Long).Show();
					});
					// The gallery opens 500 ms later on the view's message queue, after the
					// "please wait" toast has been queued.
					View.PostDelayed(async () => {
						await AsyncShowSymbolGallery();
					}, 500);
				}
			}
		}

		/// <summary>
		/// Copies the favourite objects into dbArray's parallel lists on the thread pool. It
		/// returns false when there are no favourites or when reading or appending throws.
		/// </summary>
		private Task<bool> FillSymbolArray()
		{
			return Task.Run(() => 
			{
				try
				{
					List<ProPresenter.LandscapeFavObject> oList = ProPresenter.ObjectFinder.Instance.GetFavoriteObjects();
					// No favourites counts as failure: dbArray stays empty and the symbols couldn't load.
					if(oList != null && oList.Count > 0)
					{
						try
						{
							for(int o = 0; o < oList.Count; o++)
							{
								// Objects are de-duplicated by ObjectID with a linear scan of what
								// is already stored. A favourite list of A, B, A adds only two
								// entries.
								bool bExists = false;
								if(dbArray != null && dbArray.ObjectID.Count > 0)
								{
									for(int i = 0; i < dbArray.ObjectID.Count; i++)
									{
										if(dbArray.ObjectID[i] == oList[o].ObjectID)
										{
											bExists = true;
											break;
										}
									}
								}
								// All seven lists get one value per object, so index i refers to
								// the same object in every list. ShowSymbolGallery reads them by
								// shared index and relies on this. Filled always starts at 0.
								if(dbArray != null && !bExists)
								{
									dbArray.ObjectID.Add(oList[o].ObjectID);
									dbArray.SymbolID.Add(oList[o].SymbolID);
									dbArray.Type.Add(oList[o].nCategoryID);
									dbArray.SymbolName.Add(oList[o].Name);
									dbArray.Category.Add(oList[o].Category);
									dbArray.SubCategory.Add(oList[o].SubCategory);
									dbArray.Filled.Add(0);
								}
							}
						}
						catch
						{
							return false;
						}
					}
					else
						return false;
 				}
				catch
				{
					return false;
				}
				return true;
			});
		}
		 
		#endregion

		#region Gallery

		/// <summary>
		/// Awaits only the queuing of the dialog. The bool result is ignored.
		/// </summary>
		private async Task AsyncSelectSymbolDialog(string sSymbol, int nObjectID, int nType = 1)
		{
			bool b = await ShowSelectSymbolDialog(sSymbol, nObjectID, nType);
		}

		/// <summary>
		/// The true result means only that the dialog call was handed to the UI thread.
		/// SelectSymbolDialog runs later, and its exceptions do not reach this task.
		/// </summary>
		private Task<bool> ShowSelectSymbolDialog(string sSymbol, int nObjectID, int nType = 1)
		{
			return Task.Run(() => 
			{
				try
				{
					Activity.RunOnUiThread(() => {
						SelectSymbolDialog(sSymbol, nObjectID, nType);
					});
				}
				catch
				{
					return false;
				}
				return true;
			});
		}

		private async Task AsyncPlantDatabaseDialog()
		{
			bool b = await ShowPlantDatabaseDialog();
		}

		private Task<bool> ShowPlantDatabaseDialog()
		{
			return Task.Run(() => {
				try
				{
					Activity.RunOnUiThread(() => {
						PlantDatabaseDialog();
					});
				}
				catch
				{
					return false;
				}
				return true;
			});
		}

		/// <summary>
		/// Opens or closes the gallery from off the UI thread, following the same queue-then-return
		/// pattern as the other dialog helpers.
		/// </summary>
		private async Task AsyncShowSymbolGallery()
		{
			bool b = await ShowGalleryDialog();
		}

		private Task<bool> ShowGalleryDialog()
		{
			return Task.Run(() => 
			{
				try
				{
					Activity.RunOnUiThread(() => {
						ShowSymbolGallery();
					});
				}
				catch(Exception ex)
				{
					string s = ex.Message;
					return false;
				}
				return true;
			});
		}

		/// <summary>
		/// Toggles the symbol gallery. With no symbols loaded, it fetches them first and reopens
		/// itself. Otherwise it builds the popover the first time and then shows or dismisses it on
		/// each call.
		/// </summary>
		public void ShowSymbolGallery()
		{
			if (dbArray == null || dbArray.SymbolID.Count < 1)
			{
				// The load is posted to the view's queue, so this call returns at once. The
				// gallery opens later from GetSymbolsFromDatabase's delayed callback.
				View.Post(async () => {
					try
					{
						await GetSymbolsFromDatabase(true);
						if(dbArray == null || dbArray.SymbolID.Count < 1)
						{
							Toast.MakeText(View.Context, "Couldn't open symbol gallery - nothing in database\nAdd objects to database in Design view.", ToastLength.Long).Show();
						}
					}
					catch
					{
						Toast.MakeText(View.Context, "Couldn't open symbol gallery...", ToastLength.Long).Show();
					}
				});
			}
			else
			{
				// Later calls reuse this popover along with its list and handlers, so changes to
				// dbArray appear only after popover has been disposed and set to null.
				if(popover == null)
				{
					DisplayMetrics dm = Resources.DisplayMetrics;
					int w = (int)(dm.WidthPixels / Resources.DisplayMetrics.Density);
					int h = (int)(dm.HeightPixels / Resources.DisplayMetrics.Density);
					w = dm.WidthPixels;
					h = dm.HeightPixels;
					List<PlanProduct> oList = new List<PlanProduct>();
					// The gallery list is filled when there is at least one symbol, consistent
					// with FillSymbolArray.
					if (dbArray != null && dbArray.SymbolID.Count > 0)
					{
						try
						{
							for (int i = 0; i < dbArray.SymbolID.Count; i++)
							{
								PlanProduct oProduct = new PlanProduct();

								oProduct.Category = dbArray.Category[i];
								oProduct.Name = dbArray.SymbolName[i];
								oProduct.Subcategory = dbArray.SubCategory[i];
								oProduct.nCategoryID = dbArray.Type[i];
								oProduct.nSymbolID = dbArray.SymbolID[i];
								oProduct.nObjectID = dbArray.ObjectID[i];
								bool bHasFill = false;

								// Thumbnails are square with sides 13.75% of the screen height. A
								// 1600 px tall screen gives 220 px.
								fGalleryBitmapSize = ((dm.HeightPixels) * 0.1375f);
								Bitmap b = null;
								// Only symbol IDs above 1000 are first tried as SVG resources.
								// Smaller IDs, or a failed load, fall through to the category
								// fallback.
								if (dbArray.SymbolID[i] > 1000)
								{
									b = XamSvg.SvgFactory.GetBitmap(View.Context.Resources, dbArray.SymbolID[i],
										(int)fGalleryBitmapSize, (int)fGalleryBitmapSize, out bHasFill, null);
								}
							
								// Each category has its own built-in image, and nSymbolID is
								// replaced to match. That way a plant placed from the gallery uses
								// the image the user actually saw.
								if (b == null)
								{
									if (dbArray.Type[i] == (int)CategoryID.trees)
									{
										b = XamSvg.SvgFactory.GetBitmap(View.Context.Resources, Resource.Drawable.serviceberry_generic,
											(int)fGalleryBitmapSize, (int)fGalleryBitmapSize, out bHasFill, null);
										oProduct.nSymbolID = Resource.Drawable.serviceberry_generic;
									}
									else if (dbArray.Type[i] == (int)CategoryID.tall_shrubs)
									{
										b = XamSvg.SvgFactory.GetBitmap(View.Context.Resources, Resource.Drawable.hydrangea_600w,
											(int)fGalleryBitmapSize, (int)fGalleryBitmapSize, out bHasFill, null);
										oProduct.nSymbolID = Resource.Drawable.hydrangea_600w;
									}
									else if(dbArray.Type[i] == (int)CategoryID.perennials)
									{
										b = XamSvg.SvgFactory.GetBitmap(View.Context.Resources, Resource.Drawable.black_eyed_susan, 
											(int)fGalleryBitmapSize, (int)fGalleryBitmapSize, out bHasFill, null);
										oProduct.nSymbolID = Resource.Drawable.black_eyed_susan;
									}
								}

								// Last fallback for any other category, or if a category image
								// failed to load. It shows the serviceberry image.
								if (b == null)
								{
									b = XamSvg.SvgFactory.GetBitmap(View.Context.Resources, Resource.Drawable.serviceberry_generic,
										(int)fGalleryBitmapSize, (int)fGalleryBitmapSize, out bHasFill, null);
									oProduct.nSymbolID = Resource.Drawable.serviceberry_generic;
								}

								if (b != null)
									oProduct.Image = b;

								oList.Add(oProduct);
							}
						}
						catch (Exception ex)
						{
							string s = ex.Message;
						}
					}
					// The popover is 27.5% of the screen width, for example 352 px on a 1280 px
					// wide screen. It takes the full screen height and is pinned to the top-left
					// corner. Touching outside it cancels it.
					popover = new PlanPopoverExpandableListView(View.Context, this);
					popover.GetData(oList, (int)fGalleryBitmapSize);
					nViewHeight = h;
					float fYOffset = MainActivity._legacybar.Height;
					fGalleryWidth = w * 0.275f;
					popover.PopoverSize = new Rect(0, 0, (int)(fGalleryWidth), nViewHeight);
					popover.arrow = PlanPopover.Arrow.Up;
					popover.Window.Attributes.Alpha = 15f;
					popover.Window.Attributes.Gravity = GravityFlags.Left | GravityFlags.Top;
					popover.Window.SetLayout((int)fGalleryWidth, nViewHeight);
					popover.Window.SetBackgroundDrawableResource(Resource.Drawable.landscape_select_bkcolor2_background);
					popover.Window.Attributes.X = 0;
					popover.Window.Attributes.Y = 0;
					popover.SetCanceledOnTouchOutside(true);
					popover.SetCancelable(true);

					// A long press picks the product and places it on the plan at (0, 0) in
					// addition to entering plant mode.
					popover.expandableListView.ItemLongClick += (sender, e) => 
					{
						try
						{
							PlanProduct oProduct = null;
							if (popover.iela != null)
								oProduct = popover.iela.GetSelectedProduct();

							if (oProduct != null)
							{
								string sMsg = oProduct.Name;
								if(!string.IsNullOrEmpty(oProduct.Subcategory))
									sMsg += System.Environment.NewLine + oProduct.Subcategory;

								Toast.MakeText(View.Context, sMsg, ToastLength.Long).Show();

								View oLayerView = ((HVScrollView)View).GetChildAt(0);
								// Plant mode is set only when the scroll view's first child is
								// exactly a LayerRelativePlanView. The GetType comparison does not
								// match subclasses.
								if (oLayerView != null && oLayerView.GetType() == typeof(LayerRelativePlanView))
								{
									if (oProduct.nCategoryID == (int)CategoryID.trees)
										SetTreeMode(oProduct);
									if (oProduct.nCategoryID == (int)CategoryID.tall_shrubs)
										SetShrubMode(oProduct);
									if (oProduct.nCategoryID == (int)CategoryID.perennials)
										SetFlowerMode(oProduct);

									// Handlers already run on the UI thread, so RunOnUiThread
									// executes at once. The popover is dismissed, zoom is reset
									// and the edit/draw toolbar icons are flipped before
									// AddGalleryObject runs.
									nDrawMode = (int)Constants.DrawModes.PLANT;
									bPatternMode = true;
									Activity.RunOnUiThread(() =>
									{
										popover.Dismiss();
										ResetZoom();
										MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
										MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
									});

									((LayerRelativePlanView)oLayerView).AddGalleryObject(0f, 0f, oProduct);
								}
							}
						}
						catch(Exception ex)
						{
							string s = ex.Message;
						}
					};

					// A tap enters plant mode with the chosen symbol and swaps the toolbar icons,
					// but adds nothing to the plan.
					popover.expandableListView.ChildClick += (sender, e) => 
					{
						try
						{
							PlanProduct oProduct = null;
							if (popover.iela != null)
								oProduct = popover.iela.GetSelectedProduct();

							if (oProduct != null)
							{
								string sMsg = oProduct.Name;
								if(!string.IsNullOrEmpty(oProduct.Subcategory))
									sMsg += System.Environment.NewLine + oProduct.Subcategory;

								Toast.MakeText(View.Context, sMsg, ToastLength.Long).Show();
								
								View oLayerView = ((HVScrollView)View).GetChildAt(0);
								float fXPos = fGalleryWidth + oProduct.Image.Width + (oProduct.Image.Width / 2);
								if (fXPos < fGalleryWidth)
									fXPos = fGalleryWidth + 60f;
								float fYPos = e.ClickedView.GetY();
								fYPos += popover.Window.Attributes.Y;
								fYPos += oProduct.Image.Height / 2;
								if (fYPos < fYOffset + 60f)
									fYPos = fYOffset + 60f;

								if (fYPos + oProduct.Image.Height + 60f > nViewHeight)
									fYPos = nViewHeight - (oProduct.Image.Height + 60);

								if (oLayerView != null && oLayerView.GetType() == typeof(LayerRelativePlanView))
								{
									if (oProduct.nCategoryID == (int)CategoryID.trees)
										SetTreeMode(oProduct);
									if (oProduct.nCategoryID == (int)CategoryID.tall_shrubs)
										SetShrubMode(oProduct);
									if (oProduct.nCategoryID == (int)CategoryID.perennials)
										SetFlowerMode(oProduct);

									nDrawMode = (int)Constants.DrawModes.PLANT;
									bPatternMode = true;
									Activity.RunOnUiThread(() =>
									{
										popover.Dismiss();
										MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
										MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
									});
								}
							}
						}
						catch(Exception ex)
						{
							string s = ex.Message;
						}
					};
				}
				
				if(popover != null)
				{
					// A popover already on screen is dismissed, which makes a repeat call act as a
					// toggle.
					if (popover.Window.IsFloating || popover.Window.IsActive)
						popover.Dismiss();
					else
					{
						int nPopupHeight = MainActivity.nViewHeight;
						int nY = 0;
						if (nPopupHeight <= 0)
						{
							int statusBarHeight = 0;
							int screenHeight = 0;
							int height = 0;
							// Reads the platform's "status_bar_height" dimension. If the resource
							// is not found, the offset stays at 0.
							int resourceId = Resources.GetIdentifier("status_bar_height", "dimen", "android");
							if (resourceId > 0)
							{
								statusBarHeight = Resources.GetDimensionPixelSize(resourceId);
								screenHeight = Resources.DisplayMetrics.HeightPixels;
								height = screenHeight - statusBarHeight;
							}
							nPopupHeight = height - MainActivity._legacybar.Height;
						}
						if(nY <= 0)
						{
							int statusBarHeight = 0;
							int resourceId = Resources.GetIdentifier("status_bar_height", "dimen", "android");
							if (resourceId > 0)
							{
								statusBarHeight = Resources.GetDimensionPixelSize(resourceId);
							}
							nY = statusBarHeight;
						}

						popover.Window.SetBackgroundDrawableResource(Resource.Drawable.landscape_select_bkcolor2_background);
						popover.expandableListView.Alpha = 255f;
						popover.Window.Attributes.Alpha = 15f;
						// On every show, the height follows the fragment's current view height,
						// and the top edge sits below the action bar and the status bar.
						nViewHeight = this.View.Height;
						popover.Window.SetLayout((int)fGalleryWidth, this.View.Height);
						popover.Window.Attributes.Y = MainActivity._legacybar.Height + nY;
						popover.Show();
					}
				}
			}
		}
		#endregion

		#region Quote Bids


		private async Task AsyncShowInstantProposal()
		{
			bool b = await ShowPriceQuoteDialog();
		}

		private Task<bool> ShowPriceQuoteDialog()
		{
			return Task.Run(() => 
			{
				try
				{
					Activity.RunOnUiThread(() => {
						ShowInstantProposal();
					});
				}
				catch
				{
					return false;
				}
				return true;
			});
		}
		#endregion


		#region Edging 

		/// <summary>
		/// Returns a text such as "20' @ &lt;price&gt; linear foot" and puts length times unit
		/// price in fTotal. With no edging drawn it returns an empty string and a total of 0.
		/// </summary>
		private string GetEdgingTotal(out double fTotal)
		{
			if(edgingPolygon != null && edgingPoints != null && edgingPoints.Count > 0)
			{
				float fPath = 0;
				List<Point> path;

				List<List<Point>> totalPath = new List<List<Point>>();
				totalPath.Clear();
				path = new List<Point>();
				path.Clear();
				if (edgingPoints.Count > 0)
				{
					List<PointArray> oList = new List<PointArray>();
					PointArray oArray = new PointArray();
					for (int i = 0; i < edgingPoints.Count; i++)
					{
						// A point at (-1, -1) ends one edging run and starts the next. For
						// example, A, B, (-1,-1), C, D becomes [A, B] and [C, D]. A trailing
						// separator adds no empty run, because the last index always adds the
						// current run.
						if (edgingPoints[i].X == -1 && edgingPoints[i].Y == -1)
						{
							if (i < edgingPoints.Count - 1)
							{
								PointArray oArray2 = new PointArray();
								for (int o = 0; o < oArray.Points.Count; o++)
									oArray2.Points.Add(oArray.Points[o]);
								oList.Add(oArray2);
								oArray.Points.RemoveRange(0, oArray.Points.Count);
							}
						}
						else if (edgingPoints[i].X != -1 && edgingPoints[i].Y != -1)
							oArray.Points.Add(edgingPoints[i]);

						if (i == edgingPoints.Count - 1)
						{
							oList.Add(oArray);
						}
					}

					path = new List<Point>();
					path.Clear();
					totalPath.Clear();

					for(int o = 0; o < oList.Count; o++)
					{
						// Each run is smoothed into a spline path separately, so no segment joins
						// the end of one run to the start of the next.
						edgingPolygon.createSplinePath(20, oList[o].Points, out path);
						totalPath.Add(path);
					}
				}

				// Each path's length is the sum of the straight distances between consecutive
				// points. Any pair that touches a (-1, -1) point is skipped.
				for(int i = 0; i < totalPath.Count; i++)
				{
					float fPath2 = 0;
					for (int b = 0; b < totalPath[i].Count - 1; b++)
					{
						if (totalPath[i][b].X == -1 && totalPath[i][b].Y == -1)
							continue;
						if (totalPath[i][b + 1].X == -1 && totalPath[i][b + 1].Y == -1)
							continue;
						float deltaX = totalPath[i][b].X - totalPath[i][b + 1].X;
						float deltaY = totalPath[i][b].Y - totalPath[i][b + 1].Y;
						float calculatedPath = (float)Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
						fPath2 += calculatedPath;
					}
					fPath += fPath2;
				}

				string sLen = string.Empty;
				float fLen = 0;
				if(fPath > 0)
				{
					// The drawn units per foot depend on the scale setting: 12 by default, 24 for
					// Scale1, 6 for Scale3 and 3 for Scale4. For example, a 240-unit path at the
					// default scale gives 20 feet.
					float fInches = 12;
					if(ProPresenter.App.Settings.Scale1)
						fInches = 24;
					else if(ProPresenter.App.Settings.Scale3)
						fInches = 6;
					else if(ProPresenter.App.Settings.Scale4)
						fInches = 3;
					float fCal = fPath / fInches;
					fLen = (float)Math.Round(fCal, 1);
					sLen = fLen.ToString() + "'";
					// Metric converts the rounded-off feet value before its own rounding: 20 ft
					// times 0.3048 is 6.096, shown as "6.1m". fLen then holds metres, so the total
					// is priced per metre.
					if(ProPresenter.App.Settings.ShowMetric)
					{
						fCal *= 0.3048f;
						fLen = (float)Math.Round(fCal, 1);
						sLen = fLen.ToString() + "m";
					}
				}

				string sEdging = string.Format("{0}", fLen);
				string sDesc = "linear foot";
				if (ProPresenter.App.Settings.ShowMetric)
					sDesc = "linear meter";
				// When no price is set in Settings, the default is 0.50 per unit, written in the
				// device's number format as the stored prices are, since it is parsed that way.
				string sPrice = string.Format("{0:0.00}", 0.5);
				if (!string.IsNullOrEmpty(ProPresenter.App.Settings.EdgingPrice))
					sPrice = ProPresenter.App.Settings.EdgingPrice;
				string sEdgingPrice = sLen;
				double x = fLen;

				var cvt = System.Convert.ToDouble(sPrice);
				string t = String.Format("{0:C}", cvt);

				sEdgingPrice = sEdgingPrice + " @ " + t + " " + sDesc;
				
				// The total uses the rounded length shown to the user. For example, 20 ft at 0.50
				// gives 10.
				fTotal = x * System.Convert.ToDouble(sPrice);

				return sEdgingPrice;
			}

			fTotal = 0;
			return string.Empty;
		}

		#endregion
	}
}
