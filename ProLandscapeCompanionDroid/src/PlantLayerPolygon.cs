/*
 * Draws placed plants as symbols on a transparent view stacked over a plan, and keeps a cache of
 * rendered symbol bitmaps. The constructor sizes and places the view inside its parent, then fills
 * SymbolArray with default tree, shrub and flower bitmaps sized by the scale flags. OnDraw walks
 * the parallel lists of PointArray and picks a size from the plant type and the scale. For each
 * plant it reuses a cached bitmap whose object ID, size, symbol ID and type all match, or renders
 * and caches a new one, then draws it centred on the point. In pattern mode it adds point markers
 * and a selection ring; SetModifyCount and ClearPointArray edit PointArray in place, and
 * ClearSymbolArray resets the cache.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Util;
using Point = Android.Graphics.Point;
using PointF = System.Drawing.PointF;
using Android.App;
using Android.OS;
using Java.IO;
using Android.Database;
using Android.Database.Sqlite;
using Android.Text;
using Android.Views.InputMethods;
using PortableStorage;
using XamSvg;
using IxMilia.Dxf;
using IxMilia.Dxf.Entities;
using Xamarin.Essentials;
using Color = Android.Graphics.Color;
using Rect = Android.Graphics.Rect;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
	/// <summary>
	/// Subclasses ImageView so it can be added to the parent layout; base.OnDraw draws any image
	/// content first and the plants are painted over it.
	/// </summary>
	public class PlantLayerPolygon : ImageView
	{
		/// <summary>
		/// Parallel lists (Points, Type, Name, ObjectID, ColorID, SymbolID) that are read by the
		/// same index; a point whose X or Y is -1 is skipped by every drawing pass.
		/// </summary>
		PlantPointArray PointArray;
		/// <summary>
		/// Supplies the view offsets, the selected index, the draw mode and the pattern flag.
		/// OnDraw reads it whenever PointArray is set, so any instance that draws points needs it.
		/// </summary>
		PlanViewFragment _pvf;
		Context _context;
		/// <summary>
		/// Bitmap cache made of parallel lists. Entries are appended by the constructor,
		/// ClearSymbolArray and OnDraw, and OnDraw looks them up by ObjectID, SizeXY, SymbolID and
		/// Type together.
		/// </summary>
		PlantSymbolArray SymbolArray;
		/// <summary>
		/// The bitmap last resolved for each category; OnDraw replaces these for each plant it
		/// draws, and the properties below expose them.
		/// </summary>
		Bitmap treesymbol = null;
		Bitmap shrubsymbol = null;
		Bitmap flowersymbol = null;
		/// <summary>
		/// Set through the ref argument of SvgFactory.GetBitmap or from a cache entry's Filled
		/// value; a filled symbol is drawn at alpha 200 instead of 255.
		/// </summary>
		bool bTreeFilled = false;
		bool bShrubFilled = false;
		bool bFlowerFilled = false;


		/// <summary>
		/// Adds the view to parentView, sized in pixels to the parent's current Width and Height.
		/// The size is fixed at this point, so a parent that has not been laid out yet gives a 0 by
		/// 0 view.
		/// </summary>
		public PlantLayerPolygon(Context context, PlantPointArray pointarray, PlantSymbolArray symbolarray, LayerRelativePlanView parentView, PlanViewFragment pvf) : base(context)
		{
			_context = context;
			_pvf = pvf;
			PointArray = pointarray;
			SetAdjustViewBounds(true);
			SetBackgroundColor(Android.Graphics.Color.Transparent);
			DrawingCacheEnabled = true;
			LayoutParameters = new RelativeLayout.LayoutParams(parentView.Width, parentView.Height);
			parentView.AddView(this);
			this.SetX(pvf.nViewXOffset);
			this.SetY(pvf.nViewYOffset);
			// A missing cache is created here so the default entries below always have lists to go
			// into.
			if (symbolarray == null)
				symbolarray = new PlantSymbolArray();
			SymbolArray = symbolarray;

			// Tree, shrub and flower sizes stay in a 4:2:1 ratio. The flags are tested in order,
			// so when several are set the last true one wins: Scale2 and Scale4 together give 24,
			// 12 and 6.
			int nsize = 192;
			int nsizeshrub = 96;
			int nsizeflower = 48;
			if (ProPresenter.App.Settings.Scale1)
			{
				nsize = 192;
				nsizeshrub = 96;
				nsizeflower = 48;
			}
			if (ProPresenter.App.Settings.Scale2)
			{
				nsize = 96;
				nsizeshrub = 48;
				nsizeflower = 24;
			}
			if (ProPresenter.App.Settings.Scale3)
			{
				nsize = 48;
				nsizeshrub = 24;
				nsizeflower = 12;
			}
			if (ProPresenter.App.Settings.Scale4)
			{
				nsize = 24;
				nsizeshrub = 12;
				nsizeflower = 6;
			}


			// GetBitmap may return null; only the non-null bitmaps become cache entries below.
			treesymbol = SvgFactory.GetBitmap(_context.Resources, Resource.Raw.tree, nsize, nsize, ref bTreeFilled);
			shrubsymbol = SvgFactory.GetBitmap(_context.Resources, Resource.Raw.shrub, nsizeshrub, nsizeshrub, ref bShrubFilled);
			flowersymbol = SvgFactory.GetBitmap(_context.Resources, Resource.Raw.flower, nsizeflower, nsizeflower, ref bFlowerFilled);

			// All nine lists get one value each so the entry's index lines up across them.
			// ObjectID -1 means the OnDraw lookup matches these entries only for points whose
			// ObjectID is -1.
			if (treesymbol != null)
			{
				SymbolArray.Bitmaps.Add(treesymbol);
				SymbolArray.SymbolID.Add(Resource.Raw.tree);
				SymbolArray.SizeXY.Add(nsize);
				SymbolArray.Type.Add((int)CategoryID.trees);
				SymbolArray.ObjectID.Add(-1);
				SymbolArray.Name.Add("Symbol_1000");
				SymbolArray.ColorID.Add(1);
				SymbolArray.Path.Add(string.Empty);
				SymbolArray.Filled.Add(bTreeFilled ? 1 : 0);
			}
			if (shrubsymbol != null)
			{
				SymbolArray.Bitmaps.Add(shrubsymbol);
				SymbolArray.SymbolID.Add(Resource.Raw.shrub);
				SymbolArray.SizeXY.Add(nsizeshrub);
				SymbolArray.Type.Add((int)CategoryID.tall_shrubs);
				SymbolArray.ObjectID.Add(-1);
				SymbolArray.Name.Add("Symbol_2000");
				SymbolArray.ColorID.Add(1);
				SymbolArray.Path.Add(string.Empty);
				SymbolArray.Filled.Add(bShrubFilled ? 1 : 0);
			}
			if (flowersymbol != null)
			{
				SymbolArray.Bitmaps.Add(flowersymbol);
				SymbolArray.SymbolID.Add(Resource.Raw.flower);
				SymbolArray.SizeXY.Add(nsizeflower);
				SymbolArray.Type.Add((int)CategoryID.perennials);
				SymbolArray.ObjectID.Add(-1);
				SymbolArray.Name.Add("Symbol_3000");
				SymbolArray.ColorID.Add(1);
				SymbolArray.Path.Add(string.Empty);
				SymbolArray.Filled.Add(bFlowerFilled ? 1 : 0);
			}
		}


		/// <summary>
		/// Constructor used for inflation from layout attributes. It sets only _context, so
		/// PointArray, SymbolArray and _pvf stay null; OnDraw returns at once and ClearSymbolArray
		/// does nothing until a point array is supplied.
		/// </summary>
		public PlantLayerPolygon(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			_context = context;
		}

		public PlantLayerPolygon(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			_context = context;
		}

		/// <summary>
		/// Replaces the set of points to draw. Nothing is invalidated here, so the view shows the
		/// new points only on its next redraw.
		/// </summary>
		public void AddPointArray(PlantPointArray pntarray)
		{
			this.PointArray = pntarray;
		}

		/// <summary>
		/// Empties the six point lists but keeps the same object; SymbolArray and its cached
		/// bitmaps are left as they are.
		/// </summary>
		public void ClearPointArray()
		{
			if (PointArray != null)
			{
				PointArray.ColorID.Clear();
				PointArray.Name.Clear();
				PointArray.ObjectID.Clear();
				PointArray.Points.Clear();
				PointArray.Type.Clear();
				PointArray.SymbolID.Clear();
			}
		}

		/// <summary>
		/// Makes the number of placed plants named sName equal nCount: the last ones go, or copies
		/// of the last one are placed beside it (50 px apart, as CopyPlantObject does).
		/// </summary>
		public void SetModifyCount(string sName, int nCount)
		{
			// found collects the indexes of matching names in ascending order.
			if (PointArray == null) return;
			var found = new System.Collections.Generic.List<int>();
			for (int i = 0; i < PointArray.Name.Count; i++)
				if (PointArray.Name[i] == sName) found.Add(i);

			// Removes from the highest matching index down so the lower indexes still in found
			// stay valid. Example: found [2, 5, 9] with nCount 1 removes 9, then 5, and keeps 2; a
			// negative nCount is treated as 0 and removes every match.
			for (int n = found.Count - 1; n >= Math.Max(nCount, 0); n--)
			{
				int i = found[n];
				PointArray.Points.RemoveAt(i); PointArray.Type.RemoveAt(i); PointArray.Name.RemoveAt(i);
				PointArray.ObjectID.RemoveAt(i); PointArray.ColorID.RemoveAt(i); PointArray.SymbolID.RemoveAt(i);
			}

			// Removal runs only when nCount is below found.Count and copying only when it is
			// above, so `last` below still indexes an unremoved point whenever the copy loop runs.
			if (found.Count == 0) return;
			int last = found[found.Count - 1];
			// Copies go to the end of the lists, stepping 50 px down and right from the last
			// match. Example: one match at (100,100) with nCount 3 adds (150,150) and (200,200).
			for (int n = 1; n <= nCount - found.Count; n++)
			{
				PointArray.Points.Add(new Point(PointArray.Points[last].X + 50 * n, PointArray.Points[last].Y + 50 * n));
				PointArray.Type.Add(PointArray.Type[last]); PointArray.Name.Add(sName); PointArray.ObjectID.Add(PointArray.ObjectID[last]);
				PointArray.ColorID.Add(PointArray.ColorID[last]); PointArray.SymbolID.Add(PointArray.SymbolID[last]);
			}
		}

		/// <summary>
		/// Empties the cache and leaves only the three default entries, sized by the current scale
		/// flags. Symbols that OnDraw had cached are rendered again on demand at their next draw.
		/// </summary>
		public void ClearSymbolArray()
		{
			if (SymbolArray == null)
				return;
			
			SymbolArray.ClearArrays();
			// Same size table and same last-flag-wins order as the constructor.
			int nsize = 192;
			int nsizeshrub = 96;
			int nsizeflower = 48;

			if (ProPresenter.App.Settings.Scale1)
			{
				nsize = 192;
				nsizeshrub = 96;
				nsizeflower = 48;
			}
			if (ProPresenter.App.Settings.Scale2)
			{
				nsize = 96;
				nsizeshrub = 48;
				nsizeflower = 24;
			}
			if (ProPresenter.App.Settings.Scale3)
			{
				nsize = 48;
				nsizeshrub = 24;
				nsizeflower = 12;
			}
			if (ProPresenter.App.Settings.Scale4)
			{
				nsize = 24;
				nsizeshrub = 12;
				nsizeflower = 6;
			}


			treesymbol = SvgFactory.GetBitmap(_context.Resources, Resource.Raw.tree, nsize, nsize, ref bTreeFilled);
			shrubsymbol = SvgFactory.GetBitmap(_context.Resources, Resource.Raw.shrub, nsizeshrub, nsizeshrub, ref bShrubFilled);
			flowersymbol = SvgFactory.GetBitmap(_context.Resources, Resource.Raw.flower, nsizeflower, nsizeflower, ref bFlowerFilled);

			// Each entry appends to all nine lists, keeping their indexes aligned as OnDraw's
			// lookup expects.
			if (treesymbol != null)
			{
				SymbolArray.Bitmaps.Add(treesymbol);
				SymbolArray.SymbolID.Add(Resource.Raw.tree);
				SymbolArray.SizeXY.Add(nsize);
				SymbolArray.Type.Add((int)CategoryID.trees);
				SymbolArray.ObjectID.Add(-1);
				SymbolArray.Name.Add("Symbol_1000");
				SymbolArray.ColorID.Add(1);
				SymbolArray.Path.Add(string.Empty);
				SymbolArray.Filled.Add(bTreeFilled ? 1 : 0);
			}
			if (shrubsymbol != null)
			{
				SymbolArray.Bitmaps.Add(shrubsymbol);
				SymbolArray.SymbolID.Add(Resource.Raw.shrub);
				SymbolArray.SizeXY.Add(nsizeshrub);
				SymbolArray.Type.Add((int)CategoryID.tall_shrubs);
				SymbolArray.ObjectID.Add(-1);
				SymbolArray.Name.Add("Symbol_2000");
				SymbolArray.ColorID.Add(1);
				SymbolArray.Path.Add(string.Empty);
				SymbolArray.Filled.Add(bShrubFilled ? 1 : 0);
			}
			if (flowersymbol != null)
			{
				SymbolArray.Bitmaps.Add(flowersymbol);
				SymbolArray.SymbolID.Add(Resource.Raw.flower);
				SymbolArray.SizeXY.Add(nsizeflower);
				SymbolArray.Type.Add((int)CategoryID.perennials);
				SymbolArray.ObjectID.Add(-1);
				SymbolArray.Name.Add("Symbol_3000");
				SymbolArray.ColorID.Add(1);
				SymbolArray.Path.Add(string.Empty);
				SymbolArray.Filled.Add(bFlowerFilled ? 1 : 0);
			}
		}

		/// <summary>
		/// OnDraw overwrites these fields for each plant it draws, so a value set here can be
		/// replaced at the next redraw.
		/// </summary>
		public Bitmap Treesymbol
		{
			get { return treesymbol; }
			set { treesymbol = value; }
		}
		public Bitmap Shrubsymbol
		{
			get { return shrubsymbol; }
			set { shrubsymbol = value; }
		}
		public Bitmap Flowersymbol
		{
			get { return flowersymbol; }
			set { flowersymbol = value; }
		}

		/// <summary>
		/// A 2 by 2 diamond starting at its left tip; it is the stamp repeated every 2 px along a
		/// stroked outline in the no-SVG mode.
		/// </summary>
		Path MakeShrubPath()
		{
			Path p = new Path();
			p.MoveTo(0,0);
			p.LineTo(1,-1);
			p.LineTo(2, 0);
			p.LineTo(1, 1);
			p.LineTo(0, 0);
			return p;
		}

		/// <summary>
		/// A 5 px long pointed shape starting at its left tip; it is stamped every 8 px along tree
		/// outlines in the no-SVG mode.
		/// </summary>
		Path MakeTreePath()
		{
			Path p = new Path();
			p.MoveTo(0, 0);
			p.LineTo(3,-3);
			p.LineTo(4,-4);
			p.LineTo(5, 0);
			p.LineTo(4, 4);
			p.LineTo(3, 3);
			p.LineTo(0, 0);
			return p;
		}

		/// <summary>
		/// Builds the same 2 by 2 diamond as MakeShrubPath.
		/// </summary>
		Path MakeScalePath()
		{
			Path p = new Path();
			p.MoveTo(0, 0);
			p.LineTo(1, -1);
			p.LineTo(2, 0);
			p.LineTo(1, 1);
			p.LineTo(0, 0);
			return p;
		}

		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw(canvas);

			if (PointArray == null)
				return;

			// A single paint serves every pass below, so each change to alpha, path effect, style
			// or colour is undone or reset before the next pass that needs the default.
			Paint imagePaint = new Paint();
			imagePaint.AntiAlias = false;
			imagePaint.Color = Android.Graphics.Color.Argb(255, 0, 0, 0);

			imagePaint.SetStyle(Paint.Style.Stroke);
			imagePaint.StrokeJoin = Paint.Join.Miter;
			imagePaint.StrokeCap = Paint.Cap.Square;
			imagePaint.StrokeWidth = 1;

			// Cleared each draw; the lookups below set them again for each plant they resolve.
			bTreeFilled = false;
			bShrubFilled = false;
			bFlowerFilled = false;

			// This value only applies until the first visible point overwrites it with its
			// type-specific size.
			float sizef = 48.0f;
			// No branch here handles Scale2, so Scale2 alone keeps 48.
			if (ProPresenter.App.Settings.Scale1)
			{
				sizef = 96.0f;
			}

			if (ProPresenter.App.Settings.Scale3)
			{
				sizef = 24.0f;
			}

			if (ProPresenter.App.Settings.Scale4)
			{
				sizef = 12.0f;
			}

			// The size the selected point is drawn at, for its selection ring below.
			float fSelectedSize = sizef;
			// Each visible point gets its size, then its cached or newly rendered symbol, then its
			// drawing.
			for (int np = 0; np < PointArray.Points.Count; np++)
			{
				// Points with X or Y at -1 are treated as hidden.
				if ((PointArray.Points[np].X != -1) && (PointArray.Points[np].Y != -1))
				{
					// Sizes for Scale1 to Scale4: perennials 48/24/12/6, tall shrubs 96/48/24/12,
					// any other type 192/96/48/24. A type other than these three gets a size but
					// no symbol or circle below.
					if (PointArray.Type[np]==(int)CategoryID.perennials)
					{
						if (ProPresenter.App.Settings.Scale1)
						{
							sizef = 48.0f;
						}
						if (ProPresenter.App.Settings.Scale2)
						{
							sizef = 24.0f;
						}
						if (ProPresenter.App.Settings.Scale3)
						{
							sizef = 12.0f;
						}
						if (ProPresenter.App.Settings.Scale4)
						{
							sizef = 6.0f;
						}
					}
					else if (PointArray.Type[np] == (int)CategoryID.tall_shrubs) {
						if (ProPresenter.App.Settings.Scale1)
						{
							sizef = 96.0f;
						}
						if (ProPresenter.App.Settings.Scale2)
						{
							sizef = 48.0f;
						}
						if (ProPresenter.App.Settings.Scale3)
						{
							sizef = 24.0f;
						}
						if (ProPresenter.App.Settings.Scale4)
						{
							sizef = 12.0f;
						}
					}
					else
					{
						if (ProPresenter.App.Settings.Scale1)
						{
							sizef = 192.0f;
						}
						if (ProPresenter.App.Settings.Scale2)
						{
							sizef = 96.0f;
						}
						if (ProPresenter.App.Settings.Scale3)
						{
							sizef = 48.0f;
						}
						if (ProPresenter.App.Settings.Scale4)
						{
							sizef = 24.0f;
						}
					}
					// Remembered so the tree selection ring after the loop matches the size this
					// point was drawn at.
					if (np == _pvf.nSelectIndex)
						fSelectedSize = sizef;

					if (PointArray.Type[np] == (int)CategoryID.tall_shrubs)
					{
						bool bID = false;
						bool bSize = false;
						bool bSymbol = false;
						bool bType = false;

						int nobjid = -1;
						int symbolid = -1;
						int nsizes = (int)(sizef);
						int ntype = (int)CategoryID.tall_shrubs;

						nobjid = PointArray.ObjectID[np];
						// When SymbolID is shorter than Points, the default shrub ID is appended;
						// it lands at index np only if the list is exactly np entries long.
						if (PointArray.SymbolID.Count > np)
							symbolid = PointArray.SymbolID[np];
						else
						{
							symbolid = Resource.Raw.shrub;
							PointArray.SymbolID.Add(Resource.Raw.shrub);
						}

						if (SymbolArray != null)
						{
							if (SymbolArray.Bitmaps.Count > 0)
							{
								// Flags reset on every non-matching entry, so a hit needs one
								// entry that matches all four keys. Example: a shrub with ObjectID
								// 7 at Scale2 needs an entry keyed (7, 48, symbolid, tall_shrubs).
								for (int x = 0; x < SymbolArray.ObjectID.Count; x++)
								{
									if (nobjid == SymbolArray.ObjectID[x])
										bID = true;
									if (sizef == SymbolArray.SizeXY[x])
										bSize = true;
									if (symbolid == SymbolArray.SymbolID[x])
										bSymbol = true;
									if (ntype == SymbolArray.Type[x])
										bType = true;

									if (bID && bSize && bSymbol && bType)
									{
										if ((SymbolArray.Bitmaps.Count > x) && (SymbolArray.Bitmaps[x] != null))
										{
											shrubsymbol = SymbolArray.Bitmaps[x];
											if (SymbolArray.Filled[x] == 1)
												bShrubFilled = true;
											else
												bShrubFilled = false;
											break;
										}
									}
									else
									{
										bID = false;
										bSize = false;
										bSymbol = false;
										bType = false;
									}
								}
							}
						}

						// On a miss, IDs below 1000 are replaced by the default shrub resource
						// before rendering.
						if (!bID || !bSize || !bSymbol || !bType)
						{
							if (symbolid < 1000)
							{
								symbolid = Resource.Raw.shrub;
							}

							if (symbolid > 0)
							{
								// The new entry is keyed by this point's ID, size and type, so the
								// next draw of the same plant finds it in the cache.
								shrubsymbol = SvgFactory.GetBitmap(_context.Resources, symbolid, (int)sizef, (int)sizef, ref bShrubFilled);
								if (shrubsymbol != null)
								{
									SymbolArray.Bitmaps.Add(shrubsymbol);
									SymbolArray.SymbolID.Add(symbolid);
									SymbolArray.SizeXY.Add((int)sizef);
									SymbolArray.Type.Add(PointArray.Type[np]);
									SymbolArray.ObjectID.Add(PointArray.ObjectID[np]);
									SymbolArray.Name.Add(PointArray.Name[np]);
									SymbolArray.ColorID.Add(PointArray.ColorID[np]);
									SymbolArray.Path.Add(string.Empty);
									SymbolArray.Filled.Add(bShrubFilled ? 1 : 0);
								}
							}
						}

						// In the no-SVG mode at Scale4, no bitmap is drawn; the path effect makes
						// the circle drawn further down a diamond-stamped outline.
						if (ProPresenter.App.Settings.Scale4 && ProPresenter.App.Settings.UseNoSVG)
						{
							imagePaint.SetPathEffect(new PathDashPathEffect(MakeShrubPath(), 2, 2, PathDashPathEffect.Style.Rotate));
						}
						else
						{
							if (shrubsymbol != null)
							{
								// Alpha goes back to 255 right after the draw so the next symbol
								// starts opaque.
								if (bShrubFilled)
									imagePaint.Alpha = 200;
								canvas.DrawBitmap(shrubsymbol, PointArray.Points[np].X - (sizef * 0.5f), PointArray.Points[np].Y - (sizef * 0.5f), imagePaint);
								imagePaint.Alpha = 255;
							}
							else
							{
								// Without a bitmap nothing is drawn for this point; a default
								// shrub is rendered for later use, and if that also fails the
								// stamped outline is set up for the circle below.
								if (bShrubFilled)
									imagePaint.Alpha = 200;
								shrubsymbol = SvgFactory.GetBitmap(_context.Resources, Resource.Raw.shrub, (int)sizef, (int)sizef, ref bShrubFilled);
								imagePaint.Alpha = 255;
								if (shrubsymbol == null)
									imagePaint.SetPathEffect(new PathDashPathEffect(MakeShrubPath(), 2, 2, PathDashPathEffect.Style.Rotate));
							}
						}
					}

					// Mirrors the shrub branch using the tree resource and tree bitmap; with no
					// SymbolArray the match flags are cleared so a bitmap is rendered.
					if (PointArray.Type[np] == (int)CategoryID.trees)
					{
						bool bID1 = false;
						bool bSize1 = false;
						bool bSymbol1 = false;
						bool bType1 = false;

						int nobjid = -1;
						int symbolid = -1;
						int nsizes = (int)(sizef);
						int ntype = (int)CategoryID.trees;

						nobjid = PointArray.ObjectID[np];
						if (PointArray.SymbolID.Count > np)
							symbolid = PointArray.SymbolID[np];
						else
						{
							symbolid = Resource.Raw.tree;
							PointArray.SymbolID.Add(Resource.Raw.tree);
						}

						if (SymbolArray != null)
						{
							if (SymbolArray.Bitmaps.Count > 0)
							{
								for (int x = 0; x < SymbolArray.ObjectID.Count; x++)
								{
									if (nobjid == SymbolArray.ObjectID[x])
										bID1 = true;
									if (sizef == SymbolArray.SizeXY[x])
										bSize1 = true;
									if (symbolid == SymbolArray.SymbolID[x])
										bSymbol1 = true;
									if (ntype == SymbolArray.Type[x])
										bType1 = true;

									if (bID1 && bSize1 && bSymbol1 && bType1)
									{
										if ((SymbolArray.Bitmaps.Count > x) && (SymbolArray.Bitmaps[x] != null))
										{
											treesymbol = SymbolArray.Bitmaps[x];
											if (SymbolArray.Filled[x] == 1)
												bTreeFilled = true;
											else
												bTreeFilled = false;
											break;
										}
									}
									else
									{
										bID1 = false;
										bSize1 = false;
										bSymbol1 = false;
										bType1 = false;
									}
								}
							}
						}
						else
						{
							bID1 = false;
							bSize1 = false;
							bSymbol1 = false;
							bType1 = false;
						}

						// IDs below 1000 fall back to the default tree resource, and a rendered
						// bitmap is cached under this point's keys.
						if (!bID1 || !bSize1 || !bSymbol1 || !bType1)
						{
							if (symbolid < 1000)
							{
								symbolid = Resource.Raw.tree;
							}

							if (symbolid > 0)
							{
								treesymbol = SvgFactory.GetBitmap(_context.Resources, symbolid, (int)sizef, (int)sizef, ref bTreeFilled);
								if (treesymbol != null)
								{
									SymbolArray.Bitmaps.Add(treesymbol);
									SymbolArray.SymbolID.Add(symbolid);
									SymbolArray.SizeXY.Add((int)sizef);
									SymbolArray.Type.Add(PointArray.Type[np]);
									SymbolArray.ObjectID.Add(PointArray.ObjectID[np]);
									SymbolArray.Name.Add(PointArray.Name[np]);
									SymbolArray.ColorID.Add(PointArray.ColorID[np]);
									SymbolArray.Path.Add(string.Empty);
									SymbolArray.Filled.Add(bTreeFilled ? 1 : 0);
								}
							}
						}

						// The tree outline is stamped every 8 px instead of the shrub's 2.
						if (ProPresenter.App.Settings.Scale4 && ProPresenter.App.Settings.UseNoSVG)
						{
							imagePaint.SetPathEffect(new PathDashPathEffect(MakeTreePath(), 8, 8, PathDashPathEffect.Style.Rotate));
						}
						else
						{
							if (treesymbol != null)
							{
								if (bTreeFilled)
									imagePaint.Alpha = 200;
								canvas.DrawBitmap(treesymbol, PointArray.Points[np].X - (sizef * 0.5f), PointArray.Points[np].Y - (sizef * 0.5f), imagePaint);
								imagePaint.Alpha = 255;
							}
							else 
							{
								if (bTreeFilled)
									imagePaint.Alpha = 200;
								treesymbol = SvgFactory.GetBitmap(_context.Resources, Resource.Raw.tree, (int)sizef, (int)sizef, ref bTreeFilled);
								imagePaint.Alpha = 255;
								if (treesymbol == null)
									imagePaint.SetPathEffect(new PathDashPathEffect(MakeTreePath(), 8, 8, PathDashPathEffect.Style.Rotate));
							}
						}
					}

					// The test checks both bitmap fields whatever this point's type is, so a tree
					// can get a circle when only shrubsymbol is null. The radius is sizef * 0.5,
					// so the circle's diameter equals the symbol size.
					if (((shrubsymbol == null) || (treesymbol == null)) || ((ProPresenter.App.Settings.Scale4 && ProPresenter.App.Settings.UseNoSVG)))
					{
						float ftemps = 0.5f;
						if (PointArray.Type[np] == (int)CategoryID.trees)
							ftemps = 0.5f;
						if (PointArray.Type[np] == (int)CategoryID.tall_shrubs)
							ftemps = 0.5f;

						if ((PointArray.Type[np] == (int)CategoryID.trees) || (PointArray.Type[np] == (int)CategoryID.tall_shrubs))
						{
							canvas.DrawCircle(PointArray.Points[np].X, PointArray.Points[np].Y, sizef * ftemps, imagePaint);
						}
					}

					// Clears the stamp under the same condition so the perennial circles and later
					// markers are drawn with a plain stroke.
					if (((shrubsymbol == null) || (treesymbol == null)) || ((ProPresenter.App.Settings.Scale4 && ProPresenter.App.Settings.UseNoSVG)))
						imagePaint.SetPathEffect(null);

					// Resolves the flower symbol the same way, falling back to the flower
					// resource.
					if (PointArray.Type[np] == (int)CategoryID.perennials)
					{
						bool bID1 = false;
						bool bSize1 = false;
						bool bSymbol1 = false;
						bool bType1 = false;

						int nobjid = -1;
						int symbolid = -1;
						int nsizes = (int)(sizef);
						int ntype = (int)CategoryID.perennials;

						nobjid = PointArray.ObjectID[np];
						if (PointArray.SymbolID.Count > np)
							symbolid = PointArray.SymbolID[np];
						else
						{
							symbolid = Resource.Raw.flower;
							PointArray.SymbolID.Add(Resource.Raw.flower);
						}
							
						if (SymbolArray != null)
						{
							if (SymbolArray.Bitmaps.Count > 0)
							{
								for (int x = 0; x < SymbolArray.ObjectID.Count; x++)
								{
									if (nobjid == SymbolArray.ObjectID[x])
										bID1 = true;
									if (sizef == SymbolArray.SizeXY[x])
										bSize1 = true;
									if (symbolid == SymbolArray.SymbolID[x])
										bSymbol1 = true;
									if (ntype == SymbolArray.Type[x])
										bType1 = true;

									if (bID1 && bSize1 && bSymbol1 && bType1)
									{
										if ((SymbolArray.Bitmaps.Count > x) && (SymbolArray.Bitmaps[x] != null))
										{
											flowersymbol = SymbolArray.Bitmaps[x];
											if (SymbolArray.Filled[x] == 1)
												bFlowerFilled = true;
											else
												bFlowerFilled = false;
											break;
										}
									}
									else
									{
										bID1 = false;
										bSize1 = false;
										bSymbol1 = false;
										bType1 = false;
									}
								}
							}
						}

						if (!bID1 || !bSize1 || !bSymbol1 || !bType1)
						{
							if (symbolid < 1000)
							{
								symbolid = Resource.Raw.flower;
							}

							if (symbolid > 0)
							{
								flowersymbol = SvgFactory.GetBitmap(_context.Resources, symbolid, (int)sizef, (int)sizef, ref bFlowerFilled);
								if (flowersymbol != null)
								{
									SymbolArray.Bitmaps.Add(flowersymbol);
									SymbolArray.SymbolID.Add(symbolid);
									SymbolArray.SizeXY.Add((int)sizef);
									SymbolArray.Type.Add(PointArray.Type[np]);
									SymbolArray.ObjectID.Add(PointArray.ObjectID[np]);
									SymbolArray.Name.Add(PointArray.Name[np]);
									SymbolArray.ColorID.Add(PointArray.ColorID[np]);
									SymbolArray.Path.Add(string.Empty);
									SymbolArray.Filled.Add(bFlowerFilled ? 1 : 0);
								}
							}
						}

						// Three overlapping circles stand in for the flower. Example at sizef 6:
						// centres at (X-0.375, Y-0.375), (X+0.375, Y-0.375) and (X, Y+0.375), each
						// with radius 2.475.
						if (ProPresenter.App.Settings.Scale4 && ProPresenter.App.Settings.UseNoSVG)
						{
							canvas.DrawCircle(PointArray.Points[np].X - (sizef * 0.25f) + (sizef * 0.375f * 0.5f), PointArray.Points[np].Y - (sizef * 0.25f) + (sizef * 0.375f * 0.5f), sizef * 0.4125f, imagePaint);
							canvas.DrawCircle(PointArray.Points[np].X - (sizef * 0.125f) + (sizef * 0.375f * 0.5f), PointArray.Points[np].Y - (sizef * 0.25f) + (sizef * 0.375f * 0.5f), sizef * 0.4125f, imagePaint);
							canvas.DrawCircle(PointArray.Points[np].X - (sizef * 0.1875f) + (sizef * 0.375f * 0.5f), PointArray.Points[np].Y - (sizef * 0.125f) + (sizef * 0.375f * 0.5f), sizef * 0.4125f, imagePaint);
						}
						else
						{
							if (flowersymbol != null)
							{
								if (bFlowerFilled)
									imagePaint.Alpha = 200;
								canvas.DrawBitmap(flowersymbol, PointArray.Points[np].X - (sizef * 0.5f), PointArray.Points[np].Y - (sizef * 0.5f), imagePaint);
								imagePaint.Alpha = 255;
							}
							else
							{
								if (bFlowerFilled)
									imagePaint.Alpha = 200;
								// If the flower resource cannot be rendered either, the
								// three-circle shape is drawn instead.
								flowersymbol = SvgFactory.GetBitmap(_context.Resources, Resource.Raw.flower, (int)sizef, (int)sizef, ref bFlowerFilled);
								imagePaint.Alpha = 255;
								if (flowersymbol == null)
								{
									canvas.DrawCircle(PointArray.Points[np].X - (sizef * 0.25f) + (sizef * 0.375f * 0.5f), PointArray.Points[np].Y - (sizef * 0.25f) + (sizef * 0.375f * 0.5f), sizef * 0.4125f, imagePaint);
									canvas.DrawCircle(PointArray.Points[np].X - (sizef * 0.125f) + (sizef * 0.375f * 0.5f), PointArray.Points[np].Y - (sizef * 0.25f) + (sizef * 0.375f * 0.5f), sizef * 0.4125f, imagePaint);
									canvas.DrawCircle(PointArray.Points[np].X - (sizef * 0.1875f) + (sizef * 0.375f * 0.5f), PointArray.Points[np].Y - (sizef * 0.125f) + (sizef * 0.375f * 0.5f), sizef * 0.4125f, imagePaint);
								}
							}
						}
					}
				}
			}

			// Clears any stamp left on the paint by the last tree or shrub in the no-SVG mode.
			if (ProPresenter.App.Settings.Scale4 && ProPresenter.App.Settings.UseNoSVG)
				imagePaint.SetPathEffect(null);

			// Markers and the selection ring use half-transparent black, tinted green while the
			// plant-change tool is active.
			imagePaint.Color = Android.Graphics.Color.Argb(127, 0, 0, 0);
			if (_pvf.nDrawMode == (int)EToolType.PlantChange)
				imagePaint.Color = Android.Graphics.Color.Argb(127, 0, 100, 0);

			// In pattern mode with select-all or plant-change, each visible point gets a filled
			// dot plus a ring: radii 2 and 4 at Scale4, otherwise 8 and 10.
			if (_pvf.bPatternMode && ((_pvf.nDrawMode == (int)EToolType.SelectAll) || (_pvf.nDrawMode == (int)EToolType.PlantChange)))
			{
				for (int n = 0; n < PointArray.Points.Count; n++)
				{
					if ((PointArray.Points[n].X != -1) && (PointArray.Points[n].Y != -1))
					{
						if (ProPresenter.App.Settings.Scale4)
						{
							imagePaint.SetStyle(Paint.Style.FillAndStroke);
							canvas.DrawCircle((float)PointArray.Points[n].X, (float)PointArray.Points[n].Y, 2, imagePaint);
							imagePaint.SetStyle(Paint.Style.Stroke);
							canvas.DrawCircle((float)PointArray.Points[n].X, (float)PointArray.Points[n].Y, 4, imagePaint);
						}
						else
						{
							imagePaint.SetStyle(Paint.Style.FillAndStroke);
							canvas.DrawCircle((float)PointArray.Points[n].X, (float)PointArray.Points[n].Y, 8, imagePaint);
							imagePaint.SetStyle(Paint.Style.Stroke);
							canvas.DrawCircle((float)PointArray.Points[n].X, (float)PointArray.Points[n].Y, 10, imagePaint);
						}
					}
				}
			}

			// Marker drawing leaves the paint on Stroke, and the selection rings need it there.
			imagePaint.SetStyle(Paint.Style.Stroke);

			if (_pvf.nSelectIndex >= 0)
			{
				if (_pvf.bPatternMode && ((_pvf.nDrawMode == (int)EToolType.SelectAll) || (_pvf.nDrawMode == (int)EToolType.PlantChange)))
				{
					// Ring diameter 40, or 60 at Scale3 or Scale4, giving radius 20 or 30 whatever
					// the plant's size.
					float ntsize = 40f;
					if (ProPresenter.App.Settings.Scale3 || ProPresenter.App.Settings.Scale4)
						ntsize = 60f;
					if (_pvf.nSelectIndex >= 0)
					{
						// Guards against a selected index that is past the end of the points list.
						if ((_pvf.nSelectIndex) <= PointArray.Points.Count - 1)
						{
							if ((PointArray.Points[_pvf.nSelectIndex].X != -1) && (PointArray.Points[_pvf.nSelectIndex].Y != -1))
							{
								canvas.DrawCircle((float)PointArray.Points[_pvf.nSelectIndex].X, (float)PointArray.Points[_pvf.nSelectIndex].Y, ntsize * 0.5f, imagePaint);
								
								// A tree's ring has the size its symbol was drawn at.
								if (PointArray.Type[_pvf.nSelectIndex]==(int)CategoryID.trees)
									canvas.DrawCircle((float)PointArray.Points[_pvf.nSelectIndex].X, (float)PointArray.Points[_pvf.nSelectIndex].Y, fSelectedSize * 0.5f, imagePaint);
							}
						}
					}
				}
			}
		}
	}
}
