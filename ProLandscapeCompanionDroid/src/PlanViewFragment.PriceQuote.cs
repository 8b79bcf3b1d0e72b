/*
 * Builds and shows a price-quote dialog for the plan: placed plant symbols are grouped by name and
 * counted, each group gets a catalogue price and size, and the drawn edging line is measured and
 * priced per linear foot or meter. ShowInstantProposal fills the shared quote fields (the parallel
 * object lists, sCount/sPrice/sSize for edging, and the running fQuoteTotal), which the row
 * editors and the Email, Share and PDF handlers read later, so those handlers depend on it having
 * run first. Tapping a row opens a count editor that adjusts the total by the difference. A long
 * press hands the row to separate editors. The remaining methods scale the plan layer for zoom,
 * store the drawing mode for trees, shrubs and flowers, and reset the drawing-tool selection.
 */
using Android.App;
using Android.Content;
using Android.Dialog;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using MonoCross.Droid;
using ProPresenter;
using System;
using System.Collections.Generic;
using System.Xml;

namespace ProLandscapeCompanion.Droid
{
	public partial class PlanViewFragment : MXFragmentView<InteractivePlan>
	{
		// Price quote state: ShowInstantProposal fills it; the editors, PDFQuote (QuoteEditors) and EdgingPriceItem/QuoteSizeEditor (QuoteSizeAndPlanList) read it.
		String sQuoteTitle, sBody, sName, sPrice, sSize, sCount, sNotes, sLine1, sLine2, sCurrency, txtContact1, txtContact2, txtContact3;
		/// <summary>
		/// fQuoteTotal is the running quote sum shown in the header. Each row adds its line total
		/// when built, count edits add the difference, and after an edit it is floored at zero.
		/// </summary>
		double fQuoteTotal, fTotal, nCount, nCurrency;
		/// <summary>
		/// Parallel lists indexed by distinct-object slot: slot i holds one plant name's count,
		/// unit price, name, size and object ID. Price starts as a 0 placeholder and size as empty
		/// until the catalogue supplies them; counts are filled in a second pass after the names
		/// are collected.
		/// </summary>
		List<double> aiObjectCount, aiObjectPrice;
		List<String> asObjectName, asObjectSize;
		List<int> aiObjectID;
		/// <summary>
		/// Dialog width and height in pixels, overwritten by every dialog built here, including the
		/// row editors, so they hold whatever the last opened dialog computed.
		/// </summary>
		int nDHeight, nDWidth;
		/// <summary>
		/// Header text on the right, rewritten with the title and total whenever the title or a
		/// count changes.
		/// </summary>
		TextView tvQuoteTotal;
		ListView proposalList;
		/// <summary>
		/// Their Value properties are read again when the Email, Share and PDF texts are composed,
		/// so edits made after the dialog opens are included.
		/// </summary>
		MultilineEntryElement quotefor, notes;
		ImageStringElement e;	// the quote row being edited
		/// <summary>
		/// Tells the list adapter its rows changed so edited element text is redrawn. Because of
		/// the null-conditional calls, nothing happens before the list or its adapter exists, and
		/// the signature lets it be subscribed as an event handler.
		/// </summary>
		void RefreshProposalList(object sender, EventArgs args) => (proposalList?.Adapter as DialogAdapter)?.NotifyDataSetChanged();

