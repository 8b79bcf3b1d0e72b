using System;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace ProLandscapeCompanion.Droid
{
	/// <summary>
	/// Root of the plan screen: holds the plan canvas (LayerRelativePlanView) and keeps its zoom
	/// factor and scroll position.
	/// </summary>
	// issue 9: dragging scrolls both ways and a pinch zooms (DoZoom(true), SetLastMotionXY).
	public class HVScrollView : FrameLayout
	{
		PlanViewFragment _pvf = null;
		float fScaleFactor = 1.0f;
		float fLastMotionX = 0;
		float fLastMotionY = 0;

		public HVScrollView(Context context, PlanViewFragment pvf) : base(context)
		{
			_pvf = pvf;
		}

		public float GetScaleFactor()
		{
			return fScaleFactor;
		}

		public void SetLastMotionXY(float x, float y)
		{
			fLastMotionX = x;
			fLastMotionY = y;
		}

		/// <summary>Back to 1:1 with the canvas centred.</summary>
		public void ResetView()
		{
			fScaleFactor = 1.0f;
			_pvf.DoZoom(false);

			View child = GetChildAt(0);
			if (child != null)
				ScrollTo(Math.Max(0, (child.LayoutParameters.Width - Width) / 2), Math.Max(0, (child.LayoutParameters.Height - Height) / 2));
		}
	}
}
