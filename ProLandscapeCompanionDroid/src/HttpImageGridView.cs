/*
 * Dialog that shows landscape objects in a grid, with a result-count title and Back and Cancel
 * buttons. The constructor wires up the layout and a scroll handler, and GetData then builds an
 * HttpImageListAdapter from the list, sets the title and attaches the adapter. During a fling that
 * passes near the adapter's nPosition, the handler cancels the adapter's pending work and flags it
 * as scrolling; when scrolling goes idle, a flagged adapter is refreshed once. OnStop disposes the
 * adapter and grid and nulls both references.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
	public class HttpImageGridView : HttpDialog
	{
		public InteractiveDesignActivity _ida = null;
        public GridView gridView = null;
        public TextView textView = null;
        public Button httpexitButton = null;
        public Button httpcancelButton = null;
        public HttpImageListAdapter hila = null;
		private Context _context = null;

        public HttpImageGridView(Context context, InteractiveDesignActivity ida)
            : base(context, ida)
        {
            // Any exception while building the views is caught and ignored, so fields assigned
            // after the failing line stay null.
            try
            {
                SetContentView(Resource.Layout.HttpImageGridViewLayout);

                httpexitButton = FindViewById<Button>(Resource.Id.httpexitButton);
                httpexitButton.Text = "Back";
                httpexitButton.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
                httpexitButton.SetTextColor(Android.Graphics.Color.Blue);
                httpexitButton.TextSize = 18f;
                httpexitButton.Gravity = (GravityFlags.CenterVertical | GravityFlags.Left);

                textView = FindViewById<TextView>(Resource.Id.httptitle_bar);
                textView.Focusable = false;
                textView.FocusableInTouchMode = false;
                textView.SetTextColor(Android.Graphics.Color.Black);
                textView.TextSize = 14f;
                textView.Gravity = GravityFlags.Center;

                httpcancelButton = FindViewById<Button>(Resource.Id.httpcancelButton);
                httpcancelButton.Text = "Cancel";
                httpcancelButton.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
                httpcancelButton.SetTextColor(Android.Graphics.Color.Blue);
                httpcancelButton.TextSize = 18f;
                httpcancelButton.Gravity = (GravityFlags.CenterVertical | GravityFlags.Right);

                gridView = (GridView)FindViewById(Resource.Id.httpgrid_view);

                // Grid setup and the scroll handler are skipped if the layout has no grid view.
                if (gridView != null)
                {
                    gridView.SetDrawSelectorOnTop(true);
                    gridView.SetBackgroundColor(Android.Graphics.Color.LightGray);
                    gridView.DeferNotifyDataSetChanged();
                    gridView.FastScrollEnabled = false;
                    gridView.SmoothScrollbarEnabled = true;

                    // The handler runs on every scroll state change. Its empty catch swallows any
                    // error, including a failed cast when the adapter is not an
                    // HttpImageListAdapter.
                    gridView.ScrollStateChanged += (object o, AbsListView.ScrollStateChangedEventArgs e) => {

                        try
                        {
                            HttpImageListAdapter currentAdapter = (HttpImageListAdapter)gridView.Adapter;
                            if (currentAdapter != null)
                            {
                                if (e.ScrollState == ScrollState.Fling)
                                {
                                    int first = e.View.FirstVisiblePosition;
                                    int last = e.View.LastVisiblePosition;

                                    // These lines build a window centred on the visible rows and
                                    // one row wider on each side. For example, first 10 and last
                                    // 20 give range 6 and mid 15, so bottom is 9 and ceil is 21.
                                    int delta = last - first;
                                    int range = delta / 2 + 1;
                                    int mid = (last + first) / 2;

                                    int bottom = mid - range;
                                    int ceil = mid + range;
                                    // Near the top, the window is shifted rather than clipped. For
                                    // example, first 0 and last 4 give bottom -1 and ceil 5, which
                                    // become bottom 0 and ceil 6.
                                    if (bottom < 0)
                                    {
                                        ceil -= bottom;
                                        bottom = 0;
                                    }

                                        // The lower bound is exclusive, so a position equal to
                                        // bottom never matches; after the shift, that includes
                                        // position 0.
                                        if (currentAdapter.nPosition > bottom &&
                                            currentAdapter.nPosition <= ceil)
                                        {
                                        currentAdapter.CancelPending();
                                        currentAdapter.IsScrolling = true;
                                        }
                                    
                                    
                                }
                                else
                                {
                                    // Only an idle state after a flagged fling redraws the grid.
                                    // Every non-fling state, such as touch scrolling, clears the
                                    // flag.
                                    if (e.ScrollState == ScrollState.Idle && currentAdapter.IsScrolling)
                                        currentAdapter.NotifyDataSetChanged();
                                    currentAdapter.IsScrolling = false;
                                }
                            }
                        }
                        catch { }
                    };
                }

                _ida = ida;
				_context = context;
            }
            catch { }
        }

        /// <summary>
        /// The adapter's pending work is cancelled before it is disposed. Nulling both references
        /// makes a repeated stop skip them, and stops later GetData calls from attaching an
        /// adapter.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            try
            {
                if (hila != null)
                {
                    hila.CancelPending();
                    hila.Dispose();
                    hila = null;
                }

                if (gridView != null)
                {
                    gridView.Dispose();
                    gridView = null;
                }
            }
            catch { }
        }

        /// <summary>
        /// The title prefers the category over the search text. When both are empty, the generic "
        /// results found" suffix is used.
        /// </summary>
        public void GetData(List<ProPresenter.LandscapeObject> list, string scat, string search)
        {
            try
            {
                hila = new HttpImageListAdapter(Android.Views.LayoutInflater.FromContext(Context), list);
                textView.TextSize = 18f;
                textView.Gravity = (GravityFlags.CenterVertical | GravityFlags.Left);

                string sresults = " results found";
                if(!string.IsNullOrEmpty(scat))
                    sresults = " results in " + scat;
                else if(!string.IsNullOrEmpty(search))
                    sresults = " results for search '"+search+"'";                

                // For example, 12 items with the category Trees produce "12 results in Trees".
                textView.Text = String.Format("{0}{1}", list.Count, sresults);
                // When the list holds a single item named "No results found", that text replaces
                // the count line.
                if (list.Count == 1 && list[0].Name == "No results found")
                    textView.Text = "No results found";

                // If OnStop has already run, gridView is null, so the new adapter is kept in hila
                // but never shown.
                if (gridView != null && hila != null)
                    gridView.Adapter = hila;
            }
            catch { }
        }
    }
}
