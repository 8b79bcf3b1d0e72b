/*
 * Builds the plan editor's drawing surface: a two-way scrolling container holding a gray layered
 * layout, which in turn holds a square white bitmap view. The bitmap's side comes from the screen
 * height, and the layout is 1.5 times the screen size, with offsets that centre the bitmap inside
 * it. The public fields hold the shared state: outline layers, zoom and drag values, edit flags
 * and draw modes. Both custom views get this fragment in their constructors. OnCreateView fills
 * the size and offset fields and resets the title on both the fragment and the activity's bar.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Database;
using Android.Database.Sqlite;
using Android.Dialog;
using Portable.Licensing;
using Plugin.InAppBilling;
using MonoCross.Navigation;
using MonoCross.Droid;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
    public partial class PlanViewFragment : MXFragmentView<InteractivePlan>
    {
        // geometry items
        public String Title = "untitled";
        PopupWindow pop = null;
        PopupWindow popPlant = null;

        public PropertyLinePolygon propertyPolygon = null;
        public List<Android.Graphics.Point> propertyPoints = null;
        public List<Android.Graphics.Point> propertyMidPoints = null;
        public List<PointArray> Ppa = null;

        public HouseLinePolygon housePolygon = null;
        public List<Android.Graphics.Point> housePoints = null;
        public List<Android.Graphics.Point> houseMidPoints = null;
        public List<PointArray> Hpa = null;

        public PlantLayerPolygon plantPolygon = null;
        public PlantPointArray plantArray = null;

        public PaverLinePolygon paverPolygon = null;
        public List<Android.Graphics.Point> paverPoints = null;
        public List<Android.Graphics.Point> paverMidPoints = null;
        public List<PointArray> Vpa = null;

        public EdgingLinePolygon edgingPolygon = null;
        public List<Android.Graphics.Point> edgingPoints = null;
        public List<PointArray> Epa = null;

        /// <summary>
        /// Stay 0 unless OnCreateView finds the layout larger than the bitmap along that axis, in
        /// which case each holds half the spare space.
        /// </summary>
        public int nViewXOffset = 0;
        public int nViewYOffset = 0;
        public float fImageScale = 1.0f;
        public Android.Graphics.Point movePoint = null;
        public int nDisplayWidth = 0;
        public int nDisplayHeight = 0;
        public int nViewHeight = 0;
        public bool bIsZoomed = false;
        public float fLastZoomFactor = 1.0f;
        public float fDragX = 0;
        public float fDragY = 0;
        public float fGalleryBitmapSize = 100.0f;
        public float fGalleryWidth = 350.0f;
        /// <summary>
        /// Set to the blank bitmap's height when the view is created.
        /// </summary>
        public float fBaseHeight = 0.0f;

        public bool bDoInitialZoom = true;
        public float fInitialZoomFactor = 1.0f;
        public bool bIsDirty = false;
        public bool bIsBackgroundDirty = false;
        public bool bCancelExit = false;
        public bool bBackKey = false;
        public bool bBackKeyPressed = false;
        public bool bHomePressed = false;
        public bool bShowPressed = false;
        public bool bDesignPressed = false;
        public bool bNewDesign = false;
        public bool bLockBackground = false;
        public bool bPointerDown = false;
        public bool bIsMoving = false;
        public int nGlobalHandleSize = 40;
        public int nBackImageWidth = 0;
        public int nBackImageHeight = 0;
        public Android.Graphics.Rect m_clipRect = new Android.Graphics.Rect();
        public int nViewBottom = 0;
        public int nViewRight = 0;
        public int nOrgViewWidth = 0;
        public int nOrgViewHeight = 0;
        public int nOrgViewX = 0;
        public int nOrgViewY = 0;
        public bool bSelect = false;
        public bool bMove = false;
        public int nMoveIndex = -1;
        public int nSelectIndex = -1;
        public int nDrawType = 1;
        public String sCurName = "";
        public int nCurObjectID = -1;
        public int nColorID = 1;
        public int nCurSymbolID = -1;
        /// <summary>
        /// No drawing mode is active until one is chosen.
        /// </summary>
        public int nDrawMode = (int)Constants.DrawModes.NONE;
        public bool bPatternMode = false;
        public bool bDidScale = false;

        ImageElement ePropertyLine;
        ImageElement eHouseLine;
        ImageElement ePlant;
        ImageElement ePaverLine;
        ImageElement eEdgingLine;
        ImageElement eSymbol;
        public PlantSymbolArray symbolArray;
        public DatabaseSymbolArray dbArray;
        public int nSymbolChangeID = 0;
        ImageElement eEditSymbol;
        ImageElement eCurrentSymbol;
        ImageElement ePriceQuote;

        Dialog plantDBDialog = null;
        Dialog SelectSymDialog = null;
        public PlanPopoverExpandableListView popover = null;

        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The scroll view is the fragment's root view and also gets this fragment, so it can
            // reach the fields above.
            HVScrollView hvScrollView = new HVScrollView(container.Context, this);

            int nw = 0;
            int nh = 0;

            Android.Util.DisplayMetrics dmetrics = Resources.DisplayMetrics;

            // add plan images
            Bitmap backBitMap = InteractiveDesignActivity.GraphicsUtility.CreateBlankBitmap(
                dmetrics.HeightPixels + (dmetrics.HeightPixels / 4), dmetrics.HeightPixels + (dmetrics.HeightPixels / 4),
                Android.Graphics.Color.White, true);

            nw = backBitMap.Width;
            nh = backBitMap.Height;
            nBackImageWidth = nw;
            nBackImageHeight = nh;
            // The bitmap size is stored both as the background image size and as the base height.
            fBaseHeight = nh;

            LayerRelativePlanView rview = new LayerRelativePlanView(container.Context, this);
            rview.SetBackgroundColor(Android.Graphics.Color.Gray);

            int nSx = (int)(dmetrics.WidthPixels / Resources.DisplayMetrics.Density);
            int nSy = (int)(dmetrics.HeightPixels / Resources.DisplayMetrics.Density);

            nSx = dmetrics.WidthPixels;
            nSy = dmetrics.HeightPixels;

            // The layout is 1.5 times the screen, so the offset is half the difference. On a
            // 1920x1080 screen with a 1350 bitmap, X gives (2880 - 1350) / 2 = 765 and Y gives
            // (1620 - 1350) / 2 = 135. If the bitmap is not smaller than the layout, the offset
            // stays 0.
            if(nSx + (nSx / 2) > nw)
                nViewXOffset = ((nSx + (nSx / 2)) - nw) / 2;
            if(nSy + (nSy / 2) > nh)
                nViewYOffset = ((nSy + (nSy / 2)) - nh) / 2;

            // The layout is sized at 1.5 times the screen in each direction, 2880x1620 for a
            // 1920x1080 screen, so the scroll view has room to pan beyond the display.
            rview.LayoutParameters = new FrameLayout.LayoutParams(nSx + (int)(nSx * 0.5f), nSy + (int)(nSy * 0.5f));

            BackImageView plantImageView = new BackImageView(container.Context);

            plantImageView.SetAdjustViewBounds(true);
            // The layout params match the bitmap exactly, so FitXy draws it at 1:1 without
            // stretching.
            plantImageView.SetScaleType(ImageView.ScaleType.FitXy);
            plantImageView.SetBackgroundColor(Android.Graphics.Color.Transparent);
            plantImageView.DrawingCacheEnabled = true;
            plantImageView.LayoutParameters = new RelativeLayout.LayoutParams(nw, nh);
            plantImageView.SetImageBitmap(backBitMap);

            rview.AddView(plantImageView);

            // The position is set after the view is added, which moves the bitmap to the centring
            // offsets computed above.
            plantImageView.SetX(nViewXOffset);
            plantImageView.SetY(nViewYOffset);
            hvScrollView.SetBackgroundColor(Android.Graphics.Color.Gray);
            hvScrollView.AddView(rview);

            // These hold the screen size in raw pixels, not density-scaled units.
            nDisplayWidth = nSx;
            nDisplayHeight = nSy;
            nDisplayWidth = nSx;
            nDisplayHeight = nSy;

            // These are read right after the layout is built, before Android has laid it out.
            nViewBottom = rview.Bottom;
            nViewRight = rview.Right;
            // Each new view starts as an untitled plan, both on the activity's bar and in this
            // fragment's Title field.
            MainActivity._legacybar.Title = "untitled";
            this.Title = "untitled";

            return hvScrollView;
        }
    }
}
