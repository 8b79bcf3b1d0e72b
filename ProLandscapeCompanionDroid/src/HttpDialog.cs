/*
 * Abstract base for dialogs built with the platform's base Theme style, from which the HTTP image
 * list and grid dialogs derive; it stores the context and design activity it is given.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Widget;
using Android.Webkit;

namespace ProLandscapeCompanion.Droid
{
    public abstract class HttpDialog : Dialog
    {
        private InteractiveDesignActivity _ida;
		private Context _context = null;

		public HttpDialog(Context context, InteractiveDesignActivity ida) :base(context,Android.Resource.Style.Theme)
        {
            _ida = ida;
			_context = context;
        }

        public override void Dismiss()
        {
            base.Dismiss();
        }
    }
}
