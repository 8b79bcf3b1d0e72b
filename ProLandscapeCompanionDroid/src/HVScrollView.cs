using System;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace ProLandscapeCompanion.Droid
{
	/// <summary>
	/// Root of the plan screen: holds the plan canvas (LayerRelativePlanView), scrolls it both ways
	/// with one finger and zooms it with two. In a draw or edit mode one finger draws on the canvas.
	/// </summary>
	public class HVScrollView : FrameLayout, ScaleGestureDetector.IOnScaleGestureListener
	{
		PlanViewFragment _pvf = null;
		ScaleGestureDetector scaleDetector;
		float fScaleFactor = 1.0f;
		float fLastMotionX = 0;
		float fLastMotionY = 0;

		public HVScrollView(Context context, PlanViewFragment pvf) : base(context)
		{
			_pvf = pvf;
			scaleDetector = new ScaleGestureDetector(context, this);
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

		public override bool OnInterceptTouchEvent(MotionEvent e)
		{
			if (e.ActionMasked == MotionEventActions.Down)
				_pvf.SetLastMotionXY(e.GetX(), e.GetY());
			return e.PointerCount > 1 || !_pvf.bPatternMode;
		}

		public override bool OnTouchEvent(MotionEvent e)
		{
			scaleDetector.OnTouchEvent(e);
			if (e.ActionMasked == MotionEventActions.Move && e.PointerCount == 1 && !scaleDetector.IsInProgress)
				ScrollTo((int)(ScrollX + fLastMotionX - e.GetX()), (int)(ScrollY + fLastMotionY - e.GetY()));
			if (e.ActionMasked != MotionEventActions.PointerUp)
				_pvf.SetLastMotionXY(e.GetX(), e.GetY());
			return true;
		}

		/// <summary>Keeps the view inside the zoomed canvas.</summary>
		public override void ScrollTo(int x, int y)
		{
			View child = GetChildAt(0);
			if (child != null && child.LayoutParameters != null)
			{
				x = Math.Max(0, Math.Min(x, child.LayoutParameters.Width - Width));
				y = Math.Max(0, Math.Min(y, child.LayoutParameters.Height - Height));
			}
			base.ScrollTo(x, y);
		}

		public bool OnScaleBegin(ScaleGestureDetector detector) { return true; }
		public void OnScaleEnd(ScaleGestureDetector detector) { }

		/// <summary>Zooms about the fingers' centre, which stays over the same point of the plan.</summary>
		public bool OnScale(ScaleGestureDetector detector)
		{
			float fOld = fScaleFactor;
			fScaleFactor = Math.Max(1f, Math.Min(4f, fScaleFactor * detector.ScaleFactor));
			View child = GetChildAt(0);
			child.PivotX = 0;
			child.PivotY = 0;
			_pvf.DoZoom(true);
			float r = fScaleFactor / fOld;
			ScrollTo((int)((ScrollX + detector.FocusX) * r - detector.FocusX), (int)((ScrollY + detector.FocusY) * r - detector.FocusY));
			return true;
		}

		/// <summary>Back to 1:1 with the canvas centred.</summary>
		public void ResetView()
		{
			fScaleFactor = 1.0f;
			_pvf.DoZoom(false);

			View child = GetChildAt(0);
			if (child != null)
				ScrollTo((child.LayoutParameters.Width - Width) / 2, (child.LayoutParameters.Height - Height) / 2);
		}
	}
}