		/// <summary>
		/// Only runs when plantPolygon and plantArray exist and at least one plant point is
		/// present; otherwise it shows a toast. Any exception while building (for example, a
		/// catalogue price string that does not parse) ends in the Problem Building Price Quote
		/// alert, and the dialog is not shown.
		/// </summary>
		public void ShowInstantProposal()
		{
			if (plantPolygon != null && plantArray != null && plantArray.Points.Count >= 1)
			{
				try
				{
					nDHeight = Resources.DisplayMetrics.HeightPixels;          //--total height 
					nDWidth = Resources.DisplayMetrics.WidthPixels;            //--total width 
					// The fragment view's height is the base for the header-bar and list heights
					// below.
					int h = this.View.Height;

					// The full Android theme style gives a plain full-window dialog whose size is
					// then set explicitly.
					Android.App.Dialog dlg = new Android.App.Dialog(this.View.Context, Android.Resource.Style.Theme);
					nDHeight = Resources.DisplayMetrics.HeightPixels;			//--total height 
					nDWidth = Resources.DisplayMetrics.WidthPixels;			//--total width
					// The width is replaced by half the fragment view's width. For example, a 1200
					// px wide view gives a 600 px wide dialog; on the dense large screens handled
					// below it becomes 900 px (three quarters).
					nDWidth = View.Width;
					nDWidth = nDWidth / 2;              //--total width 

					// Header bar and list split the view height 25/75. For example, h = 1000 gives
					// a 250 bar and a 750 list. The nIDHally and nIDShally header and body heights
					// use the same split of the display height.
					int nBarHeight = (int)(h * 0.25f);
					int nListHeight = (int)(h * 0.75f);
					int nIDHally = (int)(nDHeight  * 0.25f);
					int nIDShally = (int)(nDHeight * 0.75f);

					// Screens taller than 750 px with a density above 2 get a 35/65 split instead.
					if (Resources.DisplayMetrics.HeightPixels > 750 && Resources.DisplayMetrics.Density > 2)
					{
						nBarHeight = (int)(h * 0.35f);
						nListHeight = (int)(h * 0.65f);
						nIDHally = (int)(nDHeight * 0.35f);
						nIDShally = (int)(nDHeight * 0.65f);
					}

					// nIDBHally starts as 35% of the header height. The two nBTM heights are the
					// bar height minus twice that, and they are subtracted from the header height
					// to size the two header text views.
					int nIDBHally = (int)(nIDHally * 0.35f);
					int nBTM1Height = (nBarHeight - nIDBHally * 2);
					int nBTM2Height = (nBarHeight - nIDBHally * 2);
					float fIDTxt = 16.0f;
					float fIDBtn = 18.0f;
					int nBtnHeight = 50;
					int nIDTxtLine = (int)(nBarHeight * 0.025f);

					// Button height is 15% of the bar, clamped to 10..50 px. For example, a 250 px
					// bar gives 37 and a 400 px bar gives 60, which is cut to 50.
					nBtnHeight = (int)(nBarHeight * 0.15f);
					if (nBtnHeight > 50) 
						nBtnHeight = 50;
					if (nBtnHeight < 10)
						nBtnHeight = 10;

					if (Resources.DisplayMetrics.HeightPixels > 750 && Resources.DisplayMetrics.Density > 2)
					{
						nDWidth = (int)(View.Width * 0.75f);
					}

					// The window X attribute is set to the dialog width here. On dense large
					// screens it becomes a quarter of the view width, and the text and button
					// sizes shrink to 12 and 14.
					dlg.Window.SetLayout(nDWidth, nDHeight);
					dlg.Window.Attributes.X = nDWidth;
					if (Resources.DisplayMetrics.HeightPixels > 750 && Resources.DisplayMetrics.Density > 2)
					{
						dlg.Window.Attributes.X = (int)(View.Width * 0.25f);
						fIDTxt = 12.0f;
						fIDBtn = 14.0f;
					}
					// nIDBHally is reused as the buttons' offset up from the header bottom: 1.5
					// times the button height. For example, 40 px buttons in a 400 px header sit
					// at Y = 400 - 60 = 340.
					nIDBHally = nBtnHeight + (int)(nBtnHeight * 0.5f);

					dlg.Window.Attributes.Y = 0;
					dlg.SetTitle("Price Quote");
					dlg.SetCancelable(true);

					// The quote title starts as the fragment's Title; the Quote For entry replaces
					// it as the user types.
					sQuoteTitle = Title;

					FrameLayout fl = new FrameLayout(View.Context);
					fl.LayoutParameters = new ViewGroup.LayoutParams(nDWidth, ViewGroup.LayoutParams.MatchParent);
					fl.SetBackgroundColor(Android.Graphics.Color.WhiteSmoke);
					fl.SetX(0);
					fl.SetY(0);

					RelativeLayout rLayout = new RelativeLayout(View.Context);
					rLayout.LayoutParameters = new ViewGroup.LayoutParams(nDWidth, nIDHally);
					rLayout.SetBackgroundColor(Android.Graphics.Color.LightGray);
					rLayout.SetX(0);
					rLayout.SetY(0);

					// Settings are re-read so the company block reflects the latest saved values.
					ProPresenter.App.Settings.Read();

					// The company block puts company and both address lines on separate lines,
					// then "City State, Zip", then the phone and ", Salesperson: name". An empty
					// setting is skipped together with its separator.
					sBody = string.Empty;
					if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Company))
						sBody += ProPresenter.App.Settings.Company + Environment.NewLine;
					if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Address1))
						sBody += ProPresenter.App.Settings.Address1 + Environment.NewLine;
					if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Address2))
						sBody += ProPresenter.App.Settings.Address2 + Environment.NewLine;
					if (!string.IsNullOrEmpty(ProPresenter.App.Settings.City))
						sBody += ProPresenter.App.Settings.City + " ";
					if (!string.IsNullOrEmpty(ProPresenter.App.Settings.State))
						sBody += ProPresenter.App.Settings.State + ", ";
					if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Zip))
						sBody += ProPresenter.App.Settings.Zip;
					if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Phone))
						sBody += Environment.NewLine + ProPresenter.App.Settings.Phone;
					if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Salesperson))
						sBody += ", Salesperson: " + ProPresenter.App.Settings.Salesperson;

					TextView tvCom = new TextView(View.Context);
					tvCom.Text = sBody;
					tvCom.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
					tvCom.SetTextColor(Android.Graphics.Color.Black);
					tvCom.TextSize = fIDTxt;
					// The company text fills the left half of the header and the total text the
					// right half, starting at width/2 plus a small margin (2.5% of the bar height)
					// and right-aligned.
					tvCom.SetWidth(nDWidth / 2 - nIDTxtLine);
					tvCom.SetHeight(nIDHally - nBTM1Height);
					tvCom.SetX(nIDTxtLine);
					tvCom.SetY(rLayout.GetY() + nIDTxtLine);
					tvCom.Gravity = GravityFlags.Left | GravityFlags.Top;
					rLayout.AddView(tvCom);

					tvQuoteTotal = new TextView(View.Context);
					tvQuoteTotal.Text = "";
					tvQuoteTotal.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
					tvQuoteTotal.SetTextColor(Android.Graphics.Color.Black);
					tvQuoteTotal.TextSize = fIDTxt;
					tvQuoteTotal.SetWidth(nDWidth / 2 - nIDTxtLine * 2);
					tvQuoteTotal.SetHeight(nIDHally - nBTM2Height);
					tvQuoteTotal.SetX(nDWidth / 2 + nIDTxtLine);
					tvQuoteTotal.SetY(rLayout.GetY() + nIDTxtLine);
					tvQuoteTotal.Gravity = GravityFlags.Right | GravityFlags.Top;
					rLayout.AddView(tvQuoteTotal);

					Button btEx = new Button(View.Context);
					btEx.Text = "Exit";
					btEx.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
					btEx.SetTextColor(Android.Graphics.Color.Blue);
					btEx.TextSize = fIDBtn;
					btEx.SetWidth(nDWidth / 4);
					btEx.SetHeight(nBtnHeight);
					btEx.SetX(0);
					btEx.SetY(nIDHally - nIDBHally);
					// dlg is a local captured by every handler built in this method, so setting it
					// to null here is also seen by the Email, Share and PDF handlers; the empty
					// catch swallows any failure there.
					btEx.Click += async delegate
					{
						try
						{
							dlg.Hide();
							dlg.Dispose();
							dlg = null;     //--free memory

							GC.Collect();
							GC.Collect();
						}
						catch
						{
						}
					};
					rLayout.AddView(btEx);

					// The Email, Share and PDF buttons get their Click handlers further down,
					// after the lists and rows are built, because those handlers read them.
					Button btEmail = new Button(View.Context);
					btEmail.Text = "Email";
					btEmail.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
					btEmail.SetTextColor(Android.Graphics.Color.Blue);
					btEmail.TextSize = fIDBtn;
					btEmail.SetWidth(nDWidth / 4);
					btEmail.SetHeight(nBtnHeight);
					btEmail.SetX(nDWidth / 4);
					btEmail.SetY(nIDHally - nIDBHally);
					rLayout.AddView(btEmail);

					Button btShare = new Button(View.Context);
					btShare.Text = "Share";
					btShare.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
					btShare.SetTextColor(Android.Graphics.Color.Blue);
					btShare.TextSize = fIDBtn;
					btShare.SetWidth(nDWidth / 4);
					btShare.SetHeight(nBtnHeight);
					btShare.SetX(nDWidth / 4 + nDWidth / 4);
					btShare.SetY(nIDHally - nIDBHally);
					rLayout.AddView(btShare);

					Button btPDF = new Button(View.Context);
					btPDF.Text = "PDF";
					btPDF.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
					btPDF.SetTextColor(Android.Graphics.Color.Blue);
					btPDF.TextSize = fIDBtn;
					btPDF.SetWidth(nDWidth / 4);
					btPDF.SetHeight(nBtnHeight);
					btPDF.SetX(nDWidth / 4 + nDWidth / 4 + nDWidth / 4);
					btPDF.SetY(nIDHally - nIDBHally);
					rLayout.AddView(btPDF);

					fl.AddView(rLayout);

					// The list sits directly under the header (Y = header height) and is 20 px
					// taller than the computed list height.
					proposalList = new ListView(View.Context);
					proposalList.LayoutParameters = new ViewGroup.LayoutParams(nDWidth, nListHeight + 20);
					proposalList.SetX(0);
					proposalList.SetY(nIDHally);

					// Per-quote state is reset on every open, so reopening the quote rebuilds
					// counts and the total from the plan instead of adding to the previous ones.
					sName = string.Empty;

					sPrice = string.Empty;
					sSize = string.Empty;
					sCount = string.Empty;
					sNotes = string.Empty;
					fQuoteTotal = 0.0;

					aiObjectCount = new List<double>();
					aiObjectPrice = new List<double>();
					asObjectName = new List<String>();
					asObjectSize = new List<String>();
					aiObjectID = new List<int>();

					// Local helpers: asObjectNameAll collects the name of every valid point so the
					// counts can be taken, while aiSymbolID and aiType stay parallel to
					// asObjectName for choosing row icons.
					List<String> asObjectNameAll = new List<String>();
					List<int> aiSymbolID = new List<int>();
					List<int> aiType = new List<int>();

					float fEdgeLength = 0;

					if (plantArray.Points.Count > 0)
					{
						for (int i = 0; i < plantArray.Points.Count; i++)
						{
							// A point with either coordinate -1 is skipped. The first point seen
							// with a name creates its slot, and that point's object, symbol and
							// type IDs are kept for the whole group. For example, Oak, Maple, Oak
							// gives the slots [Oak, Maple] and the all-names list [Oak, Maple,
							// Oak].
							if (plantArray.Points[i].X != -1
								&& plantArray.Points[i].Y != -1)
							{
								bool bHave = false;
								String oName = plantArray.Name[i];
								if (asObjectName.Count > 0)
								{
									for (int j = 0; j < asObjectName.Count; j++)
									{
										if (!string.IsNullOrEmpty(asObjectName[j]))
										{
											if (oName == asObjectName[j])
												bHave = true;
										}
									}
								}

								if (!bHave)
								{
									asObjectName.Add(oName);
									aiObjectID.Add(plantArray.ObjectID[i]);
									aiSymbolID.Add(plantArray.SymbolID[i]);
									aiType.Add(plantArray.Type[i]);
									aiObjectPrice.Add(0);
									asObjectSize.Add(String.Empty);
								}

								asObjectNameAll.Add(oName);
							}
						}
					}

					// Counts each distinct name's occurrences in the all-names list; the example
					// above gives Oak 2 and Maple 1.
					if (asObjectName.Count > 0)
					{
						for (int i = 0; i < asObjectName.Count; i++)
						{
							int nIndex = 0;
							if (!string.IsNullOrEmpty(asObjectName[i]))
							{
								String oName = asObjectName[i];
								for (int j = 0; j < asObjectNameAll.Count; j++)
								{
									if (oName == asObjectNameAll[j])
										nIndex += 1;
								}
								aiObjectCount.Add(nIndex);
							}
						}
					}

					// Row order in the section is: title entry, notes entry, one row per plant
					// slot, then the edging row. Adapter positions follow this order, which the
					// long-press handler relies on.
					Section section = new Section();

					quotefor = new MultilineEntryElement("Quote For: ", sQuoteTitle);
					quotefor.Lines = 1;
					quotefor.ReturnKeyType = UIReturnKeyType.Done;
					quotefor.Value = sQuoteTitle;
					quotefor.Hint = sQuoteTitle;
					// Each keystroke updates the stored title and rewrites the header, so the
					// header and the later email subject follow the entry.
					quotefor.Changed += delegate
					{
						sQuoteTitle = quotefor.Value;
						tvQuoteTotal.Text = "Quote For:" + Environment.NewLine + sQuoteTitle + Environment.NewLine + Environment.NewLine + "Total: " + String.Format("{0:C}", fQuoteTotal);
					};
					quotefor.KeyboardType = UIKeyboardType.Default;
					section.Add(quotefor);

					notes = new MultilineEntryElement("Notes: ", string.Empty);
					notes.Lines = 1;
					notes.ReturnKeyType = UIReturnKeyType.Done;
					notes.Hint = "Add project notes";
					notes.KeyboardType = UIKeyboardType.Default;
					section.Add(notes);

					if (asObjectName.Count > 0)
					{
						for (int i = 0; i < asObjectName.Count; i++)
						{
							if (!string.IsNullOrEmpty(asObjectName[i]))
							{
								ObjectsDataItem item = new ObjectsDataItem();
								// Price and size come from the object catalogue for each row. A
								// non-empty price replaces the 0 placeholder in aiObjectPrice,
								// which the email, share and PDF texts later multiply by the count;
								// an empty one is shown as that 0.
								ObjectFinder.Instance.GetObjectData(item, aiObjectID[i], asObjectName[i]);

								// The row shows the name on top, "count - unit price size" below
								// and the line total on the right. For example, count 3 with price
								// "25" gives "3 - $25.00 ..." and a $75.00 total in a US culture.
								// The price strings are parsed with the current culture.
								double nCount = aiObjectCount[i];
								sName = asObjectName[i];
								sCount = String.Format("{0}", nCount);
								sSize = item.Size;
								sPrice = item.Price;
								if (!string.IsNullOrEmpty(sPrice))
									aiObjectPrice[i] = Convert.ToDouble(sPrice);
								else
									sPrice = "0";
								if (!string.IsNullOrEmpty(sSize))
									asObjectSize[i] = sSize;
								
								String sLine1 = string.Empty;
								String sLine2 = string.Empty;
								String sLine3 = string.Empty;

								sLine1 = sName;
								sLine2 = sCount + " - ";
								double q = Convert.ToDouble(sPrice);
								String s = string.Format("{0:C}", q);
								sLine2 += s + " " + sSize;
								double fTotal = nCount * Convert.ToDouble(sPrice);
								sLine3 = string.Format("{0:C}", fTotal);

								// Symbol IDs above 1000 are drawn from their own SVG. Otherwise,
								// or when that gives no bitmap, the row uses the tree, shrub or
								// flower image by category. Any other category is left without an
								// image.
								bool bShowSVG = false;
								Bitmap bmpSymbol = null;
								if (aiSymbolID[i] > 1000)
								{
									bmpSymbol = XamSvg.SvgFactory.GetBitmap(View.Context.Resources, aiSymbolID[i], 100, 100, ref bShowSVG);
								}

								if (bmpSymbol == null)
								{
									if (aiType[i] == (int)CategoryID.trees)
										bmpSymbol = XamSvg.SvgFactory.GetBitmap(View.Context.Resources, Resource.Raw.Tree, 100, 100, ref bShowSVG);
									else if (aiType[i] == (int)CategoryID.tall_shrubs)
										bmpSymbol = XamSvg.SvgFactory.GetBitmap(View.Context.Resources, Resource.Raw.Shrub, 100, 100, ref bShowSVG);
									else if (aiType[i] == (int)CategoryID.perennials)
										bmpSymbol = XamSvg.SvgFactory.GetBitmap(View.Context.Resources, Resource.Raw.Flower, 100, 100, ref bShowSVG);
								}

								ImageStringElement item1 = new ImageStringElement(bmpSymbol, null);
								item1.FontSizeLarge = 16;
								item1.FontSizeSmall = 14;
								item1.TextTop = sLine1;
								item1.TextBottom = sLine2;
								item1.TextRight = sLine3;

								// Adds this row's line total to the running quote sum.
								fQuoteTotal = fQuoteTotal + fTotal;

								// The element carries its slot index, count, price, size and name
								// so the tap and long-press handlers can work from the element
								// alone.
								item1.nIndex = i;
								item1.nCount = nCount;
								item1.sPrice = sPrice;
								item1.sSize = sSize;
								item1.sName = sName;

								// Tapping a plant row opens a second dialog with the name, unit
								// price and size, a picture chosen by name, and the current count
								// in large blue text. Tapping that count opens the numeric input
								// that changes it.
								item1.Tapped += delegate
								{
									int nListItem = item1.nIndex;

									Dialog dlgChange = new Dialog(this.View.Context, Android.Resource.Style.Theme);
									dlgChange.SetTitle("Change " + String.Concat(item1.sName) + " Count");
									dlgChange.SetCancelable(true);
									dlgChange.SetCanceledOnTouchOutside(false);
									dlgChange.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
									
									nDHeight = Resources.DisplayMetrics.HeightPixels;          //--total height 
									nDWidth = Resources.DisplayMetrics.WidthPixels;            //--total width 

									// Here the dense-screen test is density of 2 or more, and the
									// dialog width is 75% of the display width.
									if (Resources.DisplayMetrics.HeightPixels > 750 && Resources.DisplayMetrics.Density >= 2)
										nDWidth = (int)((float)nDWidth * 0.75f);

									// Sizes are fractions of the dialog width. For example, at 800
									// px: a label row of 80, a name row of 160 and a 200 px
									// picture square, so the content height below is 80 + 160 +
									// 200 + 36 = 476.
									int nFH1 = (int)((float)nDWidth * 0.1f);
									int nFH2 = (int)((float)nDWidth * 0.15f);
									int nFH3 = (int)((float)nDWidth * 0.2f);
									int nFWW = (int)((float)nDWidth * 0.25f);

									dlgChange.Window.SetLayout(nDWidth, nDHeight);

									LinearLayout lLayout = new LinearLayout(View.Context);
									lLayout.LayoutParameters = new ViewGroup.LayoutParams(nDWidth, nDHeight);
									lLayout.Orientation = Orientation.Vertical;
									lLayout.SetBackgroundColor(Android.Graphics.Color.WhiteSmoke);
									lLayout.SetPadding(0, 0, 0, 0);
									lLayout.SetX(0);
									lLayout.SetY(0);

									String sLabel0 = String.Concat(item1.sName) + "\n" + string.Format("{0:C}", Convert.ToDouble(item1.sPrice)) + " " + item1.sSize;
									TextView viewtext0 = new TextView(View.Context);
									viewtext0.LayoutParameters = new ViewGroup.LayoutParams(nDWidth, nFH1);
									viewtext0.Text = sLabel0;
									viewtext0.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
									viewtext0.SetTextColor(Android.Graphics.Color.Black);
									viewtext0.TextSize = 14;
									viewtext0.SetPadding(0, 0, 0, 0);
									viewtext0.Gravity = GravityFlags.CenterHorizontal | GravityFlags.Top;
									viewtext0.SetX(0);
									viewtext0.SetY(0);
									lLayout.AddView(viewtext0);

									TextView viewtext = new TextView(View.Context);
									viewtext.LayoutParameters = new ViewGroup.LayoutParams(nDWidth, nFH3);

									viewtext.Text = item1.sName;

									viewtext.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
									viewtext.SetTextColor(Android.Graphics.Color.Black);
									viewtext.TextSize = 20;
									viewtext.SetPadding(0, 0, 0, 0);
									viewtext.Gravity = GravityFlags.CenterHorizontal | GravityFlags.Top;
									viewtext.SetX(0);
									viewtext.SetY(0);
									lLayout.AddView(viewtext);

									ImageView imageView = new ImageView(View.Context);
									imageView.LayoutParameters = new ViewGroup.LayoutParams(nDWidth, nDHeight);

									FrameLayout fLayout = new FrameLayout(View.Context);
									fLayout.LayoutParameters = new ViewGroup.LayoutParams(nFWW, nFWW);
									fLayout.SetX(nDWidth / 2 - nFWW / 2);
									fLayout.SetY(0);

									ImageView viewImg3 = new ImageView(View.Context);
									viewImg3.LayoutParameters = new ViewGroup.LayoutParams(nFWW, nFWW);
									// The picture is chosen by substring: Paver, then Edging, then
									// Bigtop. Other names leave the image view empty.
									if (item1.sName.Contains("Paver"))
									{
										viewImg3.SetImageResource(Resource.Drawable.Paver);
									}
									else if (item1.sName.Contains("Edging"))
									{
										viewImg3.SetImageResource(Resource.Drawable.Edging);
									}
									else if (item1.sName.Contains("Bigtop"))
									{
										viewImg3.SetImageResource(Resource.Drawable.Bigtop);
									}
									// Insets the picture by 5% of the frame width on both axes.
									viewImg3.SetX(nFWW * 0.1f / 2);
									viewImg3.SetY(nFWW * 0.1f / 2);
									fLayout.AddView(viewImg3);
									lLayout.AddView(fLayout);

									TextView viewtext1 = new TextView(View.Context);
									viewtext1.LayoutParameters = new ViewGroup.LayoutParams(nDWidth, nDHeight);
									viewtext1.Text = String.Concat(item1.nCount);
									viewtext1.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
									viewtext1.SetTextColor(Android.Graphics.Color.Blue);
									viewtext1.TextSize = 36;
									viewtext1.SetPadding(0, 0, 0, 0);
									viewtext1.Gravity = GravityFlags.CenterHorizontal | GravityFlags.Top;
									viewtext1.Click += async delegate
									{
										try
										{
											TextView text = new TextView(View.Context);

											Android.Text.SpannableStringBuilder cs = new Android.Text.SpannableStringBuilder(String.Concat(item1.nCount));
											cs.SetSpan(new Android.Text.Style.StyleSpan(Android.Graphics.TypefaceStyle.Bold), 0, cs.Length(), Android.Text.SpanTypes.InclusiveInclusive);
											cs.SetSpan(new Android.Text.Style.RelativeSizeSpan(2.2f), 0, cs.Length(), 0);
											text.TextFormatted = cs;
											text.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
											text.SetTextColor(Android.Graphics.Color.White);

											int n = nListItem;
											// The input starts at "1", not at the current count.
											// It accepts signed decimal text, but OK parses it as
											// a whole number.
											String x = "1";
											EditText input = new EditText(View.Context);
											input.Text = x;
											input.SetTextColor(Android.Graphics.Color.Black);
											input.TextAlignment = TextAlignment.Center;
											input.InputType = Android.Text.InputTypes.NumberFlagSigned | Android.Text.InputTypes.NumberFlagDecimal;

											nDWidth = Resources.DisplayMetrics.WidthPixels;
											if (Resources.DisplayMetrics.HeightPixels > 750 && Resources.DisplayMetrics.Density >= 2)
												nDWidth = (int)((float)nDWidth * 0.75f);

											input.SetMinWidth(nDWidth);

											String sMsg = "Change " + item1.sName + " Count" + Environment.NewLine + input.Text;

											// Keeps x and sMsg in step with the typed text; OK
											// reads the input again anyway.
											input.TextChanged += delegate
											{
												x = input.Text;
												sMsg = "Change " + item1.sName + " Count" + Environment.NewLine + x;
											};

											Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(View.Context);
											alert.SetIcon(Resource.Drawable.MXLogo);
											alert.SetTitle("Change " + item1.sName + " Count");
											alert.SetView(input);
											alert.SetPositiveButton("OK", (senderAlert, args) =>
											{
												try
												{
													x = input.Text;
													sMsg = "Change " + item1.sName + " Count" + Environment.NewLine + x;
													// Parsed first: a count that is no whole number
													// leaves the row, counts and totals as they were.
													item1.nCount = Convert.ToInt32(x);

													viewtext1.Text = x;
													item1.TextBottom = sLine1;

													String newCountLabel = x + " - ";
													q = Convert.ToDouble(item1.sPrice);
													s = string.Format("{0:C}", q);
													newCountLabel += s + " " + item1.sSize;

													item1.TextBottom = newCountLabel;

													// The count tip is shown only while the
													// bShowCountTip setting is on.
													if (ProPresenter.App.bShowCountTip)
														Toast.MakeText(ProPresenter.App.MainContext, "To adjust plant count press plus (+) or minus (-) -OR- change the number above (Active Script)", ToastLength.Long).Show();

													// The new line total uses the row's stored price
													// string, and the row text is updated before the
													// quote sum changes.
													double fCur = Convert.ToDouble(x);
													fTotal = fCur * Convert.ToDouble(item1.sPrice);
													sLine3 = String.Format("{0:C}", fTotal);

													item1.TextRight = sLine3;

													// The quote sum changes by the difference between
													// the old and new line totals, priced from
													// aiObjectPrice. For example, 3 at 25 (75) changed
													// to 5 (125) adds 50.
													double dbCount = aiObjectCount[n];
													double dbPrice = aiObjectPrice[n];

													double dbOTotal = dbCount * dbPrice;
													double dbNTotal = fCur * dbPrice;
													double dbDTotal = dbNTotal - dbOTotal;

													fQuoteTotal = fQuoteTotal + dbDTotal;

													// Stores the new count so the next edit's
													// difference, and the Email, Share and PDF texts,
													// start from it.
													aiObjectCount[n] = fCur;

													if (plantPolygon != null)
													{
														// Rows named Paver Line, Paver Bump, Paver Pattern
														// or Edging leave the plan alone. Any other row has
														// the plan's symbol count for that name set to the
														// new count (truncated to int), and the plan is then
														// redrawn.
														if (item1.sName == "Paver Line" || item1.sName == "Paver Bump" || item1.sName == "Paver Pattern" || item1.sName == "Edging")
														{
														}
														else
														{
															plantPolygon.SetModifyCount(item1.sName, (int)fCur);
														}
														plantPolygon.Invalidate();
													}

													// Signed input allows negative counts, so the sum is
													// floored at zero. For example, 50 with a difference
													// of -80 becomes 0, not -30.
													if (fQuoteTotal <= 0)
														fQuoteTotal = 0.0f;

													tvQuoteTotal.Text = "Quote For:" + Environment.NewLine + quotefor.Value + Environment.NewLine + Environment.NewLine + "Total: " + String.Format("{0:C}", fQuoteTotal);

													// Only the count dialog is hidden; the alert closes
													// itself when its button is pressed.
													proposalList.RefreshDrawableState();
													dlgChange.Hide();
												}
												catch
												{
												}
											});
											alert.SetNegativeButton("Cancel", (senderAlert, args) =>
											{
											});

											Dialog d = alert.Create();
											d.Show();
										}
										catch
										{
										}
									};
									lLayout.AddView(viewtext1);

									// The content height is the sum of the row heights computed
									// above plus 36 px.
									dlgChange.AddContentView(lLayout, new ViewGroup.LayoutParams(nDWidth, nFH1 + nFH3 + nFWW + 36));
									dlgChange.Show();
								};

								section.Add(item1);
							}
						}
					}

					//--add edging line
					if (edgingPolygon != null && edgingPoints != null && edgingPoints.Count > 0)
					{
						if (edgingPoints.Count > 0)
						{
							// Splits the edging points into strokes at (-1,-1) separators. A
							// separator in the last position does not split, and the final stroke
							// is added at the last index. For example, A B sep C D gives [A,B] and
							// [C,D]. A copy is stored at each split because Points is cleared and
							// reused.
							List<PointArray> PointsArray = new List<PointArray>();
							PointArray Points = new PointArray();
							for (int i = 0; i < edgingPoints.Count; i++)
							{
								if (edgingPoints[i].X == -1 && edgingPoints[i].Y == -1)
								{
									if (i < edgingPoints.Count - 1)
									{
										PointArray result1 = new PointArray();
										for (int j = 0; j < Points.Points.Count; j++)
											result1.Points.Add(Points.Points[j]);
										PointsArray.Add(result1);
										Points.Points.RemoveRange(0, Points.Points.Count);
									}
								}

								if (edgingPoints[i].X != -1
									&& edgingPoints[i].Y != -1)
									Points.Points.Add(edgingPoints[i]);

								if (i == edgingPoints.Count - 1)
								{
									PointsArray.Add(Points);
								}
							}

							fEdgeLength = 0f;

							List<Point> path1 = new List<Point>();
							List<List<Point>> path2 = new List<List<Point>>();
							path2.Clear();
							path1.Clear();
							for (int i = 0; i < PointsArray.Count; i++)
							{
								// Each stroke is smoothed into a spline path (argument 20) before
								// it is measured, so the length follows the drawn curve rather
								// than the straight segments between raw points.
								edgingPolygon.createSplinePath(20, PointsArray[i].Points, out path1);
								path2.Add(path1);
							}

							// Sums the Euclidean distances between consecutive spline points,
							// skipping any pair that touches a (-1,-1) point. For example, (0,0)
							// to (3,4) adds 5 px.
							for (int i = 0; i < path2.Count; i++)
							{
								float popoutDistance = 0f;
								for (int j = 0; j < path2[i].Count - 1; j++)
								{
									var point1 = path2[i][j];
									if (point1.X == -1 && point1.Y == -1) continue;
									var point2 = path2[i][j + 1];
									if (point2.X == -1 && point2.Y == -1) continue;
									float x = point1.X - point2.X;
									float y = point1.Y - point2.Y;
									popoutDistance += (float)Math.Sqrt(x * x + y * y);
								}
								fEdgeLength += popoutDistance;
							}
						}

						String sLength = string.Empty;

						float feet = 0;

						// Pixels per foot is 12 by default, or 24, 6 or 3 under the Scale1, Scale3
						// and Scale4 settings. For example, 600 px at the default gives 50.0 feet,
						// shown as 50'. With ShowMetric it becomes 50 x 0.3048 = 15.24, shown as
						// 15.2m. A zero length leaves feet at 0 and the label empty.
						if (fEdgeLength > 0)
						{
							float fScale = 12f;

							if (ProPresenter.App.Settings.Scale1)
								fScale = 24f;
							else if (ProPresenter.App.Settings.Scale3)
								fScale = 6f;
							else if (ProPresenter.App.Settings.Scale4)
								fScale = 3f;

							float fTotalDistanceInFeet = fEdgeLength / fScale;
							feet = (float)Math.Round(fTotalDistanceInFeet, 1);
							sLength = feet.ToString() + "\'";

							if (ProPresenter.App.Settings.ShowMetric)
							{
								//--1 foot = 0.3048 meters
								fTotalDistanceInFeet = fTotalDistanceInFeet * 0.3048f;
								feet = (float)Math.Round(fTotalDistanceInFeet, 1);
								sLength = feet.ToString() + "m";
							}
						}

						// sCount, sSize and sPrice now hold the edging length, unit and price. The
						// email, share and PDF texts read these fields for their edging line.
						sCount = String.Format("{0}", feet);
						sSize = "linear foot";
						if (ProPresenter.App.Settings.ShowMetric)
							sSize = "linear meter";
						// Edging defaults to 0.50 per unit (in the device's number format) when no
						// edging price is set.
						sPrice = string.Format("{0:0.00}", 0.5);
						if (!string.IsNullOrEmpty(ProPresenter.App.Settings.EdgingPrice))
							sPrice = ProPresenter.App.Settings.EdgingPrice;
						
						String sLine1 = string.Empty;
						String sLine2 = string.Empty;

						// For example: "50' @ $0.50 linear foot" with a $25.00 line total.
						sLine1 = sLength;
						double nCount = feet;
						double p = Convert.ToDouble(sPrice);
						String s = string.Format("{0:C}", p);
						sLine1 += " @ " + s + " " + sSize;
						double fTotal = nCount * Convert.ToDouble(sPrice);
						sLine2 = string.Format("{0:C}", fTotal);

						Bitmap bmpSymbol = BitmapFactory.DecodeResource(this.View.Context.Resources, Resource.Drawable.Edging);

						ImageStringElement item1 = new ImageStringElement(bmpSymbol, null);
						item1.FontSizeLarge = 16;
						item1.FontSizeSmall = 14;
						item1.TextTop = "Edging";
						item1.TextBottom = sLine1;
						item1.TextRight = sLine2;

						fQuoteTotal = fQuoteTotal + fTotal;

						// The edging row's index is one past the last plant slot, so it has no
						// entry in the parallel lists. Its edits change only fTotal, the quote
						// total and the length the email and share texts give (sCount).
						item1.nIndex = asObjectName.Count;
						item1.nCount = nCount;
						item1.sPrice = sPrice;
						item1.sSize = sSize;
						item1.sName = "Edging";

						// Tapping the edging row opens the same kind of dialog as a plant row, but
						// its input starts at the current length and is parsed as a decimal.
						item1.Tapped += delegate
						{
							Dialog dlgC = new Dialog(this.View.Context, Android.Resource.Style.Theme);
							dlgC.SetTitle("Change " + String.Concat(item1.sName) + " Count");
							dlgC.SetCancelable(true);
							dlgC.SetCanceledOnTouchOutside(false);
							dlgC.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));

							nDHeight = Resources.DisplayMetrics.HeightPixels;          //--total height 
							nDWidth = Resources.DisplayMetrics.WidthPixels;            //--total width 

							if (Resources.DisplayMetrics.HeightPixels > 750 && Resources.DisplayMetrics.Density >= 2)
								nDWidth = (int)((float)nDWidth * 0.75f);

							int nFH1 = (int)((float)nDWidth * 0.1f);
							int nFH2 = (int)((float)nDWidth * 0.15f);
							int nFH3 = (int)((float)nDWidth * 0.2f);
							int nFWW = (int)((float)nDWidth * 0.25f);

							dlgC.Window.SetLayout(nDWidth, nDHeight);

							LinearLayout lLayout = new LinearLayout(View.Context);
							lLayout.LayoutParameters = new ViewGroup.LayoutParams(nDWidth, nDHeight);
							lLayout.Orientation = Orientation.Vertical;
							lLayout.SetBackgroundColor(Android.Graphics.Color.WhiteSmoke);
							lLayout.SetPadding(0, 0, 0, 0);
							lLayout.SetX(0);
							lLayout.SetY(0);

							// The label uses the sPrice and sSize fields set for edging above.
							String sLabel0 = String.Concat(item1.sName) + "\n" + string.Format("{0:C}", Convert.ToDouble(sPrice)) + " " + sSize;

							TextView viewtext0 = new TextView(View.Context);
							viewtext0.LayoutParameters = new ViewGroup.LayoutParams(nDWidth, nFH1);
							viewtext0.Text = sLabel0;
							viewtext0.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
							viewtext0.SetTextColor(Android.Graphics.Color.Black);
							viewtext0.TextSize = 14;
							viewtext0.SetPadding(0, 0, 0, 0);
							viewtext0.Gravity = GravityFlags.CenterHorizontal | GravityFlags.Top;
							viewtext0.SetX(0);
							viewtext0.SetY(0);
							lLayout.AddView(viewtext0);

							TextView viewtext = new TextView(View.Context);
							viewtext.LayoutParameters = new ViewGroup.LayoutParams(nDWidth, nFH3);
							viewtext.Text = item1.sName;
							viewtext.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
							viewtext.SetTextColor(Android.Graphics.Color.Black);
							viewtext.TextSize = 20;
							viewtext.SetPadding(0, 0, 0, 0);
							viewtext.Gravity = GravityFlags.CenterHorizontal | GravityFlags.Top;
							viewtext.SetX(0);
							viewtext.SetY(0);
							lLayout.AddView(viewtext);

							ImageView imageView = new ImageView(View.Context);
							imageView.LayoutParameters = new ViewGroup.LayoutParams(nDWidth, nDHeight);

							FrameLayout fLayout = new FrameLayout(View.Context);
							fLayout.LayoutParameters = new ViewGroup.LayoutParams(nFWW, nFWW);
							fLayout.SetX(nDWidth / 2 - nFWW / 2);
							fLayout.SetY(0);

							ImageView viewImg3 = new ImageView(View.Context);
							viewImg3.LayoutParameters = new ViewGroup.LayoutParams(nFWW, nFWW);
							if (item1.sName.Contains("Paver"))
							{
								viewImg3.SetImageResource(Resource.Drawable.Paver);
							}
							else if (item1.sName.Contains("Edging"))
							{
								viewImg3.SetImageResource(Resource.Drawable.Edging);
							}
							else if (item1.sName.Contains("Bigtop"))
							{
								viewImg3.SetImageResource(Resource.Drawable.Bigtop);
							}
							viewImg3.SetX(nFWW * 0.1f / 2);
							viewImg3.SetY(nFWW * 0.1f / 2);
							fLayout.AddView(viewImg3);
							lLayout.AddView(fLayout);

							TextView viewtext1 = new TextView(View.Context);
							viewtext1.LayoutParameters = new ViewGroup.LayoutParams(nDWidth, nDHeight);
							viewtext1.Text = String.Concat(item1.nCount);
							viewtext1.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
							viewtext1.SetTextColor(Android.Graphics.Color.Blue);
							viewtext1.TextSize = 36;
							viewtext1.SetPadding(0, 0, 0, 0);
							viewtext1.Gravity = GravityFlags.CenterHorizontal | GravityFlags.Top;
							viewtext1.Click += async delegate
							{
								try
								{
									TextView text = new TextView(View.Context);

									Android.Text.SpannableStringBuilder cs = new Android.Text.SpannableStringBuilder(String.Concat(item1.nCount));
									cs.SetSpan(new Android.Text.Style.StyleSpan(Android.Graphics.TypefaceStyle.Bold), 0, cs.Length(), Android.Text.SpanTypes.InclusiveInclusive);
									cs.SetSpan(new Android.Text.Style.RelativeSizeSpan(2.2f), 0, cs.Length(), 0);
									text.TextFormatted = cs;
									text.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
									text.SetTextColor(Android.Graphics.Color.White);

									String x = item1.nCount.ToString();

									EditText input = new EditText(View.Context);
									input.Text = x;
									input.SetTextColor(Android.Graphics.Color.Black);
									input.TextAlignment = TextAlignment.Center;
									input.InputType = Android.Text.InputTypes.NumberFlagSigned | Android.Text.InputTypes.NumberFlagDecimal;

									nDWidth = Resources.DisplayMetrics.WidthPixels;
									if (Resources.DisplayMetrics.HeightPixels > 750 && Resources.DisplayMetrics.Density >= 2)
										nDWidth = (int)((float)nDWidth * 0.75f);

									input.SetMinWidth(nDWidth);

									String sMsg = "Change " + item1.sName + " Count" + Environment.NewLine + input.Text;

									input.TextChanged += delegate
									{
										x = input.Text;
										sMsg = "Change " + item1.sName + " Count" + Environment.NewLine + x;
									};

									Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(View.Context);
									alert.SetIcon(Resource.Drawable.MXLogo);
									alert.SetTitle("Change " + item1.sName + " Count");
									alert.SetView(input);
									alert.SetPositiveButton("OK", (senderAlert, args) =>
									{
										try
										{
											// For example, changing 50 to 60 ft at 0.50 removes
											// the old 25 and adds 30 to the quote sum. The row's
											// own line total (the local fTotal captured here) is
											// replaced, so repeated edits do not pile up.
											x = input.Text;
											sMsg = "Change " + item1.sName + " Count" + Environment.NewLine + x;
											// Parsed first: a length that is no number leaves the
											// row and the totals as they were.
											float fCur = Convert.ToSingle(x);

											viewtext1.Text = x;
											item1.TextBottom = sLine1;

											String newCountLabel = x + " @ ";
											double p1 = Convert.ToDouble(sPrice);
											String s1 = string.Format("{0:C}", p1);
											newCountLabel += s1 + " " + sSize;

											item1.TextBottom = newCountLabel;

											item1.nCount = fCur;
											// the email and share texts give the edited length
											sCount = x;

											double fCur1 = Convert.ToDouble(x);
											fQuoteTotal = fQuoteTotal - fTotal;
											fTotal = fCur1 * Convert.ToDouble(item1.sPrice);
											sLine2 = String.Format("{0:C}", fTotal);

											item1.TextRight = sLine2;

											fQuoteTotal = fQuoteTotal + fTotal;
											if (fQuoteTotal <= 0)
												fQuoteTotal = 0.0f;
											tvQuoteTotal.Text = "Quote For:" + Environment.NewLine + quotefor.Value + Environment.NewLine + Environment.NewLine + "Total: " + String.Format("{0:C}", fQuoteTotal);

											proposalList.RefreshDrawableState();

											dlgC.Hide();
										}
										catch
										{
										}
									});
									alert.SetNegativeButton("Cancel", (senderAlert, args) =>
									{
									});

									Dialog d = alert.Create();
									d.Show();
								}
								catch
								{
								}
							};
							lLayout.AddView(viewtext1);

							dlgC.AddContentView(lLayout, new ViewGroup.LayoutParams(nDWidth, nFH1 + nFH3 + nFWW + 36));
							dlgC.Show();
						};

						section.Add(item1);
					}

					// With every row added, the header shows the title and the full starting
					// total.
					String sTotal = String.Format("{0:C}", fQuoteTotal);
					sQuoteTitle = quotefor.Value;
					tvQuoteTotal.Text = "Quote For:" + Environment.NewLine + sQuoteTitle + Environment.NewLine + Environment.NewLine + "Total: " + sTotal;

					// The section is wrapped in a root element so DialogAdapter can present it as
					// the list's rows.
					RootElement root = new RootElement("Objects") { section };

					// Email sends a plain-text quote through the system chooser with no recipients
					// filled in. Its rows are rebuilt from aiObjectPrice and the current
					// aiObjectCount. The edging line uses sCount, the length last set in the dialog.
					btEmail.Click += async delegate
					{
						try
						{
							ProPresenter.App.Settings.Read();

							String sQ = "Quote For:" + Environment.NewLine + sQuoteTitle + Environment.NewLine + Environment.NewLine + "Total: " + String.Format("{0:C}", fQuoteTotal);

							Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionSend);
							intent.SetType("text/plain");
							// The recipient list is empty and the subject is the quote title. The
							// body lists the header, one line per plant slot, the edging line, the
							// notes and the company block.
							intent.PutExtra(Android.Content.Intent.ExtraEmail, Array.Empty<string>());
							intent.PutExtra(Android.Content.Intent.ExtraSubject, sQuoteTitle);

							String sQuoteFinalTotal = sQ + Environment.NewLine + Environment.NewLine;

							if (asObjectName.Count > 0)
							{
								for (int nIndex = 0; nIndex < asObjectName.Count; nIndex++)
								{
									if (!string.IsNullOrEmpty(asObjectName[nIndex]))
									{
										ObjectsDataItem item = new ObjectsDataItem();
										// Each line is "count MobileName unit price Size - line
										// total". MobileName and Size come from a fresh catalogue
										// lookup, while count and price come from the edited
										// parallel lists.
										ObjectFinder.Instance.GetObjectData(item, aiObjectID[nIndex], asObjectName[nIndex]);

										double nCount = aiObjectCount[nIndex];
										String sObjectCount = String.Concat(nCount);
										double nTotal = nCount * aiObjectPrice[nIndex];

										sQuoteFinalTotal = sQuoteFinalTotal + sObjectCount + " " + item.MobileName + " " + String.Format("{0:C}", aiObjectPrice[nIndex]) + " " + item.Size + " - " + String.Format("{0:C}", Convert.ToDouble(nTotal)) + Environment.NewLine;
									}
								}
							}

							if (edgingPolygon != null && edgingPoints != null && edgingPoints.Count > 0)
							{
								// The edging line prints the raw price string, not a
								// currency-formatted value.
								sQuoteFinalTotal = sQuoteFinalTotal + "Edging: " + sCount + " "
									+ "@ " + sPrice + " " + sSize;
							}

							//--append notes
							sQuoteFinalTotal = sQuoteFinalTotal + Environment.NewLine + Environment.NewLine;
							sQuoteFinalTotal = sQuoteFinalTotal + "Notes: " + notes.Value + Environment.NewLine;

							String sC = string.Empty;
							if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Company))
								sC += Environment.NewLine + ProPresenter.App.Settings.Company + Environment.NewLine;
							if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Address1))
								sC += ProPresenter.App.Settings.Address1 + Environment.NewLine;
							if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Address2))
								sC += ProPresenter.App.Settings.Address2 + Environment.NewLine;
							if (!string.IsNullOrEmpty(ProPresenter.App.Settings.City))
								sC += ProPresenter.App.Settings.City + " ";
							if (!string.IsNullOrEmpty(ProPresenter.App.Settings.State))
								sC += ProPresenter.App.Settings.State + ", ";
							if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Zip))
								sC += ProPresenter.App.Settings.Zip;
							if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Phone))
								sC += Environment.NewLine + ProPresenter.App.Settings.Phone;
							if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Salesperson))
								sC += ", Salesperson: " + ProPresenter.App.Settings.Salesperson;

							sQuoteFinalTotal = sQuoteFinalTotal + Environment.NewLine + Environment.NewLine + sC + Environment.NewLine;

							intent.PutExtra(Android.Content.Intent.ExtraText, sQuoteFinalTotal.Trim());

							// The system chooser lets the user pick the sending app, and the quote
							// dialog is closed right after the chooser starts.
							StartActivity(Intent.CreateChooser(intent, "Send Estimate Using"));

							dlg.Hide();
							dlg.Dispose();
							dlg = null;     //--free memory

							GC.Collect();
							GC.Collect();
						}
						catch
						{
						}
					};

					// Share builds two texts: the quote (header, rows, edging, notes) and a body
					// starting with "To:" that also carries the company block and any contact
					// lines. Both are sent to the server together with a plan image while a
					// progress dialog shows.
					btShare.Click += async delegate
					{
						try
						{
							String sQuoteFinalTotal = string.Empty;
							sQuoteFinalTotal = "Quote For:" + Environment.NewLine + sQuoteTitle + Environment.NewLine + Environment.NewLine + "Total: " + String.Format("{0:C}", fQuoteTotal) + Environment.NewLine + Environment.NewLine;

							if (asObjectName.Count > 0)
							{
								for (int nIndex = 0; nIndex < asObjectName.Count; nIndex++)
								{
									if (!string.IsNullOrEmpty(asObjectName[nIndex]))
									{
										ObjectsDataItem item = new ObjectsDataItem();
										ObjectFinder.Instance.GetObjectData(item, aiObjectID[nIndex], asObjectName[nIndex]);

										double nCount = aiObjectCount[nIndex];
										String sObjectCount = String.Concat(nCount);
										double nTotal = nCount * aiObjectPrice[nIndex];

										sQuoteFinalTotal = sQuoteFinalTotal + sObjectCount + " " + item.MobileName + " " + String.Format("{0:C}", aiObjectPrice[nIndex]) + " " + item.Size + " - " + String.Format("{0:C}", Convert.ToDouble(nTotal)) + Environment.NewLine;
									}
								}
							}

							if (edgingPolygon != null && edgingPoints != null && edgingPoints.Count > 0)
							{
								sQuoteFinalTotal = sQuoteFinalTotal + "Edging: " + sCount + " "
										+ "@ " + sPrice + " " + sSize;
							}

							//--append notes
							sQuoteFinalTotal = sQuoteFinalTotal + Environment.NewLine + Environment.NewLine;
							sQuoteFinalTotal = sQuoteFinalTotal + "Notes: " + notes.Value;

							// The progress dialog opens before the texts are finished and is
							// closed in the Finished handler.
							ProPresenter.App.startDialog("Sending data...", "Staging Data");

							sBody = "To: " + Environment.NewLine + Environment.NewLine;

							if (asObjectName.Count > 0)
							{
								for (int nIndex = 0; nIndex < asObjectName.Count; nIndex++)
								{
									if (!string.IsNullOrEmpty(asObjectName[nIndex]))
									{
										ObjectsDataItem item = new ObjectsDataItem();
										ObjectFinder.Instance.GetObjectData(item, aiObjectID[nIndex], asObjectName[nIndex]);

										double nCount = aiObjectCount[nIndex];
										String sObjectCount = String.Concat(nCount);

										// The unit prices and line totals use aiObjectPrice, as the
										// quote text above and the dialog's rows do.
										sBody = sBody + sObjectCount + " " + item.MobileName + " " + String.Format("{0:C}", aiObjectPrice[nIndex]) + " " + item.Size + " - " + String.Format("{0:C}", Convert.ToDouble(aiObjectPrice[nIndex] * aiObjectCount[nIndex])) + Environment.NewLine;
									}
								}
							}

							if (edgingPolygon != null && edgingPoints != null && edgingPoints.Count > 0)
							{
								sBody = sBody + "Edging: " + sCount + " "
									+ "@ " + sPrice + " " + sSize;
							}

							//--append notes

							sBody = sBody + Environment.NewLine + Environment.NewLine;
							sBody = sBody + "Notes: " + notes.Value;

							ProPresenter.App.Settings.Read();

							String sC = string.Empty;
							if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Company))
								sC += Environment.NewLine + ProPresenter.App.Settings.Company + Environment.NewLine;
							if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Address1))
								sC += ProPresenter.App.Settings.Address1 + Environment.NewLine;
							if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Address2))
								sC += ProPresenter.App.Settings.Address2 + Environment.NewLine;
							if (!string.IsNullOrEmpty(ProPresenter.App.Settings.City))
								sC += ProPresenter.App.Settings.City + " ";
							if (!string.IsNullOrEmpty(ProPresenter.App.Settings.State))
								sC += ProPresenter.App.Settings.State + ", ";
							if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Zip))
								sC += ProPresenter.App.Settings.Zip;
							if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Phone))
								sC += Environment.NewLine + ProPresenter.App.Settings.Phone;
							if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Salesperson))
								sC += ", Salesperson: " + ProPresenter.App.Settings.Salesperson;

							sBody = sBody + Environment.NewLine + Environment.NewLine + sC;

							// Each non-empty contact line is added on its own line after the
							// company block.
							String sFirstLine = string.Empty;
							if (!string.IsNullOrEmpty(txtContact1))
								sFirstLine = Environment.NewLine + txtContact1;
							if (!string.IsNullOrEmpty(txtContact2))
								sFirstLine = sFirstLine + Environment.NewLine + txtContact2;
							if (!string.IsNullOrEmpty(txtContact3))
								sFirstLine = sFirstLine + Environment.NewLine + txtContact3;

							if (!string.IsNullOrEmpty(sFirstLine))
								sBody = sBody + Environment.NewLine + Environment.NewLine + sFirstLine;

							// The CC address falls back to a fixed address when no salesperson
							// email is set.
							String sCCEmail = ProPresenter.App.Settings.SalespersonEmail;
							if (string.IsNullOrEmpty(sCCEmail))
								sCCEmail = "sales@quotes.example";

							//--server call
							ProPresenter.Api api = new ProPresenter.Api();
							api.Finished += (object null_object, ProPresenter.DownloadFinishedEventArgs eft) =>
							{
								// The progress dialog stops whatever the answer.
								ProPresenter.App.stopDialog();

								// An unsuccessful call, an error, a missing XML document or a
								// missing Status element each show the error alert and return,
								// leaving the quote dialog open. Past those checks, a
								// ResponseDocument element means success; without it the error
								// alert shows.
								if (!eft.Success)
								{
									if (ProPresenter.App.MainContext != null)
										ProPresenter.App.ShowAlertDialog("Error", "An error occurred while sending this email. Please check connection and try again.", false);
									return;
								}

								if (eft.Error != null)
								{
									if (ProPresenter.App.MainContext != null)
										ProPresenter.App.ShowAlertDialog("Error", "An error occurred while sending this email. Please check connection and try again.", false);
									return;
								}

								if (eft.XmlDoc == null)
								{
									if (ProPresenter.App.MainContext != null)
										ProPresenter.App.ShowAlertDialog("Error", "An error occurred while sending this email. Please check connection and try again.", false);
									return;
								}

								XmlNodeList list1 = eft.XmlDoc.GetElementsByTagName("ResponseDocument");
								XmlNodeList list2 = eft.XmlDoc.GetElementsByTagName("Status");
								if (list2.Count == 0)
								{
									if (ProPresenter.App.MainContext != null)
										ProPresenter.App.ShowAlertDialog("Error", "An error occurred while sending this email. Please check connection and try again.", false);
									return;
								}

								if (list1.Count == 0)
								{
									if (ProPresenter.App.MainContext != null)
										ProPresenter.App.ShowAlertDialog("Error", "An error occurred while sending this email. Please check connection and try again.", false);
								}
								else
								{
									if (ProPresenter.App.MainContext != null)
										ProPresenter.App.ShowAlertDialog("Email", "This email was sent successfully.", false);
								}
								// The quote dialog is closed only when the response reached the
								// Status check.
								dlg.Hide();
								dlg.Dispose();
								dlg = null;     //--free memory

								GC.Collect();
								GC.Collect();
							};

							// The user email is both the recipient and a later argument of
							// SendEmail; when it is empty, a fixed address is used.
							MainActivity.mEmail = ProPresenter.App.Settings.UserEmail;
							if (string.IsNullOrEmpty(MainActivity.mEmail))
								MainActivity.mEmail = "newquote@quotes.example";

							MainActivity.mCCEmail = sCCEmail;
							// Both texts are wrapped in format strings from Constants before they
							// are sent.
							MainActivity.mEmailBody = String.Format(Constants._EMAIL_3D_FORMAT, sBody);
							MainActivity.mEmailQuote = String.Format(Constants._EMAIL_3D_FORMAT_QUOTE, sQuoteFinalTotal);

							// BuildPlanImage runs while mDOAction is EMAIL_BITMAP_ONLY. The value
							// passed to SendEmail is EMAIL_BLUEPRINT_ONLY.
							MainActivity.mDOAction = Constants.EMAIL_BITMAP_ONLY;
							MainActivity.mDO = BuildPlanImage();
							MainActivity.mDOAction = Constants.EMAIL_BLUEPRINT_ONLY;

							// The last argument is the salesperson email setting as read, even
							// when it is empty and the CC used the fallback.
							api.SendEmail(MainActivity.mEmail,
										sQuoteTitle,
										MainActivity.mEmailBody,
										MainActivity.mEmailQuote,
										MainActivity.mEmail,
										MainActivity.mDO,
										MainActivity.mDOAction,
										MainActivity.mCCEmail,
										ProPresenter.App.Settings.SalespersonEmail);

							// rmAll runs right after SendEmail returns, not in the Finished
							// handler.
							MainActivity.rmAll();
						}
						catch
						{
						}
					};

					// The PDF button writes the quote PDF (PDFQuote, <Title>.pdf) and closes the dialog.
					btPDF.Click += async delegate
					{
						try
						{
							String sQuoteFinalTotal = string.Empty;
							sQuoteFinalTotal = "Quote For:" + Environment.NewLine + sQuoteTitle + Environment.NewLine + Environment.NewLine + "Total: " + String.Format("{0:C}", fQuoteTotal);

							if (asObjectName.Count > 0)
							{
								for (int nIndex = 0; nIndex < asObjectName.Count; nIndex++)
								{
									if (!string.IsNullOrEmpty(asObjectName[nIndex]))
									{
										ObjectsDataItem item = new ObjectsDataItem();
										ObjectFinder.Instance.GetObjectData(item, aiObjectID[nIndex], asObjectName[nIndex]);

										double nCount = aiObjectCount[nIndex];
										String sObjectCount = String.Concat(nCount);
										double nTotal = nCount * aiObjectPrice[nIndex];

										sQuoteFinalTotal = sQuoteFinalTotal + sObjectCount + " " + item.MobileName + " " + String.Format("{0:C}", aiObjectPrice[nIndex]) + " " + item.Size + " - " + String.Format("{0:C}", Convert.ToDouble(nTotal)) + Environment.NewLine;
									}
								}
							}

							if (edgingPolygon != null && edgingPoints != null && edgingPoints.Count > 0)
							{
								sQuoteFinalTotal = sQuoteFinalTotal + "Edging: " + sCount + " "
									+ "@ " + sPrice + " " + sSize;
							}

							//--append notes
							sQuoteFinalTotal = sQuoteFinalTotal + Environment.NewLine + Environment.NewLine;
							sQuoteFinalTotal = sQuoteFinalTotal + "Notes: " + notes.Value;

							ProPresenter.App.Settings.Read();
							String sC = string.Empty;
							if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Company))
								sC += Environment.NewLine + ProPresenter.App.Settings.Company + Environment.NewLine;
							if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Address1))
								sC += ProPresenter.App.Settings.Address1 + Environment.NewLine;
							if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Address2))
								sC += ProPresenter.App.Settings.Address2 + Environment.NewLine;
							if (!string.IsNullOrEmpty(ProPresenter.App.Settings.City))
								sC += ProPresenter.App.Settings.City + " ";
							if (!string.IsNullOrEmpty(ProPresenter.App.Settings.State))
								sC += ProPresenter.App.Settings.State + ", ";
							if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Zip))
								sC += ProPresenter.App.Settings.Zip;
							if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Phone))
								sC += Environment.NewLine + ProPresenter.App.Settings.Phone;
							if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Salesperson))
								sC += ", Salesperson: " + ProPresenter.App.Settings.Salesperson;

							sQuoteFinalTotal = sQuoteFinalTotal + Environment.NewLine + Environment.NewLine + sC + Environment.NewLine;

							// PDFQuote is called like an event handler, with the PDF button as
							// sender, and the quote dialog closes afterwards.
							PDFQuote(btPDF, EventArgs.Empty);

							dlg.Hide();
							dlg.Dispose();
							dlg = null;     //--free memory

							GC.Collect();
							GC.Collect();
						}
						catch
						{
						}
					};

					// The adapter presents the Objects root, so list positions match the section
					// order: title, notes, plant rows, edging.
					DialogAdapter adapter = new DialogAdapter(this.View.Context, root, null);
					proposalList.Adapter = adapter;
					// A long press on a row opens its editors: quantity, price and size (QuoteEditors) for a plant, the price (QuoteSizeAndPlanList) for edging.
					proposalList.ItemLongClick += (s, a) =>
					{
						// The pressed element is stored in the e field for the editors to read.
						// The title and notes rows are not ImageStringElements, so pressing them
						// does nothing.
						e = adapter.ElementAtIndex(a.Position) as ImageStringElement;
						if (e != null && e.sName == "Edging") new EdgingPriceItem { e = e, quote = this }.Element_Click(s, a);
						else if (e != null) EditDeleteItem(s, a);
					};

					// The list goes below the header in the frame, and the frame fills the dialog
					// at the computed width and height.
					fl.AddView(proposalList);
					dlg.AddContentView(fl, new ViewGroup.LayoutParams(nDWidth, nDHeight));

					rLayout.Alpha = 15;
					fl.Alpha = 15;
					dlg.Window.Attributes.Alpha = 15;
					dlg.Show();
				}
				catch
				{
					// Any failure while building the quote lands here instead of leaving a
					// half-built dialog open.
					App.ShowAlertDialog("Problem Building Price Quote", "Please restart and try again or try a different design file.", false);
				}
			}
			else
			{
				// Shown when there is no plant layer or no plant points to price.
				Android.Widget.Toast.MakeText(this.View.Context, "To plant symbols to generate price quote\nAdd some symbols to plan", ToastLength.Long).Show();
			}
		}

		/// <summary>
		/// Resizes the plan layer's layout box to the canvas size (1.5 times the display) times the scale factor and then
		/// applies the same scale to the view. Only a LayerRelativePlanView child is changed.
		/// </summary>
		public void DoZoom(bool bFromPinch=false)
		{
			// The fragment's view has to be an HVScrollView whose first child is the plan layer;
			// the casts throw if it is not.
			View tView = ((ViewGroup)this.View).GetChildAt(0);
			var scaleFactor = ((HVScrollView)this.View).GetScaleFactor();

			if (tView.GetType() == typeof(LayerRelativePlanView))
			{
				float nWidth = 0;
				float nHeight = 0;
				int nIDTxtLine = 0;

				// For example, a 1000 x 800 display at scale 2 gives a 3000 x 2400 layout box, and
				// the view is then scaled by 2 on both axes.
				nWidth = (float)nDisplayWidth * 1.5f * scaleFactor;
				nHeight = (float)nDisplayHeight * 1.5f * scaleFactor;

				tView.LayoutParameters = new FrameLayout.LayoutParams((int)nWidth, (int)nHeight + nIDTxtLine);
				nWidth = nDisplayWidth - nDisplayWidth * scaleFactor;        //--to return after scaling
				nHeight = nDisplayHeight - nDisplayHeight * scaleFactor;     //--to return after scaling

				tView.ScaleX = scaleFactor;
				tView.ScaleY = scaleFactor;
			}
		}

		/// <summary>
		/// Forwards the last touch position to the scroll view, which tracks the motion itself.
		/// </summary>
		public void SetLastMotionXY(float x, float y)
		{
			((HVScrollView)this.View).SetLastMotionXY(x, y);
		}

		/// <summary>
		/// Stores trees as the draw type and writes it, then stores the chosen product's name,
		/// object ID and symbol ID and writes again. A null product throws only after the draw type
		/// has been saved.
		/// </summary>
		public void SetTreeMode(PlanProduct p)
		{
			ProPresenter.App.Settings.DrawType = (int)CategoryID.trees;
			ProPresenter.App.Settings.Write();

			ProPresenter.App.Settings.CurrentName = p.Name;
			ProPresenter.App.Settings.CurrentID = p.nObjectID;
			ProPresenter.App.Settings.CurrentSymbolID = p.nSymbolID;
			ProPresenter.App.Settings.Write();
		}

		/// <summary>
		/// Same steps as SetTreeMode, with tall shrubs as the draw type.
		/// </summary>
		public void SetShrubMode(PlanProduct p)
		{
			ProPresenter.App.Settings.DrawType = (int)CategoryID.tall_shrubs;
			ProPresenter.App.Settings.Write();

			ProPresenter.App.Settings.CurrentName = p.Name;
			ProPresenter.App.Settings.CurrentID = p.nObjectID;
			ProPresenter.App.Settings.CurrentSymbolID = p.nSymbolID;
			ProPresenter.App.Settings.Write();
		}

		/// <summary>
		/// Same steps as SetTreeMode, with perennials as the draw type.
		/// </summary>
		public void SetFlowerMode(PlanProduct p)
		{
			ProPresenter.App.Settings.DrawType = (int)CategoryID.perennials;
			ProPresenter.App.Settings.Write();

			ProPresenter.App.Settings.CurrentName = p.Name;
			ProPresenter.App.Settings.CurrentID = p.nObjectID;
			ProPresenter.App.Settings.CurrentSymbolID = p.nSymbolID;
			ProPresenter.App.Settings.Write();
		}

		/// <summary>
		/// Hides the plant tools, deselects the property, house, plant, paver and edging tool
		/// buttons, clears the selection (-1), sets the draw mode to NONE, ends pattern mode,
		/// refreshes both popups and redraws each existing layer. The empty catch means a failure
		/// partway through, such as a missing popup, leaves the later steps undone.
		/// </summary>
		public void ClearSelectedButtons()
		{
			try
			{
				this.HidePlantTools();

				ePropertyLine.IsSelected = false;
				ePropertyLine.UnSelectButton();
				eHouseLine.IsSelected = false;
				eHouseLine.UnSelectButton();
				ePlant.IsSelected = false;
				ePlant.UnSelectButton();
				ePaverLine.IsSelected = false;
				ePaverLine.UnSelectButton();
				eEdgingLine.IsSelected = false;
				eEdgingLine.UnSelectButton();

				// -1 means no item is selected.
				nSelectIndex = -1;
				bSelect = false;
				nDrawMode = (int)Constants.DrawModes.NONE;
				bPatternMode = false;

				pop.Update();
				popPlant.Update();
				popPlant.ContentView.ClearFocus();
				pop.ContentView.ClearFocus();

				// Updates the plan-view help bar now that no tool is active.
				MainActivity.SetHelpPlanViewBar();

				// Each layer is redrawn only if it exists, so the deselected state shows at once.
				if (propertyPolygon != null)
					propertyPolygon.Invalidate();
				if (housePolygon != null)
					housePolygon.Invalidate();
				if (paverPolygon != null)
					paverPolygon.Invalidate();
				if (edgingPolygon != null)
					edgingPolygon.Invalidate();
				if (plantPolygon != null)
					plantPolygon.Invalidate();
			}
			catch
			{
			}
		}
	}
}
