// Stand-in of the Android platform: android.view.ViewGroup (children, layout params, drawing and touch dispatch).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Util;

namespace Android.Views
{
	public enum DescendantFocusability { BeforeDescendants = 131072, AfterDescendants = 262144, BlockDescendants = 393216 }

	public class ViewGroup : View, IViewParent
	{
		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1, FillParent = -1, WrapContent = -2;
			public LayoutParams(int width, int height) { Width = width; Height = height; }
			/// <summary>
			/// This stub ignores the attribute set and always gives WrapContent by WrapContent,
			/// unlike Android, which reads layout_width and layout_height from the attributes.
			/// </summary>
			public LayoutParams(Context c, IAttributeSet attrs) : this(WrapContent, WrapContent) { }
			public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }
			public int Width { get; set; }
			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height) { }
			public MarginLayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
			public MarginLayoutParams(LayoutParams source) : base(source)
			{
				if (source is MarginLayoutParams m) SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
			}
			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }
			/// <summary>
			/// In this stub the start and end margins are just the left and right margins, unlike
			/// Android, which stores them separately and resolves them by layout direction.
			/// </summary>
			public int MarginStart { get { return LeftMargin; } set { LeftMargin = value; } }
			public int MarginEnd { get { return RightMargin; } set { RightMargin = value; } }
			public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
		}

		readonly List<View> children = new List<View>();

		public ViewGroup(Context context) : base(context) { }
		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

		public int ChildCount { get { return children.Count; } }
		public View GetChildAt(int index) { return index >= 0 && index < children.Count ? children[index] : null; }
		public int IndexOfChild(View child) { return children.IndexOf(child); }
		public bool ClipChildren { get; set; } = true;
		public bool ClipToPadding { get; set; } = true;
		public bool MotionEventSplittingEnabled { get; set; }
		/// <summary>
		/// Nothing sets a starting value here, so it starts at 0, which is no defined member,
		/// unlike Android, where a group starts with BeforeDescendants.
		/// </summary>
		public DescendantFocusability DescendantFocusability { get; set; }
		public void SetClipChildren(bool clip) { ClipChildren = clip; }

		public virtual void AddView(View child) { AddView(child, -1); }
		public virtual void AddView(View child, int index) { AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams()); }
		public virtual void AddView(View child, int width, int height) { AddView(child, -1, new LayoutParams(width, height)); }
		public virtual void AddView(View child, LayoutParams @params) { AddView(child, -1, @params); }
		/// <summary>
		/// Null layout params are let through here and end up as the child's LayoutParameters,
		/// unlike Android, which throws on null params.
		/// </summary>
		public virtual void AddView(View child, int index, LayoutParams @params)
		{
			if (child == null) throw new ArgumentNullException(nameof(child));
			if (child.Parent != null) throw new Java.Lang.RuntimeException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			AttachViewToParent(child, index, @params);
			OnViewAdded(child);
			// The child is told it is attached every time it is added, even if this group is in no
			// window, unlike Android, which does so only for an attached group.
			child.OnAttachedToWindow();
		}
		protected void AttachViewToParent(View child, int index, LayoutParams @params)
		{
			child.LayoutParameters = CheckLayoutParams(@params) ? @params : GenerateLayoutParams(@params);
			// An index past the end is quietly moved to the end here, unlike Android, which throws
			// for an index above the child count.
			if (index < 0 || index > children.Count) index = children.Count;
			children.Insert(index, child);
			child.Parent = this;
			RequestLayout();
			Invalidate();
		}
		protected void DetachViewFromParent(int index)
		{
			var child = GetChildAt(index);
			if (child == null) return;
			children.RemoveAt(index);
			child.Parent = null;
			if (touchTarget == child) touchTarget = null;
		}
		protected void DetachViewFromParent(View child) { DetachViewFromParent(IndexOfChild(child)); }
		public virtual void RemoveView(View view) { RemoveViewAt(IndexOfChild(view)); }
		public virtual void RemoveViewAt(int index)
		{
			var child = GetChildAt(index);
			if (child == null) return;
			DetachViewFromParent(index);
			child.OnDetachedFromWindow();
			OnViewRemoved(child);
			RequestLayout();
			Invalidate();
		}
		public void RemoveViews(int start, int count) { for (int i = 0; i < count; i++) RemoveViewAt(start); }
		public virtual void RemoveAllViews() { while (children.Count > 0) RemoveViewAt(children.Count - 1); }
		/// <summary>
		/// Unlike Android, which skips the layout request and redraw in this method, the stub goes
		/// through RemoveAllViews and so requests both for each removed child.
		/// </summary>
		public void RemoveAllViewsInLayout() { RemoveAllViews(); }
		public virtual void OnViewAdded(View child) { }
		public virtual void OnViewRemoved(View child) { }
		public virtual void BringChildToFront(View child)
		{
			int i = IndexOfChild(child);
			if (i < 0) return;
			children.RemoveAt(i);
			children.Add(child);
			RequestLayout();
			Invalidate();
		}

		protected virtual LayoutParams GenerateDefaultLayoutParams() { return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent); }
		protected virtual LayoutParams GenerateLayoutParams(LayoutParams p) { return p; }
		public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) { return new LayoutParams(Context, attrs); }
		protected virtual bool CheckLayoutParams(LayoutParams p) { return p != null; }

		// Measuring helpers (as in Android)
		public static int GetChildMeasureSpec(int spec, int padding, int childDimension)
		{
			var specMode = MeasureSpec.GetMode(spec);
			int size = Math.Max(0, MeasureSpec.GetSize(spec) - padding);
			if (childDimension >= 0) return MeasureSpec.MakeMeasureSpec(childDimension, MeasureSpecMode.Exactly);
			if (specMode == MeasureSpecMode.Unspecified) return MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
			if (childDimension == LayoutParams.MatchParent) return MeasureSpec.MakeMeasureSpec(size, specMode);
			return MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.AtMost);
		}
		protected virtual void MeasureChild(View child, int parentWidthMeasureSpec, int parentHeightMeasureSpec)
		{
			var lp = child.LayoutParameters;
			child.Measure(GetChildMeasureSpec(parentWidthMeasureSpec, PaddingLeft + PaddingRight, lp.Width),
				GetChildMeasureSpec(parentHeightMeasureSpec, PaddingTop + PaddingBottom, lp.Height));
		}
		protected virtual void MeasureChildWithMargins(View child, int parentWidthMeasureSpec, int widthUsed, int parentHeightMeasureSpec, int heightUsed)
		{
			var lp = child.LayoutParameters;
			int mh = 0, mv = 0;
			if (lp is MarginLayoutParams m) { mh = m.LeftMargin + m.RightMargin; mv = m.TopMargin + m.BottomMargin; }
			child.Measure(GetChildMeasureSpec(parentWidthMeasureSpec, PaddingLeft + PaddingRight + mh + widthUsed, lp.Width),
				GetChildMeasureSpec(parentHeightMeasureSpec, PaddingTop + PaddingBottom + mv + heightUsed, lp.Height));
		}
		protected void MeasureChildren(int widthMeasureSpec, int heightMeasureSpec)
		{
			foreach (var c in children) if (c.Visibility != ViewStates.Gone) MeasureChild(c, widthMeasureSpec, heightMeasureSpec);
		}
		internal static void Margins(View child, out int l, out int t, out int r, out int b)
		{
			l = t = r = b = 0;
			if (child.LayoutParameters is MarginLayoutParams m) { l = m.LeftMargin; t = m.TopMargin; r = m.RightMargin; b = m.BottomMargin; }
		}

		// A group that lays out nothing itself keeps children at their own measured size at (padding).
		protected override void OnLayout(bool changed, int l, int t, int r, int b) { }

		// Drawing
		protected override void DispatchDraw(Canvas canvas)
		{
			foreach (var child in children.ToArray())
				if (child.Visibility == ViewStates.Visible) DrawChild(canvas, child, 0);
		}
		/// <summary>
		/// The drawingTime argument is ignored; DispatchDraw always passes 0.
		/// </summary>
		protected virtual bool DrawChild(Canvas canvas, View child, long drawingTime)
		{
			if (child.Width <= 0 && child.Height <= 0 && !(child is ViewGroup)) return false;
			canvas.Save();
			canvas.Translate(child.GetX() - ScrollX, child.GetY() - ScrollY);
			if (child.ScaleX != 1f || child.ScaleY != 1f) canvas.Scale(child.ScaleX, child.ScaleY, child.PivotX, child.PivotY);
			if (ClipChildren) canvas.ClipRect(0, 0, child.Width, child.Height);
			child.Draw(canvas);
			canvas.Restore();
			return false;
		}

		// Touch
		View touchTarget;
		bool selfTarget, disallowIntercept, lost;
		public virtual bool OnInterceptTouchEvent(MotionEvent ev) { return false; }
		public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
		{
			this.disallowIntercept = disallowIntercept;
			if (Parent != null) Parent.RequestDisallowInterceptTouchEvent(disallowIntercept);
		}

		internal MotionEvent ToChild(MotionEvent e, View child)
		{
			return e.Transformed(ScrollX - child.GetX(), ScrollY - child.GetY(), child.ScaleX, child.ScaleY, child.PivotX, child.PivotY);
		}

		/// <summary>
		/// Only one touch target is tracked for all pointers and MotionEventSplittingEnabled is
		/// never read, unlike Android, which can split pointers across several children.
		/// </summary>
		public override bool DispatchTouchEvent(MotionEvent e)
		{
			var a = e.ActionMasked;
			if (a == MotionEventActions.Down) { touchTarget = null; selfTarget = false; disallowIntercept = false; lost = false; }
			else if (lost && a != MotionEventActions.PointerDown) return false;
			bool result;
			if (!selfTarget && !disallowIntercept && OnInterceptTouchEvent(e))
			{
				if (touchTarget != null)
				{
					var cancel = ToChild(e, touchTarget);
					cancel.Action = MotionEventActions.Cancel;
					touchTarget.DispatchTouchEvent(cancel);
					touchTarget = null;
				}
				selfTarget = true;
			}
			if (!selfTarget && touchTarget == null && a == MotionEventActions.Down)
			{
				for (int i = children.Count - 1; i >= 0; i--)
				{
					var child = children[i];
					if (child.Visibility != ViewStates.Visible) continue;
					var ce = ToChild(e, child);
					if (ce.GetX() < 0 || ce.GetY() < 0 || ce.GetX() >= child.Width || ce.GetY() >= child.Height) continue;
					if (child.DispatchTouchEvent(ce)) { touchTarget = child; return true; }
				}
			}
			if (touchTarget != null) result = touchTarget.DispatchTouchEvent(ToChild(e, touchTarget));
			else
			{
				result = base.DispatchTouchEvent(e);
				if (a == MotionEventActions.Down) { selfTarget = result; lost = !result; }
			}
			if (a == MotionEventActions.Up || a == MotionEventActions.Cancel) { touchTarget = null; selfTarget = false; }
			return result;
		}

		// Finding
		protected internal override View FindViewTraversal(int id)
		{
			if (id == Id) return this;
			foreach (var c in children) { var v = c.FindViewTraversal(id); if (v != null) return v; }
			return null;
		}
		internal override View FindViewWithTagTraversal(Java.Lang.Object tag)
		{
			var v = base.FindViewWithTagTraversal(tag);
			for (int i = 0; v == null && i < children.Count; i++) v = children[i].FindViewWithTagTraversal(tag);
			return v;
		}
		public override void FindViewsWithText(IList<View> outViews, Java.Lang.ICharSequence searched, FindViewsFlags flags)
		{
			base.FindViewsWithText(outViews, searched, flags);
			foreach (var c in children) if (c.Visibility == ViewStates.Visible) c.FindViewsWithText(outViews, searched, flags);
		}
		public override void ClearFocus() { base.ClearFocus(); foreach (var c in children) c.ClearFocus(); }
		public View FocusedChild
		{
			get
			{
				foreach (var c in children) { if (c.IsFocused) return c; if (c is ViewGroup g && g.FocusedChild != null) return c; }
				return null;
			}
		}
		/// <summary>
		/// The stub falls back to this view's own handling even when the group is not focused,
		/// unlike Android, which returns false when neither the group nor a child holds focus.
		/// </summary>
		public override bool DispatchKeyEvent(KeyEvent e)
		{
			var f = FocusedChild;
			if (f != null && f.DispatchKeyEvent(e)) return true;
			return base.DispatchKeyEvent(e);
		}
		public override void OnAttachedToWindow() { foreach (var c in children) c.OnAttachedToWindow(); }
		public override void OnDetachedFromWindow() { foreach (var c in children) c.OnDetachedFromWindow(); }
	}
}
