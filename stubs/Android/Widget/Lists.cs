// Stand-in of the Android platform: android.widget adapters and adapter views (ListView, GridView, ExpandableListView, Spinner).
// The plainest form: every row the adapter has is created as a child, stacked vertically (GridView: in columns);
// dragging scrolls; a tap on a row raises ItemClick (a long press ItemLongClick).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	/// <summary>
	/// Adapters report data changes through the internal Changed event, which AbsListView and
	/// ExpandableListView hook whenever an adapter is set and answer with Rebuild. The rows are
	/// kept as ordinary children, measured and laid out in rows of Columns cells, and scrolled by
	/// clamping ScrollY to the measured content height. Touch handling turns a drag into scrolling
	/// and a tap into OnRowTapped, which ListView, ExpandableListView and Spinner each resolve in
	/// their own way: a click, a group expand or collapse, or a step to the next selection.
	/// </summary>
	public interface IAdapter : Android.Runtime.IJavaObject
	{
		int Count { get; }
		Java.Lang.Object GetItem(int position);
		long GetItemId(int position);
		View GetView(int position, View convertView, ViewGroup parent);
		int GetItemViewType(int position);
		int ViewTypeCount { get; }
		bool HasStableIds { get; }
		bool IsEmpty { get; }
	}

	public interface IListAdapter : IAdapter
	{
		bool AreAllItemsEnabled();
		bool IsEnabled(int position);
	}

	public interface ISpinnerAdapter : IAdapter
	{
		View GetDropDownView(int position, View convertView, ViewGroup parent);
	}

	public interface IFilterable { }

	/// <summary>Adapter change notification (in place of DataSetObserver).</summary>
	internal interface INotifyingAdapter
	{
		event Action Changed;
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter, INotifyingAdapter
	{
		public BaseAdapter() { }
		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
		public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) { return GetView(position, convertView, parent); }
		public virtual int GetItemViewType(int position) { return 0; }
		public virtual int ViewTypeCount { get { return 1; } }
		public virtual bool HasStableIds { get { return false; } }
		public virtual bool IsEmpty { get { return Count == 0; } }
		public virtual bool AreAllItemsEnabled() { return true; }
		public virtual bool IsEnabled(int position) { return true; }
		event Action changed;
		event Action INotifyingAdapter.Changed { add { changed += value; } remove { changed -= value; } }
		public virtual void NotifyDataSetChanged() { changed?.Invoke(); }
		public virtual void NotifyDataSetInvalidated() { changed?.Invoke(); }
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }
		public override Java.Lang.Object GetItem(int position) { return ToJava(this[position]); }
		internal static Java.Lang.Object ToJava(object o)
		{
			switch (o)
			{
				case null: return null;
				case Java.Lang.Object j: return j;
				case string s: return s;
				case int i: return i;
				case long l: return l;
				case bool b: return b;
				case float f: return f;
				case double d: return d;
				default: return o.ToString();
			}
		}
	}

	public class ArrayAdapter : BaseAdapter, IFilterable
	{
		protected internal readonly List<object> items;
		readonly int resource, textViewResourceId;
		public ArrayAdapter(Context context, int resource) : this(context, resource, 0, new List<object>()) { }
		public ArrayAdapter(Context context, int resource, int textViewResourceId) : this(context, resource, textViewResourceId, new List<object>()) { }
		internal ArrayAdapter(Context context, int resource, int textViewResourceId, List<object> objects)
		{
			Context = context; this.resource = resource; this.textViewResourceId = textViewResourceId; items = objects;
		}
		public Context Context { get; private set; }
		public int DropDownViewResource { get; private set; }
		public void SetDropDownViewResource(int resource) { DropDownViewResource = resource; }
		public bool NotifyOnChange { get; set; } = true;
		public override int Count { get { return items.Count; } }
		public override Java.Lang.Object GetItem(int position) { return BaseAdapter<object>.ToJava(items[position]); }
		public override long GetItemId(int position) { return position; }
		public void Clear() { items.Clear(); Changed(); }
		void Changed() { if (NotifyOnChange) NotifyDataSetChanged(); }
		internal void AddObject(object o) { items.Add(o); Changed(); }
		internal void InsertObject(object o, int index) { items.Insert(index, o); Changed(); }
		internal void RemoveObject(object o) { items.Remove(o); Changed(); }

		/// <summary>Android's simple_list_item layouts are not app resources: those rows are a plain TextView.</summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View row = convertView;
			if (row == null)
			{
				bool appLayout = Android.Host.AndroidHost.ResourceName("Layout", resource) != null;
				if (appLayout) row = LayoutInflater.From(Context).Inflate(resource, parent, false);
				else
				{
					int d = (int)(Android.Host.AndroidHost.Density * 16);
					var tv = new TextView(Context) { Id = textViewResourceId != 0 ? textViewResourceId : FrameworkText1, Gravity = GravityFlags.CenterVertical | GravityFlags.Left };
					tv.SetPadding(d, 0, d, 0);
					tv.SetMinimumHeight(d * 3);
					tv.TextSize = 18;
					row = tv;
				}
			}
			var text = textViewResourceId == 0 ? row as TextView : row.FindViewById<TextView>(textViewResourceId);
			if (text == null) text = row as TextView ?? row.FindViewById<TextView>(FrameworkText1);
			if (text != null)
			{
				var item = items[position];
				if (item is Java.Lang.ICharSequence cs) text.TextFormatted = cs; else text.Text = item?.ToString();
			}
			return row;
		}
		internal const int FrameworkText1 = 16908308;
	}

	public class ArrayAdapter<T> : ArrayAdapter
	{
		public ArrayAdapter(Context context, int textViewResourceId) : base(context, textViewResourceId) { }
		public ArrayAdapter(Context context, int resource, int textViewResourceId) : base(context, resource, textViewResourceId) { }
		public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, 0, Box(objects)) { }
		public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : base(context, textViewResourceId, 0, Box(objects)) { }
		public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, textViewResourceId, Box(objects)) { }
		public ArrayAdapter(Context context, int resource, int textViewResourceId, T[] objects) : base(context, resource, textViewResourceId, Box(objects)) { }
		static List<object> Box(IEnumerable<T> objects) { return objects == null ? new List<object>() : objects.Cast<object>().ToList(); }

		public new T GetItem(int position) { return (T)items[position]; }
		public int GetPosition(T item) { return items.IndexOf(item); }
		public void Add(T @object) { AddObject(@object); }
		/// <summary>
		/// Android's addAll notifies only when NotifyOnChange is set, but this stub always calls
		/// NotifyDataSetChanged here.
		/// </summary>
		public void AddAll(ICollection<T> collection) { foreach (var o in collection) items.Add(o); NotifyDataSetChanged(); }
		public void Insert(T @object, int index) { InsertObject(@object, index); }
		public void Remove(T @object) { RemoveObject(@object); }
		/// <summary>
		/// Android's sort also honours NotifyOnChange, but this stub always notifies after sorting.
		/// </summary>
		public void Sort(IComparer<T> comparer) { items.Sort((a, b) => comparer.Compare((T)a, (T)b)); NotifyDataSetChanged(); }
	}

	public interface IExpandableListAdapter : Android.Runtime.IJavaObject
	{
		int GroupCount { get; }
		int GetChildrenCount(int groupPosition);
		Java.Lang.Object GetGroup(int groupPosition);
		Java.Lang.Object GetChild(int groupPosition, int childPosition);
		long GetGroupId(int groupPosition);
		long GetChildId(int groupPosition, int childPosition);
		bool HasStableIds { get; }
		View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
		View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
		bool IsChildSelectable(int groupPosition, int childPosition);
		bool AreAllItemsEnabled();
		bool IsEmpty { get; }
		void OnGroupExpanded(int groupPosition);
		void OnGroupCollapsed(int groupPosition);
		long GetCombinedChildId(long groupId, long childId);
		long GetCombinedGroupId(long groupId);
	}

	public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter, INotifyingAdapter
	{
		public BaseExpandableListAdapter() { }
		public abstract int GroupCount { get; }
		public abstract int GetChildrenCount(int groupPosition);
		public abstract Java.Lang.Object GetGroup(int groupPosition);
		public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
		public abstract long GetGroupId(int groupPosition);
		public abstract long GetChildId(int groupPosition, int childPosition);
		public abstract bool HasStableIds { get; }
		public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
		public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
		public abstract bool IsChildSelectable(int groupPosition, int childPosition);
		public virtual bool AreAllItemsEnabled() { return true; }
		public virtual bool IsEmpty { get { return GroupCount == 0; } }
		public virtual void OnGroupExpanded(int groupPosition) { }
		public virtual void OnGroupCollapsed(int groupPosition) { }
		public virtual long GetCombinedChildId(long groupId, long childId) { return unchecked((long)0x8000000000000000UL) | ((groupId & 0x7FFFFFFF) << 32) | (childId & 0xFFFFFFFF); }
		public virtual long GetCombinedGroupId(long groupId) { return (groupId & 0x7FFFFFFF) << 32; }
		public virtual int ChildTypeCount { get { return 1; } }
		public virtual int GroupTypeCount { get { return 1; } }
		public virtual int GetChildType(int groupPosition, int childPosition) { return 0; }
		public virtual int GetGroupType(int groupPosition) { return 0; }
		event Action changed;
		event Action INotifyingAdapter.Changed { add { changed += value; } remove { changed -= value; } }
		public virtual void NotifyDataSetChanged() { changed?.Invoke(); }
		public virtual void NotifyDataSetInvalidated() { changed?.Invoke(); }
	}

	public enum ChoiceMode { None = 0, Single = 1, Multiple = 2, MultipleModal = 3 }
	public enum ScrollState { Idle = 0, TouchScroll = 1, Fling = 2 }

	public abstract class AdapterView : ViewGroup
	{
		public const int InvalidPosition = -1;
		public const long InvalidRowId = long.MinValue;

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
			public AdapterView Parent { get; private set; }
			public View View { get; private set; }
			public int Position { get; private set; }
			public long Id { get; private set; }
		}
		public class ItemLongClickEventArgs : EventArgs
		{
			public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) { Handled = handled; Parent = parent; View = view; Position = position; Id = id; }
			public bool Handled { get; set; }
			public AdapterView Parent { get; private set; }
			public View View { get; private set; }
			public int Position { get; private set; }
			public long Id { get; private set; }
		}
		public class ItemSelectedEventArgs : EventArgs
		{
			public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
			public AdapterView Parent { get; private set; }
			public View View { get; private set; }
			public int Position { get; private set; }
			public long Id { get; private set; }
		}
		public class NothingSelectedEventArgs : EventArgs
		{
			public NothingSelectedEventArgs(AdapterView parent) { Parent = parent; }
			public AdapterView Parent { get; private set; }
		}
		public interface IOnItemClickListener { void OnItemClick(AdapterView parent, View view, int position, long id); }
		public interface IOnItemLongClickListener { bool OnItemLongClick(AdapterView parent, View view, int position, long id); }
		public interface IOnItemSelectedListener { void OnItemSelected(AdapterView parent, View view, int position, long id); void OnNothingSelected(AdapterView parent); }

		protected AdapterView(Context context) : base(context) { }
		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public event EventHandler<ItemClickEventArgs> ItemClick;
		public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
		public event EventHandler<ItemSelectedEventArgs> ItemSelected;
		public event EventHandler<NothingSelectedEventArgs> NothingSelected;
		public IOnItemClickListener OnItemClickListener { get; set; }
		public IOnItemLongClickListener OnItemLongClickListener { get; set; }
		public IOnItemSelectedListener OnItemSelectedListener { get; set; }

		internal abstract IAdapter RawAdapter { get; }
		public int Count { get { return RawAdapter == null ? 0 : RawAdapter.Count; } }
		public Java.Lang.Object GetItemAtPosition(int position) { return RawAdapter == null || position < 0 ? null : RawAdapter.GetItem(position); }
		public long GetItemIdAtPosition(int position) { return RawAdapter == null || position < 0 ? InvalidRowId : RawAdapter.GetItemId(position); }
		public View EmptyView { get; set; }

		public virtual bool PerformItemClick(View view, int position, long id)
		{
			bool done = false;
			if (OnItemClickListener != null) { OnItemClickListener.OnItemClick(this, view, position, id); done = true; }
			if (ItemClick != null) { ItemClick(this, new ItemClickEventArgs(this, view, position, id)); done = true; }
			return done;
		}
		internal bool PerformItemLongClick(View view, int position, long id)
		{
			if (OnItemLongClickListener != null && OnItemLongClickListener.OnItemLongClick(this, view, position, id)) return true;
			if (ItemLongClick == null) return false;
			var a = new ItemLongClickEventArgs(true, this, view, position, id);
			ItemLongClick(this, a);
			return a.Handled;
		}
		internal bool HasItemLongClick { get { return ItemLongClick != null || OnItemLongClickListener != null; } }
		internal void FireItemSelected(View view, int position, long id)
		{
			OnItemSelectedListener?.OnItemSelected(this, view, position, id);
			ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, id));
		}

		int selection = InvalidPosition;
		public virtual int SelectedItemPosition { get { return selection; } }
		public long SelectedItemId { get { return GetItemIdAtPosition(selection); } }
		public Java.Lang.Object SelectedItem { get { return GetItemAtPosition(selection); } }
		public View SelectedView { get { return selection < 0 ? null : GetChildAt(selection); } }
		public virtual void SetSelection(int position)
		{
			if (position == selection || position < 0 || position >= Count) { selection = position; return; }
			selection = position;
			FireItemSelected(GetChildAt(position), position, GetItemIdAtPosition(position));
		}
	}

	public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
	{
		protected AdapterView(Context context) : base(context) { }
		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public abstract T Adapter { get; set; }
		internal override IAdapter RawAdapter { get { return Adapter; } }
	}

	public abstract class AbsListView : AdapterView<IListAdapter>
	{
		public class ScrollStateChangedEventArgs : EventArgs
		{
			public ScrollStateChangedEventArgs(AbsListView view, ScrollState scrollState) { View = view; ScrollState = scrollState; }
			public AbsListView View { get; private set; }
			public ScrollState ScrollState { get; private set; }
		}
		public class ScrollEventArgs : EventArgs
		{
			public ScrollEventArgs(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount) { View = view; FirstVisibleItem = firstVisibleItem; VisibleItemCount = visibleItemCount; TotalItemCount = totalItemCount; }
			public AbsListView View { get; private set; }
			public int FirstVisibleItem { get; private set; }
			public int VisibleItemCount { get; private set; }
			public int TotalItemCount { get; private set; }
		}

		protected AbsListView(Context context) : base(context) { }
		protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;
		public event EventHandler<ScrollEventArgs> Scroll;

		IListAdapter adapter;
		public override IListAdapter Adapter
		{
			get { return adapter; }
			set
			{
				if (adapter is INotifyingAdapter old) old.Changed -= Rebuild;
				adapter = value;
				if (adapter is INotifyingAdapter n) n.Changed += Rebuild;
				ScrollY = 0;
				Rebuild();
			}
		}

		public bool FastScrollEnabled { get; set; }
		public bool SmoothScrollbarEnabled { get; set; } = true;
		public bool ScrollingCacheEnabled { get; set; }
		public bool TextFilterEnabled { get; set; }
		public bool StackFromBottom { get; set; }
		public Color CacheColorHint { get; set; }
		public Drawable Selector { get; set; }
		public ChoiceMode ChoiceMode { get; set; }
		public void SetCacheColorHint(Color color) { CacheColorHint = color; }
		/// <summary>
		/// These setters only store a value or do nothing, where Android uses the selector, the
		/// checked state and deferred notification. Because SetItemChecked keeps no checked state
		/// here, ChoiceMode has no effect.
		/// </summary>
		public void SetDrawSelectorOnTop(bool onTop) { }
		public void SetSelector(int resID) { }
		public void SetSelector(Drawable sel) { Selector = sel; }
		public void SetItemChecked(int position, bool value) { }
		public void DeferNotifyDataSetChanged() { }
		public void InvalidateViews() { Rebuild(); }

		/// <summary>Recreates all rows from the adapter (rows are the children).</summary>
		internal virtual void Rebuild()
		{
			// Android creates only the visible rows and recycles them through convertView. This
			// stub creates every row at once with a null convertView, so GetView runs Count times
			// on each rebuild.
			RemoveAllViews();
			if (adapter == null) return;
			for (int i = 0; i < adapter.Count; i++)
			{
				var row = adapter.GetView(i, null, this);
				if (row == null) continue;
				if (row.Parent is ViewGroup p) p.RemoveView(row);
				AddRow(row, i);
			}
			ScrollTo(ScrollX, ScrollY);
		}
		internal void AddRow(View row, object tag)
		{
			var lp = row.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			rowInfo[row] = tag;
			AddView(row, lp);
		}
		internal readonly Dictionary<View, object> rowInfo = new Dictionary<View, object>();
		public override void OnViewRemoved(View child) { rowInfo.Remove(child); }

		public int DividerHeight { get; set; } = 1;
		public Drawable Divider { get; set; }
		internal virtual int Columns { get { return 1; } }
		internal virtual int HSpacing { get { return 0; } }
		internal virtual int VSpacing { get { return DividerHeight; } }

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			int w = View.MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Unspecified ? (int)(Android.Host.AndroidHost.DisplayWidth) : View.MeasureSpec.GetSize(widthMeasureSpec);
			int cols = Math.Max(1, Columns);
			int cw = (w - PaddingLeft - PaddingRight - (cols - 1) * HSpacing) / cols;
			int total = 0, rowH = 0, maxW = 0;
			for (int i = 0; i < ChildCount; i++)
			{
				var c = GetChildAt(i);
				if (c.Visibility == ViewStates.Gone) continue;
				var lp = c.LayoutParameters;
				int ws = lp.Width >= 0 && cols == 1 ? View.MeasureSpec.MakeMeasureSpec(lp.Width, MeasureSpecMode.Exactly) : View.MeasureSpec.MakeMeasureSpec(Math.Max(0, cw), MeasureSpecMode.Exactly);
				int hs = lp.Height >= 0 ? View.MeasureSpec.MakeMeasureSpec(lp.Height, MeasureSpecMode.Exactly) : View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				c.Measure(ws, hs);
				maxW = Math.Max(maxW, c.MeasuredWidth);
				rowH = Math.Max(rowH, c.MeasuredHeight);
				if ((i + 1) % cols == 0 || i == ChildCount - 1) { total += rowH + VSpacing; rowH = 0; }
			}
			contentHeight = total + PaddingTop + PaddingBottom;
			SetMeasuredDimension(ResolveSize(Math.Max(maxW + PaddingLeft + PaddingRight, SuggestedMinimumWidth), widthMeasureSpec), ResolveSize(Math.Max(contentHeight, SuggestedMinimumHeight), heightMeasureSpec));
		}
		int contentHeight;

		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			int cols = Math.Max(1, Columns);
			int cw = (r - l - PaddingLeft - PaddingRight - (cols - 1) * HSpacing) / cols;
			int y = PaddingTop, rowH = 0, col = 0;
			for (int i = 0; i < ChildCount; i++)
			{
				var c = GetChildAt(i);
				if (c.Visibility == ViewStates.Gone) continue;
				int x = PaddingLeft + col * (cw + HSpacing);
				c.Layout(x, y, x + c.MeasuredWidth, y + c.MeasuredHeight);
				rowH = Math.Max(rowH, c.MeasuredHeight);
				if (++col == cols || i == ChildCount - 1) { y += rowH + VSpacing; rowH = 0; col = 0; }
			}
			ScrollTo(ScrollX, ScrollY);
		}

		public override void ScrollTo(int x, int y) { base.ScrollTo(0, Math.Max(0, Math.Min(y, contentHeight - Height))); }
		/// <summary>
		/// Android animates this and scrolls only as far as needed to bring the row into view. This
		/// stub jumps at once and puts the row at the top.
		/// </summary>
		public void SmoothScrollToPosition(int position) { SetSelectionFromTop(position, 0); }
		public void SetSelectionFromTop(int position, int y) { var c = GetChildAt(position); if (c != null) ScrollTo(0, c.Top - y); }
		public override void SetSelection(int position) { SetSelectionFromTop(position, 0); base.SetSelection(position); }
		public int FirstVisiblePosition
		{
			get { for (int i = 0; i < ChildCount; i++) if (GetChildAt(i).Bottom > ScrollY) return i; return 0; }
		}
		public int LastVisiblePosition
		{
			get { int last = -1; for (int i = 0; i < ChildCount; i++) if (GetChildAt(i).Top < ScrollY + Height) last = i; return last; }
		}

		// Touch: drag scrolls, a tap clicks the row under the finger, a long press long-clicks it.
		float downY, lastY;
		long downTime;
		bool dragging;
		public override bool OnInterceptTouchEvent(MotionEvent ev)
		{
			if (ev.ActionMasked == MotionEventActions.Down) { downY = lastY = ev.RawY; downTime = ev.EventTime; dragging = false; }
			else if (ev.ActionMasked == MotionEventActions.Move && Math.Abs(ev.RawY - downY) > 16) dragging = true;
			return dragging;
		}
		public override bool OnTouchEvent(MotionEvent e)
		{
			switch (e.ActionMasked)
			{
				case MotionEventActions.Down: downY = lastY = e.RawY; downTime = e.EventTime; dragging = false; break;
				case MotionEventActions.Move:
					if (!dragging && Math.Abs(e.RawY - downY) > 16) { dragging = true; ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(this, ScrollState.TouchScroll)); }
					if (dragging)
					{
						ScrollBy(0, (int)(lastY - e.RawY));
						Scroll?.Invoke(this, new ScrollEventArgs(this, FirstVisiblePosition, LastVisiblePosition - FirstVisiblePosition + 1, Count));
					}
					lastY = e.RawY;
					break;
				case MotionEventActions.Up:
					// There is no fling in this stub: the state goes straight from TouchScroll to
					// Idle, where Android may report Fling first.
					if (dragging) { dragging = false; ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(this, ScrollState.Idle)); break; }
					var row = RowAt(e.GetX(), e.GetY());
					if (row != null) OnRowTapped(row, e.EventTime - downTime >= View.LongPressTimeout);
					break;
				case MotionEventActions.Cancel: dragging = false; break;
			}
			return true;
		}
		internal View RowAt(float x, float y)
		{
			for (int i = ChildCount - 1; i >= 0; i--)
			{
				var c = GetChildAt(i);
				if (c.Visibility == ViewStates.Visible && x + ScrollX >= c.Left && x + ScrollX < c.Right && y + ScrollY >= c.Top && y + ScrollY < c.Bottom) return c;
			}
			return null;
		}
		internal virtual void OnRowTapped(View row, bool longPress)
		{
			int pos = IndexOfChild(row);
			if (adapter != null && !adapter.IsEnabled(pos)) return;
			long id = adapter == null ? pos : adapter.GetItemId(pos);
			if (longPress && HasItemLongClick && PerformItemLongClick(row, pos, id)) return;
			PerformItemClick(row, pos, id);
		}
	}

	public class ListView : AbsListView
	{
		public ListView(Context context) : base(context) { }
		public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
		public bool ItemsCanFocus { get; set; }
		public bool HeaderDividersEnabled { get; set; }
		public bool FooterDividersEnabled { get; set; }
		/// <summary>
		/// This is fixed at zero because the stub has no header views, whereas Android counts the
		/// headers added to the list.
		/// </summary>
		public int HeaderViewsCount { get { return 0; } }
		public void SetAdapter(IListAdapter adapter) { Adapter = adapter; }
	}

	public enum StretchMode { NoStretch = 0, StretchSpacing = 1, StretchColumnWidth = 2, StretchSpacingUniform = 3 }

	public class GridView : AbsListView
	{
		public const int AutoFit = -1;
		public GridView(Context context) : base(context) { }
		public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public GridView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
		int numColumns = AutoFit, columnWidth, hSpacing, vSpacing;
		public int NumColumns { get { return Columns; } }
		public void SetNumColumns(int numColumns) { this.numColumns = numColumns; RequestLayout(); }
		public void SetColumnWidth(int columnWidth) { this.columnWidth = columnWidth; RequestLayout(); }
		public void SetHorizontalSpacing(int horizontalSpacing) { hSpacing = horizontalSpacing; RequestLayout(); }
		public void SetVerticalSpacing(int verticalSpacing) { vSpacing = verticalSpacing; RequestLayout(); }
		/// <summary>
		/// StretchMode and Gravity are only stored, and the measure and layout code never reads
		/// them. Android uses both to size and place the columns.
		/// </summary>
		public StretchMode StretchMode { get; set; } = StretchMode.StretchColumnWidth;
		public GravityFlags Gravity { get; set; }
		public void SetGravity(GravityFlags g) { Gravity = g; }
		internal override int Columns
		{
			get
			{
				if (numColumns > 0) return numColumns;
				if (columnWidth <= 0) return 1;
				if (autoCols > 0) return autoCols;
				int w = Width > 0 ? Width : Android.Host.AndroidHost.DisplayWidth;
				return Math.Max(1, (w - PaddingLeft - PaddingRight + hSpacing) / (columnWidth + hSpacing));
			}
		}
		internal override int HSpacing { get { return hSpacing; } }
		internal override int VSpacing { get { return vSpacing; } }
		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			if (numColumns == AutoFit && columnWidth > 0 && View.MeasureSpec.GetMode(widthMeasureSpec) != MeasureSpecMode.Unspecified)
				autoCols = Math.Max(1, (View.MeasureSpec.GetSize(widthMeasureSpec) - PaddingLeft - PaddingRight + hSpacing) / (columnWidth + hSpacing));
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
		}
		int autoCols;
	}

	/// <summary>Groups and, for expanded groups, their children as rows.</summary>
	public class ExpandableListView : ListView
	{
		public class ChildClickEventArgs : EventArgs
		{
			public ChildClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id)
			{ Handled = handled; Parent = parent; ClickedView = clickedView; GroupPosition = groupPosition; ChildPosition = childPosition; Id = id; }
			public bool Handled { get; set; }
			public ExpandableListView Parent { get; private set; }
			public View ClickedView { get; private set; }
			public int GroupPosition { get; private set; }
			public int ChildPosition { get; private set; }
			public long Id { get; private set; }
		}
		public class GroupClickEventArgs : EventArgs
		{
			public GroupClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, long id)
			{ Handled = handled; Parent = parent; ClickedView = clickedView; GroupPosition = groupPosition; Id = id; }
			public bool Handled { get; set; }
			public ExpandableListView Parent { get; private set; }
			public View ClickedView { get; private set; }
			public int GroupPosition { get; private set; }
			public long Id { get; private set; }
		}
		public class GroupExpandEventArgs : EventArgs
		{
			public GroupExpandEventArgs(int groupPosition) { GroupPosition = groupPosition; }
			public int GroupPosition { get; private set; }
		}
		public class GroupCollapseEventArgs : EventArgs
		{
			public GroupCollapseEventArgs(int groupPosition) { GroupPosition = groupPosition; }
			public int GroupPosition { get; private set; }
		}

		public const int PackedPositionTypeGroup = 0, PackedPositionTypeChild = 1, PackedPositionTypeNull = 2;
		public const long PackedPositionValueNull = 4294967295L;

		public ExpandableListView(Context context) : base(context) { }
		public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ExpandableListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

		public event EventHandler<ChildClickEventArgs> ChildClick;
		public event EventHandler<GroupClickEventArgs> GroupClick;
		public event EventHandler<GroupExpandEventArgs> GroupExpand;
		public event EventHandler<GroupCollapseEventArgs> GroupCollapse;

		IExpandableListAdapter expandableAdapter;
		readonly HashSet<int> expanded = new HashSet<int>();
		public IExpandableListAdapter ExpandableListAdapter { get { return expandableAdapter; } }
		public void SetAdapter(IExpandableListAdapter adapter)
		{
			if (expandableAdapter is INotifyingAdapter old) old.Changed -= Rebuild;
			expandableAdapter = adapter;
			if (adapter is INotifyingAdapter n) n.Changed += Rebuild;
			expanded.Clear();
			ScrollY = 0;
			Rebuild();
		}
		/// <summary>
		/// Android draws the group and child indicators and the child divider, but here these calls
		/// do nothing.
		/// </summary>
		public void SetGroupIndicator(Drawable groupIndicator) { }
		public void SetChildIndicator(Drawable childIndicator) { }
		public void SetChildDivider(Drawable childDivider) { }

		struct Pos { public int Group, Child; }

		internal override void Rebuild()
		{
			if (expandableAdapter == null) { base.Rebuild(); return; }
			RemoveAllViews();
			for (int g = 0; g < expandableAdapter.GroupCount; g++)
			{
				bool open = expanded.Contains(g);
				var gv = expandableAdapter.GetGroupView(g, open, null, this);
				if (gv != null) { if (gv.Parent is ViewGroup p) p.RemoveView(gv); AddRow(gv, new Pos { Group = g, Child = -1 }); }
				if (!open) continue;
				int n = expandableAdapter.GetChildrenCount(g);
				for (int c = 0; c < n; c++)
				{
					var cv = expandableAdapter.GetChildView(g, c, c == n - 1, null, this);
					if (cv != null) { if (cv.Parent is ViewGroup p) p.RemoveView(cv); AddRow(cv, new Pos { Group = g, Child = c }); }
				}
			}
			ScrollTo(ScrollX, ScrollY);
		}

		public bool IsGroupExpanded(int groupPosition) { return expanded.Contains(groupPosition); }
		public bool ExpandGroup(int groupPosition) { return ExpandGroup(groupPosition, false); }
		public bool ExpandGroup(int groupPosition, bool animate)
		{
			if (!expanded.Add(groupPosition)) return false;
			expandableAdapter?.OnGroupExpanded(groupPosition);
			GroupExpand?.Invoke(this, new GroupExpandEventArgs(groupPosition));
			Rebuild();
			return true;
		}
		public bool CollapseGroup(int groupPosition)
		{
			if (!expanded.Remove(groupPosition)) return false;
			expandableAdapter?.OnGroupCollapsed(groupPosition);
			GroupCollapse?.Invoke(this, new GroupCollapseEventArgs(groupPosition));
			Rebuild();
			return true;
		}

		public static long GetPackedPositionForChild(int groupPosition, int childPosition) { return unchecked((long)0x8000000000000000UL) | ((long)(groupPosition & 0x7FFFFFFF) << 32) | (uint)childPosition; }
		public static long GetPackedPositionForGroup(int groupPosition) { return (long)(groupPosition & 0x7FFFFFFF) << 32 | 0xFFFFFFFFL; }
		public static int GetPackedPositionType(long packedPosition)
		{
			if (packedPosition == PackedPositionValueNull) return PackedPositionTypeNull;
			return (packedPosition & unchecked((long)0x8000000000000000UL)) != 0 ? PackedPositionTypeChild : PackedPositionTypeGroup;
		}
		public static int GetPackedPositionGroup(long packedPosition) { return (int)((packedPosition >> 32) & 0x7FFFFFFF); }
		public static int GetPackedPositionChild(long packedPosition) { return GetPackedPositionType(packedPosition) == PackedPositionTypeChild ? (int)(packedPosition & 0xFFFFFFFF) : -1; }
		public long GetExpandableListPosition(int flatListPosition)
		{
			var row = GetChildAt(flatListPosition);
			if (row == null || !rowInfo.TryGetValue(row, out var o) || !(o is Pos p)) return PackedPositionValueNull;
			return p.Child < 0 ? GetPackedPositionForGroup(p.Group) : GetPackedPositionForChild(p.Group, p.Child);
		}
		public int GetFlatListPosition(long packedPosition)
		{
			for (int i = 0; i < ChildCount; i++) if (GetExpandableListPosition(i) == packedPosition) return i;
			return -1;
		}

		internal override void OnRowTapped(View row, bool longPress)
		{
			if (expandableAdapter == null || !rowInfo.TryGetValue(row, out var o) || !(o is Pos p)) { base.OnRowTapped(row, longPress); return; }
			int flat = IndexOfChild(row);
			if (longPress && HasItemLongClick)
			{
				long packed = p.Child < 0 ? GetPackedPositionForGroup(p.Group) : GetPackedPositionForChild(p.Group, p.Child);
				if (PerformItemLongClick(row, flat, packed)) return;
			}
			if (p.Child < 0)
			{
				if (GroupClick != null)
				{
					var a = new GroupClickEventArgs(true, this, row, p.Group, expandableAdapter.GetGroupId(p.Group));
					GroupClick(this, a);
					if (a.Handled) return;
				}
				if (IsGroupExpanded(p.Group)) CollapseGroup(p.Group); else ExpandGroup(p.Group);
				return;
			}
			if (ChildClick != null)
			{
				var a = new ChildClickEventArgs(true, this, row, p.Group, p.Child, expandableAdapter.GetChildId(p.Group, p.Child));
				ChildClick(this, a);
				if (a.Handled) return;
			}
			PerformItemClick(row, flat, expandableAdapter.GetChildId(p.Group, p.Child));
		}
	}

	public class Spinner : AbsListView
	{
		public Spinner(Context context) : base(context) { }
		public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public string Prompt { get; set; }
		public void SetSelection(int position, bool animate) { SetSelection(position); }
		public override void SetSelection(int position) { base.SetSelection(position); RequestLayout(); Invalidate(); }
		// Shows only the selected row; a tap on it selects the next entry (the host may call SetSelection directly).
		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
			var c = GetChildAt(Math.Max(0, SelectedItemPosition));
			SetMeasuredDimension(MeasuredWidth, ResolveSize(c == null ? 0 : c.MeasuredHeight, heightMeasureSpec));
		}
		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			for (int i = 0; i < ChildCount; i++)
			{
				var c = GetChildAt(i);
				c.Visibility = i == Math.Max(0, SelectedItemPosition) ? ViewStates.Visible : ViewStates.Invisible;
				c.Layout(0, 0, c.MeasuredWidth, c.MeasuredHeight);
			}
		}
		internal override void OnRowTapped(View row, bool longPress) { if (Count > 0) SetSelection((Math.Max(0, SelectedItemPosition) + 1) % Count); }
	}
}
