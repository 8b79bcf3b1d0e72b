/*
 * Holds the plan view's symbol-selection handler, a background image view that draws a blue grid,
 * and several plain data holders. ElementOnSelected changes a plan symbol and then reloads the
 * symbols from the database, showing a toast if either step fails. BackImageView chooses its grid
 * spacing from the app's scale settings when constructed and draws a border and the grid lines in
 * OnDraw. The array classes group related values as separate lists, one list per property.
 * PlantSymbolArray also owns its bitmaps, recycling them when cleared or finalized. OldPlanXML
 * maps each of its string fields to an attribute of a "Plan" XML element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Widget;
using Android.Dialog;
using MonoCross.Droid;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
	public partial class PlanViewFragment : MXFragmentView<InteractivePlan>
	{
		/// <summary>
		/// The symbol change must finish before the reload starts, so the reload sees the new
		/// symbol; both calls are awaited in that order.
		/// </summary>
		async void ElementOnSelected(SymbolElement element)
		{
			try
			{
				// Tag is unboxed to int, so a null or non-int Tag throws here and is handled by
				// the catch below, just like a failure in either awaited call.
				await ChangePlanSymbol((int)element.Tag, element.nIndex, element.sName);
				await GetSymbolsFromDatabase(false);
			}
			catch
			{
				// Every exception is caught and shown as a toast, because an exception leaving an
				// async void method cannot be observed by any caller.
				Toast.MakeText(View.Context, "Couldn't change symbol", ToastLength.Long).Show();
			}
		}

	}

	public class BackImageView : ImageView
	{
		private Context m_Context;

		/// <summary>
		/// Multiplier applied to the view's size and to the line spacing in OnDraw.
		/// </summary>
		public int Scale = 1;
		/// <summary>
		/// Spacing in pixels between grid lines; it stays 12 when none of the scale settings is
		/// set.
		/// </summary>
		public int GridSize = 12;

		public BackImageView(Context context) : base(context)
		{
			m_Context=context;
			// The checks run in order and each true setting overwrites the last, so the last true
			// flag wins; with Scale1 and Scale3 both set, GridSize ends as 6.
			if(ProPresenter.App.Settings.Scale1)GridSize=24;
			if(ProPresenter.App.Settings.Scale2)GridSize=12;
			if(ProPresenter.App.Settings.Scale3)GridSize=6;
			if(ProPresenter.App.Settings.Scale4)GridSize=3;
		}
		public BackImageView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			m_Context=context;
			if(ProPresenter.App.Settings.Scale1)GridSize=24;
			if(ProPresenter.App.Settings.Scale2)GridSize=12;
			if(ProPresenter.App.Settings.Scale3)GridSize=6;
			if(ProPresenter.App.Settings.Scale4)GridSize=3;
		}
		public BackImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			m_Context=context;
			if(ProPresenter.App.Settings.Scale1)GridSize=24;
			if(ProPresenter.App.Settings.Scale2)GridSize=12;
			if(ProPresenter.App.Settings.Scale3)GridSize=6;
			if(ProPresenter.App.Settings.Scale4)GridSize=3;
		}

		public void ForceScale()
		{
			int w=this.Width;
			int h=this.Height;
			// Setting a smaller size and then the current one again makes the layout params
			// change, so the RequestLayout below forces a new measure and draw. The final size is
			// w by h, so repeated calls keep the view's size.
			this.LayoutParameters=new RelativeLayout.LayoutParams(w-1, h-1);
			this.LayoutParameters=new RelativeLayout.LayoutParams(w, h);
			this.RequestLayout();
		}

		private void Initialize()
		{
		}

		protected override void OnDraw(Android.Graphics.Canvas canvas)
		{
			base.OnDraw(canvas);
			Android.Graphics.Paint paint=new Android.Graphics.Paint
			{
				Color = Android.Graphics.Color.Argb(255, 255, 255, 255),
				StrokeWidth = 1,
				AntiAlias = false,
				StrokeCap = Android.Graphics.Paint.Cap.Butt,
			};

			// Drawing extent in pixels; with Scale 1 this is the view's own size.
			int w = Width*Scale;
			int h = Height*Scale;
			int length = GridSize;
			
			Android.Graphics.PointF startPt = new Android.Graphics.PointF();
			Android.Graphics.PointF endPt = new Android.Graphics.PointF();
			startPt.X = 0;
			startPt.Y = 0;
			endPt.X = w;
			endPt.Y = h;
			
			// a is the alpha for the border and every tenth grid line, color is the alpha for the
			// other lines; the finer grids of 6 and 3 get fainter lines and thinner strokes.
			int a=225;
			int color=200;
			
			if(length==6||length==3)
			{
				a=200;
				color = 175;
				paint.StrokeWidth=.5f;
			}
			if(length==3)
			{
				a=150;
				color = 125;
			}

			// Line spacing used for the loop bounds; with GridSize 12, Scale 1 and a height of
			// 500, (int)(500/12) is 41, so horizontal lines i = 1 to 40 are drawn.
			double scale=GridSize*Scale;
			
			double x=GridSize*Scale;
			
			// The four border lines are drawn only when the view has a size, going clockwise from
			// the top-left corner.
			if(h>0 && w>0)
			{
				paint.Color=Android.Graphics.Color.Argb(a, 100,149,237); 
				startPt.X=0;
				startPt.Y=0;
				endPt.X=w;
				endPt.Y=0;
				paint.SetStyle(Android.Graphics.Paint.Style.Stroke);
				paint.AntiAlias=true;
				paint.FilterBitmap=false;
				canvas.DrawLine(startPt.X, startPt.Y, endPt.X, endPt.Y, paint);
				startPt.X=w;
				startPt.Y=0;
				endPt.X=w;
				endPt.Y=h;
				canvas.DrawLine(startPt.X, startPt.Y, endPt.X, endPt.Y, paint);
				startPt.X=w;
				startPt.Y=h;
				endPt.X=0;
				endPt.Y=h;
				canvas.DrawLine(startPt.X, startPt.Y, endPt.X, endPt.Y, paint);
				startPt.X=0;
				startPt.Y=h;
				endPt.X=0;
				endPt.Y=0;
				canvas.DrawLine(startPt.X, startPt.Y, endPt.X, endPt.Y, paint);
				
			}
			
			// Every tenth line is a major line, drawn with alpha a and stroke 1 (0.5 on the fine
			// grids); the others use alpha color and stroke 0.5 (0.25 on the fine grids).
			for(int i=1; i < (int)(h/scale); i++)
			{
				if((i%10)==0)
				{
					paint.Color=Android.Graphics.Color.Argb(a, 100,149,237);
					paint.StrokeWidth=1;
					if(length==6||length==3)
					{
						paint.StrokeWidth=.5f;
					}
				}
				else
				{
					paint.Color=Android.Graphics.Color.Argb(color, 100,149,237);
					paint.StrokeWidth=.5f;
					if(length==6||length==3)
					{
						paint.StrokeWidth=.25f;
					}
				}
			
				startPt.X=0;
				startPt.Y=(float)((i*x)-.5)*Scale;
				endPt.X=w;
				endPt.Y=(float)((i*x)-.5)*Scale;
				canvas.DrawLine(startPt.X, startPt.Y, endPt.X, endPt.Y, paint);
			}
			// Vertical lines follow the same major and minor rules, spaced along the width.
			for(int i=1; i < (int)(w/scale); i++)
			{
				if((i%10)==0)
				{
					paint.Color=Android.Graphics.Color.Argb(a, 100,149,237);
					paint.StrokeWidth=1;
					if(length==6||length==3)
					{
						paint.StrokeWidth=.5f;
					}
				}
				else
				{
					paint.Color=Android.Graphics.Color.Argb(color, 100,149,237);
					paint.StrokeWidth=.5f;
					if(length==6||length==3)
					{
						paint.StrokeWidth=.25f;
					}
				}
				startPt.X=(float)((i*x)-.5)*Scale;
				startPt.Y=0;
				endPt.X=(float)((i*x)-.5)*Scale;
				endPt.Y=h;
				canvas.DrawLine(startPt.X, startPt.Y, endPt.X, endPt.Y, paint);

			}
			
			// The Paint is created on every draw, so it is disposed here once all the lines are
			// done.
			paint.Dispose();
		}

		
	}
		
    public class PointArray
    {
		public List<Android.Graphics.Point> Points;


		public PointArray()
		{
			Points=new List<Android.Graphics.Point>();
			Points.Clear();
		}
        
    }

	
    public class PlantPointArray
    {
		public List<Android.Graphics.Point>Points;
		public List<int>Type;
		public List<string>Name;
		public List<int>ObjectID;
		public List<int>ColorID;
		public List<int>SymbolID;

		public PlantPointArray()
		{
			Points=new List<Android.Graphics.Point>();
			Type=new List<int>();
			Name=new List<string>();
			ObjectID=new List<int>();
			ColorID=new List<int>();
			SymbolID=new List<int>();
		}
    }

    public class PlantSymbolArray
    {
		/// <summary>
		/// The bitmaps held here are recycled and disposed by ClearArrays and by the finalizer.
		/// </summary>
		public List<Android.Graphics.Bitmap>Bitmaps;
		public List<int>SizeXY;
		public List<int>Type;
		public List<string>Name;
		public List<string>Path;
		public List<int>ObjectID;
		public List<int>SymbolID;
		public List<int>ColorID;
		public List<int>Filled;

		public PlantSymbolArray()
		{
			Bitmaps=new List<Android.Graphics.Bitmap>();
			SizeXY=new List<int>();
			Type=new List<int>();
			Name=new List<string>();
			Path=new List<string>();
			ObjectID=new List<int>();
			SymbolID=new List<int>();
			ColorID=new List<int>();
			Filled=new List<int>();
		}
		
		/// <summary>
		/// Recycles any bitmaps still held when the object is collected; errors are swallowed
		/// because an exception escaping a finalizer ends the process.
		/// </summary>
		~PlantSymbolArray()
		{
			try
			{
				if(Bitmaps!=null && Bitmaps.Count>0)
				{
					for(int i=0;i<Bitmaps.Count;i++)
					{
						if(Bitmaps[i]!=null)
						{
							Bitmaps[i].Recycle();
							Bitmaps[i].Dispose();
							Bitmaps[i]=null;
						}	
					}
				}
			}
			catch{}
		}
		
		/// <summary>
		/// Recycles and disposes each non-null bitmap, empties every list while keeping the list
		/// objects, then asks both the managed and the Java runtime to collect. If a recycle
		/// throws, the remaining bitmaps are skipped, but the lists are still cleared.
		/// </summary>
		public void ClearArrays()
		{
			try
			{
				if(Bitmaps!=null && Bitmaps.Count>0)
				{
					for(int i=0;i<Bitmaps.Count;i++)
					{
						if(Bitmaps[i]!=null)
						{
							Bitmaps[i].Recycle();
							Bitmaps[i].Dispose();
							Bitmaps[i]=null;
						}	
					}
				}
			}
			catch{}
			if(Bitmaps!=null)Bitmaps.Clear();
			if(SizeXY!=null)SizeXY.Clear();
			if(Type!=null)Type.Clear();
			if(Name!=null)Name.Clear();
			if(Path!=null)Path.Clear();
			if(ObjectID!=null)ObjectID.Clear();
			if(SymbolID!=null)SymbolID.Clear();
			if(ColorID!=null)ColorID.Clear();
			if(Filled!=null)Filled.Clear();
			// Collects managed generations 0 and 1, then hints the Java runtime to collect, where
			// the recycled bitmap objects live.
			GC.Collect(1);
		    Java.Lang.JavaSystem.Gc();
		}

    }
	
    public class DatabaseSymbolArray
    {
		public List<int>ObjectID;
		public List<int>SymbolID;
		public List<int>Type;
		public List<string>SymbolName;
		public List<string>Category;
		public List<string>SubCategory;
		public List<int>Filled;

		public DatabaseSymbolArray()
		{
			ObjectID=new List<int>();
			SymbolID=new List<int>();
			Type=new List<int>();
			SymbolName=new List<string>();
			Category=new List<string>();
			SubCategory=new List<string>();
			Filled=new List<int>();
		}

		/// <summary>
		/// Empties the lists in place, so any code holding a reference to one of them sees it
		/// emptied.
		/// </summary>
		public void ClearArray()
		{
			if(ObjectID!=null)ObjectID.Clear();
			if(SymbolID!=null)SymbolID.Clear();
			if(Type!=null)Type.Clear();
			if(SymbolName!=null)SymbolName.Clear();
			if(Category!=null)Category.Clear();
			if(SubCategory!=null)SubCategory.Clear();
			if(Filled!=null)Filled.Clear();
		}
    }
    
    /// <summary>
    /// XmlSerializer writes each public field as an attribute of a root element named "Plan".
    /// </summary>
    [Serializable]
    [XmlRootAttribute("Plan")]
    public class OldPlanXML
    {
        [XmlAttribute("Title")]
        public string Title;
        [XmlAttribute("Date")]
        public string Date;
        [XmlAttribute("Description")]
        public string Description;
        [XmlAttribute("Scale")]
        public string Scale;
        [XmlAttribute("PlanWidth")]
        public string PlanWidth;
        [XmlAttribute("PlanHeight")]
        public string PlanHeight;
        [XmlAttribute("CloseShape")]
        public string CloseShape;
        [XmlAttribute("Version")]
        public string Version;
        [XmlAttribute("UserName")]
        public string UserName;
        [XmlAttribute("CompanyName")]
        public string CompanyName;
        [XmlAttribute("propertyPoints")]
        public string propertyPoints;
        [XmlAttribute("buildingPoints")]
        public string buildingPoints;
        [XmlAttribute("paverPoints")]
        public string paverPoints;
        [XmlAttribute("edgingPoints")]
        public string edgingPoints;
        [XmlAttribute("symbolPoints")]
        public string symbolPoints;
        [XmlAttribute("symbolNames")]
        public string symbolNames;
        [XmlAttribute("symbolTypes")]
        public string symbolTypes;
        [XmlAttribute("symbolIDs")]
        public string symbolIDs;
        [XmlAttribute("symbolColors")]
        public string symbolColors;

        /// <summary>
        /// Every field starts as an empty string rather than null, so attributes missing from the
        /// input stay empty when deserialized, and XmlSerializer writes every attribute, even unset
        /// ones, since it leaves out only null attributes.
        /// </summary>
        public OldPlanXML()
        {
            this.Title = string.Empty;
            this.Date = string.Empty;
            this.Description = string.Empty;
            this.Scale = string.Empty;
            this.PlanWidth = string.Empty;
            this.PlanHeight = string.Empty;
            this.CloseShape = string.Empty;
            this.Version = string.Empty;
            this.UserName = string.Empty;
            this.CompanyName = string.Empty;
            this.propertyPoints = string.Empty;
            this.buildingPoints = string.Empty;
            this.paverPoints = string.Empty;
            this.edgingPoints = string.Empty;
            this.symbolPoints = string.Empty;
            this.symbolNames = string.Empty;
            this.symbolTypes = string.Empty;
            this.symbolIDs = string.Empty;
            this.symbolColors = string.Empty;
        }
    }
}
