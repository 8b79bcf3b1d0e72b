/*
 * A popover whose content is an expandable list of plan products: the constructor loads the filter
 * layout and finds the list, and GetData fills it through a new adapter.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;


namespace ProLandscapeCompanion.Droid
{
    public class PlanPopoverExpandableListView : PlanPopover
    {
        public PlanViewFragment _pvf = null;
        public ExpandableListView expandableListView = null;
        public PlanProductExpandableListAdapter iela = null;

        /// <summary>
        /// overriden constructor that sets the list layout and finds its expandable list view.
        /// </summary>
        /// <param name="context">context of the app</param>
        public PlanPopoverExpandableListView(Context context, PlanViewFragment pvf) : base(context, pvf)
        {
            SetContentView(com.companyname.prolandscapecontractor.Resource.Layout.ExpandableListViewFilterLayout);
            expandableListView = (ExpandableListView)FindViewById(com.companyname.prolandscapecontractor.Resource.Id.elv_Menu);

            _pvf = pvf;
        }

        /// <summary>
        /// Each call builds a new adapter from the given list and gallery size and replaces the one
        /// already set, inflating rows with the dialog's context.
        /// </summary>
        public void GetData(List<PlanProduct> list, int nGallerySize)
        {
            iela = new PlanProductExpandableListAdapter(LayoutInflater.FromContext(Context), list, nGallerySize);
            expandableListView.SetAdapter(iela);
        }
    }
}
