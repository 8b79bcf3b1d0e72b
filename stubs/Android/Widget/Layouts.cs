// Stand-in of the Android platform: android.widget FrameLayout, LinearLayout, RelativeLayout, ScrollView, HorizontalScrollView.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public enum Orientation { Horizontal = 0, Vertical = 1 }

	public class FrameLayout : ViewGroup
	{
		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
			public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { if (source is LayoutParams f) Gravity = f.Gravity; }
			public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
		}

		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

		public GravityFlags ForegroundGravity { get; set; }
		/// <summary>
		/// Stored but never read here; in Android it makes measuring include children that are
		/// gone.
		/// </summary>
		public bool MeasureAllChildren { get; set; }

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() { return new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent); }

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			int maxW = 0, maxH = 0;
			for (int i = 0; i < ChildCount; i++)
			{
				var c = GetChildAt(i);
				if (c.Visibility == ViewStates.Gone) continue;
				MeasureChildWithMargins(c, widthMeasureSpec, 0, heightMeasureSpec, 0);
				Margins(c, out int l, out int t, out int r, out int b);
				maxW = Math.Max(maxW, c.MeasuredWidth + l + r);
				maxH = Math.Max(maxH, c.MeasuredHeight + t + b);
			}
			maxW = Math.Max(maxW + PaddingLeft + PaddingRight, SuggestedMinimumWidth);
			maxH = Math.Max(maxH + PaddingTop + PaddingBottom, SuggestedMinimumHeight);
			SetMeasuredDimension(ResolveSize(maxW, widthMeasureSpec), ResolveSize(maxH, heightMeasureSpec));
		}

		protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
		{
			var box = new Rect(PaddingLeft, PaddingTop, right - left - PaddingRight, bottom - top - PaddingBottom);
			for (int i = 0; i < ChildCount; i++)
			{
				var c = GetChildAt(i);
				if (c.Visibility == ViewStates.Gone) continue;
				var g = c.LayoutParameters is LayoutParams f && (int)f.Gravity != -1 ? f.Gravity : GravityFlags.Top | GravityFlags.Left;
				LayoutInBox(c, g, box);
			}
		}

		/// <summary>Places a measured child in the box by gravity, honouring its margins.</summary>
		internal static void LayoutInBox(View c, GravityFlags g, Rect box)
		{
			Margins(c, out int l, out int t, out int r, out int b);
			int w = c.MeasuredWidth, h = c.MeasuredHeight, x, y;
			switch (g & GravityFlags.HorizontalGravityMask)
			{
				case GravityFlags.CenterHorizontal: x = box.Left + (box.Width() - w) / 2 + l - r; break;
				case GravityFlags.Right: x = box.Right - w - r; break;
				default: x = box.Left + l; break;
			}
			switch (g & GravityFlags.VerticalGravityMask)
			{
				case GravityFlags.CenterVertical: y = box.Top + (box.Height() - h) / 2 + t - b; break;
				case GravityFlags.Bottom: y = box.Bottom - h - b; break;
				default: y = box.Top + t; break;
			}
			c.Layout(x, y, x + w, y + h);
		}
	}

	public class LinearLayout : ViewGroup
	{
		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
			public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { if (source is LayoutParams l) { Weight = l.Weight; Gravity = l.Gravity; } }
			public float Weight { get; set; }
			public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
		}

		public LinearLayout(Context context) : base(context) { }
		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

		Orientation orientation;
		public Orientation Orientation { get { return orientation; } set { orientation = value; RequestLayout(); } }
		public float WeightSum { get; set; }
		/// <summary>
		/// Stored only; this stub does no baseline alignment, unlike Android's LinearLayout.
		/// </summary>
		public bool BaselineAligned { get; set; } = true;
		public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Left;
		public void SetGravity(GravityFlags gravity) { Gravity = gravity; RequestLayout(); }
		public void SetHorizontalGravity(GravityFlags g) { Gravity = (Gravity & GravityFlags.VerticalGravityMask) | (g & GravityFlags.HorizontalGravityMask); RequestLayout(); }
		public void SetVerticalGravity(GravityFlags g) { Gravity = (Gravity & GravityFlags.HorizontalGravityMask) | (g & GravityFlags.VerticalGravityMask); RequestLayout(); }

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
		{
			return orientation == Orientation.Horizontal ? new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
				: new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
		}

		static float WeightOf(View c) { return c.LayoutParameters is LayoutParams l ? l.Weight : 0f; }

		static void MeasureAlong(View c, bool vert, int mainChildSpec, int crossSpec, int crossPad)
		{
			int childCross = GetChildMeasureSpec(crossSpec, crossPad, vert ? c.LayoutParameters.Width : c.LayoutParameters.Height);
			if (vert) c.Measure(childCross, mainChildSpec); else c.Measure(mainChildSpec, childCross);
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			bool vert = orientation == Orientation.Vertical;
			int mainSpec = vert ? heightMeasureSpec : widthMeasureSpec, crossSpec = vert ? widthMeasureSpec : heightMeasureSpec;
			int padMain = vert ? PaddingTop + PaddingBottom : PaddingLeft + PaddingRight;
			int padCross = vert ? PaddingLeft + PaddingRight : PaddingTop + PaddingBottom;
			int used = 0, cross = 0;
			float totalWeight = 0;
			bool bounded = View.MeasureSpec.GetMode(mainSpec) != MeasureSpecMode.Unspecified;
			var weighted = new List<View>();
			for (int i = 0; i < ChildCount; i++)
			{
				var c = GetChildAt(i);
				if (c.Visibility == ViewStates.Gone) continue;
				Margins(c, out int l, out int t, out int r, out int b);
				int mMain = vert ? t + b : l + r, mCross = vert ? l + r : t + b;
				int dim = vert ? c.LayoutParameters.Height : c.LayoutParameters.Width;
				if (WeightOf(c) > 0 && bounded) { totalWeight += WeightOf(c); weighted.Add(c); used += mMain + Math.Max(0, dim); continue; }
				MeasureAlong(c, vert, GetChildMeasureSpec(mainSpec, padMain + used + mMain, dim), crossSpec, padCross + mCross);
				used += (vert ? c.MeasuredHeight : c.MeasuredWidth) + mMain;
				cross = Math.Max(cross, (vert ? c.MeasuredWidth : c.MeasuredHeight) + mCross);
			}
			int remaining = Math.Max(0, View.MeasureSpec.GetSize(mainSpec) - padMain - used);
			float sum = WeightSum > 0 ? WeightSum : totalWeight;
			foreach (var c in weighted)
			{
				Margins(c, out int l, out int t, out int r, out int b);
				int dim = Math.Max(0, vert ? c.LayoutParameters.Height : c.LayoutParameters.Width);
				int size = dim + (int)(remaining * WeightOf(c) / sum);
				MeasureAlong(c, vert, View.MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.Exactly), crossSpec, padCross + (vert ? l + r : t + b));
				used += size - dim;
				cross = Math.Max(cross, (vert ? c.MeasuredWidth : c.MeasuredHeight) + (vert ? l + r : t + b));
			}
			int mainSize = ResolveSize(Math.Max(used + padMain, vert ? SuggestedMinimumHeight : SuggestedMinimumWidth), mainSpec);
			int crossSize = ResolveSize(Math.Max(cross + padCross, vert ? SuggestedMinimumWidth : SuggestedMinimumHeight), crossSpec);
			if (vert) SetMeasuredDimension(crossSize, mainSize); else SetMeasuredDimension(mainSize, crossSize);
			// match_parent children in the cross direction take the final cross size
			for (int i = 0; i < ChildCount; i++)
			{
				var c = GetChildAt(i);
				if (c.Visibility == ViewStates.Gone || (vert ? c.LayoutParameters.Width : c.LayoutParameters.Height) != ViewGroup.LayoutParams.MatchParent) continue;
				if (View.MeasureSpec.GetMode(crossSpec) == MeasureSpecMode.Exactly) continue;
				Margins(c, out int l, out int t, out int r, out int b);
				int cs = View.MeasureSpec.MakeMeasureSpec(Math.Max(0, crossSize - padCross - (vert ? l + r : t + b)), MeasureSpecMode.Exactly);
				int ms = View.MeasureSpec.MakeMeasureSpec(vert ? c.MeasuredHeight : c.MeasuredWidth, MeasureSpecMode.Exactly);
				if (vert) c.Measure(cs, ms); else c.Measure(ms, cs);
			}
		}

		protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
		{
			bool vert = orientation == Orientation.Vertical;
			int w = right - left, h = bottom - top;
			int total = 0;
			for (int i = 0; i < ChildCount; i++)
			{
				var c = GetChildAt(i);
				if (c.Visibility == ViewStates.Gone) continue;
				Margins(c, out int l, out int t, out int r, out int b);
				total += vert ? c.MeasuredHeight + t + b : c.MeasuredWidth + l + r;
			}
			int pos;
			var mg = vert ? Gravity & GravityFlags.VerticalGravityMask : Gravity & GravityFlags.HorizontalGravityMask;
			int space = vert ? h - PaddingTop - PaddingBottom - total : w - PaddingLeft - PaddingRight - total;
			if (mg == GravityFlags.CenterVertical || mg == GravityFlags.CenterHorizontal) pos = space / 2;
			else if (mg == GravityFlags.Bottom || mg == GravityFlags.Right) pos = space;
			else pos = 0;
			pos += vert ? PaddingTop : PaddingLeft;
			for (int i = 0; i < ChildCount; i++)
			{
				var c = GetChildAt(i);
				if (c.Visibility == ViewStates.Gone) continue;
				Margins(c, out int l, out int t, out int r, out int b);
				var g = c.LayoutParameters is LayoutParams lp && (int)lp.Gravity != -1 ? lp.Gravity : Gravity;
				if (vert)
				{
					var box = new Rect(PaddingLeft, pos, w - PaddingRight, pos + c.MeasuredHeight + t + b);
					FrameLayout.LayoutInBox(c, (g & GravityFlags.HorizontalGravityMask) | GravityFlags.Top, box);
					pos = box.Bottom;
				}
				else
				{
					var box = new Rect(pos, PaddingTop, pos + c.MeasuredWidth + l + r, h - PaddingBottom);
					FrameLayout.LayoutInBox(c, (g & GravityFlags.VerticalGravityMask) | GravityFlags.Left, box);
					pos = box.Right;
				}
			}
		}
	}

	public enum LayoutRules
	{
		LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignBaseline = 4, AlignLeft = 5, AlignTop = 6, AlignRight = 7, AlignBottom = 8,
		AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12, CenterInParent = 13, CenterHorizontal = 14,
		CenterVertical = 15, StartOf = 16, EndOf = 17, AlignStart = 18, AlignEnd = 19, AlignParentStart = 20, AlignParentEnd = 21,
	}

	public class RelativeLayout : ViewGroup
	{
		public const int True = -1;

		public new class LayoutParams : MarginLayoutParams
		{
			/// <summary>
			/// Solve never reads AlignBaseline or the StartOf, EndOf, AlignStart, AlignEnd,
			/// AlignParentStart and AlignParentEnd slots, while Android honours baseline alignment
			/// and resolves start and end by layout direction.
			/// </summary>
			internal readonly int[] rules = new int[22];
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { if (source is LayoutParams r) Array.Copy(r.rules, rules, rules.Length); }
			public void AddRule(LayoutRules verb) { rules[(int)verb] = True; }
			public void AddRule(LayoutRules verb, int subject) { rules[(int)verb] = subject; }
			public void RemoveRule(LayoutRules verb) { rules[(int)verb] = 0; }
			public int GetRule(LayoutRules verb) { return rules[(int)verb]; }
			public int[] GetRules() { return (int[])rules.Clone(); }
			/// <summary>
			/// Stored but unused; Android aligns to the parent edge when an anchor is gone if this
			/// is set.
			/// </summary>
			public bool AlignWithParent { get; set; }
		}

		/// <summary>
		/// XML start and end attributes map straight to the left and right rules, which matches
		/// Android only in left-to-right layouts.
		/// </summary>
		internal static readonly Dictionary<string, LayoutRules> XmlRules = new Dictionary<string, LayoutRules>
		{
			{ "layout_toLeftOf", LayoutRules.LeftOf }, { "layout_toRightOf", LayoutRules.RightOf }, { "layout_above", LayoutRules.Above },
			{ "layout_below", LayoutRules.Below }, { "layout_alignLeft", LayoutRules.AlignLeft }, { "layout_alignTop", LayoutRules.AlignTop },
			{ "layout_alignRight", LayoutRules.AlignRight }, { "layout_alignBottom", LayoutRules.AlignBottom },
			{ "layout_alignParentLeft", LayoutRules.AlignParentLeft }, { "layout_alignParentTop", LayoutRules.AlignParentTop },
			{ "layout_alignParentRight", LayoutRules.AlignParentRight }, { "layout_alignParentBottom", LayoutRules.AlignParentBottom },
			{ "layout_centerInParent", LayoutRules.CenterInParent }, { "layout_centerHorizontal", LayoutRules.CenterHorizontal },
			{ "layout_centerVertical", LayoutRules.CenterVertical }, { "layout_toStartOf", LayoutRules.LeftOf }, { "layout_toEndOf", LayoutRules.RightOf },
			{ "layout_alignParentStart", LayoutRules.AlignParentLeft }, { "layout_alignParentEnd", LayoutRules.AlignParentRight },
			{ "layout_alignStart", LayoutRules.AlignLeft }, { "layout_alignEnd", LayoutRules.AlignRight },
		};

		public RelativeLayout(Context context) : base(context) { }
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

		/// <summary>
		/// Gravity is stored but never applied by Solve, and the two setters below ignore their
		/// argument, while Android positions the children as a group by this gravity.
		/// </summary>
		public GravityFlags Gravity { get; set; }
		public void SetGravity(GravityFlags gravity) { Gravity = gravity; }
		public void SetHorizontalGravity(GravityFlags g) { }
		public void SetVerticalGravity(GravityFlags g) { }

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() { return new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent); }

		readonly Dictionary<View, Rect> frames = new Dictionary<View, Rect>();

		/// <summary>Solves the children's frames for a content box of w x h (a size below 0: unbounded),
		/// siblings first that others refer to. Returns the extent used.</summary>
		void Solve(int widthSpec, int heightSpec, out int usedW, out int usedH)
		{
			frames.Clear();
			int w = View.MeasureSpec.GetMode(widthSpec) == MeasureSpecMode.Unspecified ? -1 : View.MeasureSpec.GetSize(widthSpec) - PaddingLeft - PaddingRight;
			int h = View.MeasureSpec.GetMode(heightSpec) == MeasureSpecMode.Unspecified ? -1 : View.MeasureSpec.GetSize(heightSpec) - PaddingTop - PaddingBottom;
			bool wrapW = View.MeasureSpec.GetMode(widthSpec) != MeasureSpecMode.Exactly, wrapH = View.MeasureSpec.GetMode(heightSpec) != MeasureSpecMode.Exactly;
			usedW = usedH = 0;
			var pending = new List<View>();
			for (int i = 0; i < ChildCount; i++) if (GetChildAt(i).Visibility != ViewStates.Gone) pending.Add(GetChildAt(i));
			var byId = new Dictionary<int, View>();
			foreach (var c in pending) if (c.Id > 0) byId[c.Id] = c;
			// After ChildCount passes, the readiness check is dropped and views in a dependency
			// cycle are placed with whatever anchor frames exist, where Android throws an
			// IllegalStateException on circular dependencies.
			for (int pass = 0; pending.Count > 0 && pass <= ChildCount + 1; pass++)
			{
				foreach (var c in pending.ToArray())
				{
					var lp = c.LayoutParameters as LayoutParams;
					var rules = lp != null ? lp.rules : new int[22];
					bool ready = true;
					foreach (var v in new[] { LayoutRules.LeftOf, LayoutRules.RightOf, LayoutRules.Above, LayoutRules.Below, LayoutRules.AlignLeft, LayoutRules.AlignTop, LayoutRules.AlignRight, LayoutRules.AlignBottom })
						if (rules[(int)v] > 0 && byId.TryGetValue(rules[(int)v], out var anchor) && !frames.ContainsKey(anchor) && pass <= ChildCount) ready = false;
					if (!ready) continue;
					pending.Remove(c);
					Margins(c, out int ml, out int mt, out int mr, out int mb);
					Rect A(LayoutRules v) { return rules[(int)v] > 0 && byId.TryGetValue(rules[(int)v], out var a) && frames.TryGetValue(a, out var f) ? f : null; }
					int? left = null, right = null, top = null, bottom = null;
					Rect r;
					if ((r = A(LayoutRules.RightOf)) != null) left = r.Right + ml;
					if ((r = A(LayoutRules.AlignLeft)) != null) left = r.Left + ml;
					if (rules[(int)LayoutRules.AlignParentLeft] != 0) left = ml;
					if ((r = A(LayoutRules.LeftOf)) != null) right = r.Left - mr;
					if ((r = A(LayoutRules.AlignRight)) != null) right = r.Right - mr;
					if (rules[(int)LayoutRules.AlignParentRight] != 0 && w >= 0) right = w - mr;
					if ((r = A(LayoutRules.Below)) != null) top = r.Bottom + mt;
					if ((r = A(LayoutRules.AlignTop)) != null) top = r.Top + mt;
					if (rules[(int)LayoutRules.AlignParentTop] != 0) top = mt;
					if ((r = A(LayoutRules.Above)) != null) bottom = r.Top - mb;
					if ((r = A(LayoutRules.AlignBottom)) != null) bottom = r.Bottom - mb;
					if (rules[(int)LayoutRules.AlignParentBottom] != 0 && h >= 0) bottom = h - mb;
					int lw = c.LayoutParameters.Width, lh = c.LayoutParameters.Height;
					int ws, hs;
					if (lw >= 0) ws = View.MeasureSpec.MakeMeasureSpec(lw, MeasureSpecMode.Exactly);
					else if (left.HasValue && right.HasValue) ws = View.MeasureSpec.MakeMeasureSpec(Math.Max(0, right.Value - left.Value), MeasureSpecMode.Exactly);
					else
					{
						int avail = w < 0 ? -1 : (right ?? (w - mr)) - (left ?? ml);
						ws = avail < 0 ? View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified)
							: View.MeasureSpec.MakeMeasureSpec(avail, lw == ViewGroup.LayoutParams.MatchParent && !wrapW ? MeasureSpecMode.Exactly : MeasureSpecMode.AtMost);
					}
					if (lh >= 0) hs = View.MeasureSpec.MakeMeasureSpec(lh, MeasureSpecMode.Exactly);
					else if (top.HasValue && bottom.HasValue) hs = View.MeasureSpec.MakeMeasureSpec(Math.Max(0, bottom.Value - top.Value), MeasureSpecMode.Exactly);
					else
					{
						int avail = h < 0 ? -1 : (bottom ?? (h - mb)) - (top ?? mt);
						hs = avail < 0 ? View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified)
							: View.MeasureSpec.MakeMeasureSpec(avail, lh == ViewGroup.LayoutParams.MatchParent && !wrapH ? MeasureSpecMode.Exactly : MeasureSpecMode.AtMost);
					}
					c.Measure(ws, hs);
					int cw = c.MeasuredWidth, ch = c.MeasuredHeight;
					bool centerH = rules[(int)LayoutRules.CenterInParent] != 0 || rules[(int)LayoutRules.CenterHorizontal] != 0;
					bool centerV = rules[(int)LayoutRules.CenterInParent] != 0 || rules[(int)LayoutRules.CenterVertical] != 0;
					int x = left ?? (right.HasValue ? right.Value - cw : centerH && w >= 0 ? (w - cw) / 2 : ml);
					int y = top ?? (bottom.HasValue ? bottom.Value - ch : centerV && h >= 0 ? (h - ch) / 2 : mt);
					if (left == null && right == null && centerH && w >= 0) x = (w - cw) / 2;
					if (top == null && bottom == null && centerV && h >= 0) y = (h - ch) / 2;
					frames[c] = new Rect(x, y, x + cw, y + ch);
					usedW = Math.Max(usedW, x + cw + mr);
					usedH = Math.Max(usedH, y + ch + mb);
				}
			}
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			Solve(widthMeasureSpec, heightMeasureSpec, out int uw, out int uh);
			int mw = ResolveSize(Math.Max(uw + PaddingLeft + PaddingRight, SuggestedMinimumWidth), widthMeasureSpec);
			int mh = ResolveSize(Math.Max(uh + PaddingTop + PaddingBottom, SuggestedMinimumHeight), heightMeasureSpec);
			SetMeasuredDimension(mw, mh);
			if (View.MeasureSpec.GetMode(widthMeasureSpec) != MeasureSpecMode.Exactly || View.MeasureSpec.GetMode(heightMeasureSpec) != MeasureSpecMode.Exactly)
				Solve(View.MeasureSpec.MakeMeasureSpec(mw, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(mh, MeasureSpecMode.Exactly), out uw, out uh);
		}

		protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
		{
			if (frames.Count == 0 && ChildCount > 0)
				Solve(View.MeasureSpec.MakeMeasureSpec(right - left, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(bottom - top, MeasureSpecMode.Exactly), out _, out _);
			foreach (var kv in frames)
				kv.Key.Layout(kv.Value.Left + PaddingLeft, kv.Value.Top + PaddingTop, kv.Value.Right + PaddingLeft, kv.Value.Bottom + PaddingTop);
		}
	}

	/// <summary>Scrolls its one child vertically (or, as HorizontalScrollView, horizontally) by dragging.</summary>
	public class ScrollView : FrameLayout
	{
		internal bool horizontal;
		float lastX, lastY, downX, downY;
		bool dragging;

		public ScrollView(Context context) : base(context) { }
		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

		public bool FillViewport { get; set; }
		public bool SmoothScrollingEnabled { get; set; } = true;
		public int ScrollBarStyle { get; set; }

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			int w = View.MeasureSpec.GetSize(widthMeasureSpec), h = View.MeasureSpec.GetSize(heightMeasureSpec);
			int cw = 0, ch = 0;
			// Every child is measured and laid out here, while Android's ScrollView refuses a
			// second direct child.
			for (int i = 0; i < ChildCount; i++)
			{
				var c = GetChildAt(i);
				if (c.Visibility == ViewStates.Gone) continue;
				var lp = c.LayoutParameters;
				int ws = horizontal ? (lp.Width >= 0 ? View.MeasureSpec.MakeMeasureSpec(lp.Width, MeasureSpecMode.Exactly) : View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified))
					: GetChildMeasureSpec(widthMeasureSpec, PaddingLeft + PaddingRight, lp.Width);
				int hs = !horizontal ? (lp.Height >= 0 ? View.MeasureSpec.MakeMeasureSpec(lp.Height, MeasureSpecMode.Exactly) : View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified))
					: GetChildMeasureSpec(heightMeasureSpec, PaddingTop + PaddingBottom, lp.Height);
				c.Measure(ws, hs);
				if (FillViewport && !horizontal && c.MeasuredHeight < h) c.Measure(ws, View.MeasureSpec.MakeMeasureSpec(h, MeasureSpecMode.Exactly));
				if (FillViewport && horizontal && c.MeasuredWidth < w) c.Measure(View.MeasureSpec.MakeMeasureSpec(w, MeasureSpecMode.Exactly), hs);
				cw = Math.Max(cw, c.MeasuredWidth); ch = Math.Max(ch, c.MeasuredHeight);
			}
			SetMeasuredDimension(ResolveSize(cw + PaddingLeft + PaddingRight, widthMeasureSpec), ResolveSize(ch + PaddingTop + PaddingBottom, heightMeasureSpec));
		}

		protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
		{
			for (int i = 0; i < ChildCount; i++)
			{
				var c = GetChildAt(i);
				Margins(c, out int l, out int t, out _, out _);
				c.Layout(PaddingLeft + l, PaddingTop + t, PaddingLeft + l + c.MeasuredWidth, PaddingTop + t + c.MeasuredHeight);
			}
			ScrollTo(ScrollX, ScrollY);
		}

		public override void ScrollTo(int x, int y)
		{
			var c = GetChildAt(0);
			int maxX = c == null ? 0 : Math.Max(0, c.Width - Width), maxY = c == null ? 0 : Math.Max(0, c.Height - Height);
			base.ScrollTo(horizontal ? Math.Max(0, Math.Min(x, maxX)) : 0, horizontal ? 0 : Math.Max(0, Math.Min(y, maxY)));
		}
		/// <summary>
		/// Jumps at once here; Android animates the scroll when smooth scrolling is enabled.
		/// </summary>
		public void SmoothScrollTo(int x, int y) { ScrollTo(x, y); }
		public void SmoothScrollBy(int dx, int dy) { ScrollBy(dx, dy); }
		/// <summary>
		/// Always returns true and moves no focus, while Android's fullScroll returns whether it
		/// scrolled and focuses a child at the reached edge.
		/// </summary>
		public bool FullScroll(FocusSearchDirection direction)
		{
			var c = GetChildAt(0);
			bool end = direction == FocusSearchDirection.Down || direction == FocusSearchDirection.Right;
			ScrollTo(end && c != null ? c.Width : 0, end && c != null ? c.Height : 0);
			return true;
		}

		public override bool OnInterceptTouchEvent(MotionEvent ev)
		{
			switch (ev.ActionMasked)
			{
				case MotionEventActions.Down: downX = lastX = ev.RawX; downY = lastY = ev.RawY; dragging = false; break;
				case MotionEventActions.Move:
					float d = horizontal ? Math.Abs(ev.RawX - downX) : Math.Abs(ev.RawY - downY);
					// The slop is a fixed 16 pixels here, while Android reads a density-scaled
					// touch slop from ViewConfiguration.
					if (d > 16) dragging = true;
					break;
			}
			return dragging;
		}

		/// <summary>
		/// No velocity tracking or fling is done, so a drag stops dead on release, unlike Android.
		/// </summary>
		public override bool OnTouchEvent(MotionEvent e)
		{
			switch (e.ActionMasked)
			{
				case MotionEventActions.Down: lastX = e.RawX; lastY = e.RawY; return true;
				case MotionEventActions.Move:
					ScrollBy(horizontal ? (int)(lastX - e.RawX) : 0, horizontal ? 0 : (int)(lastY - e.RawY));
					lastX = e.RawX; lastY = e.RawY;
					return true;
				case MotionEventActions.Up: case MotionEventActions.Cancel: dragging = false; return true;
			}
			return true;
		}
	}

	/// <summary>
	/// Derives from ScrollView here, while Android's HorizontalScrollView extends FrameLayout
	/// directly, so type checks against ScrollView match it here but not on Android.
	/// </summary>
	public class HorizontalScrollView : ScrollView
	{
		public HorizontalScrollView(Context context) : base(context) { horizontal = true; }
		public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { horizontal = true; }
		public HorizontalScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { horizontal = true; }
	}
}

namespace Android.Views
{
	public enum FocusSearchDirection { Backward = 1, Forward = 2, Left = 17, Up = 33, Right = 66, Down = 130 }
}
