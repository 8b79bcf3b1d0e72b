// Stand-in of Android.Dialog (MonoDroid.Dialog): DialogAdapter, the list adapter over a RootElement's sections.
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Dialog
{
	/// <summary>Rows: for each section its header (when it has a caption), then its elements.</summary>
	public class DialogAdapter : BaseAdapter
	{
		readonly Context context;

		public DialogAdapter(Context context, RootElement root) : this(context, root, null) { }
		public DialogAdapter(Context context, RootElement root, ListView listView)
		{
			this.context = context;
			Root = root;
			if (listView != null) Hook(listView);
		}

		readonly System.Collections.Generic.HashSet<AdapterView> lists = new System.Collections.Generic.HashSet<AdapterView>();

		/// <summary>A tap on a row of a list showing this adapter selects that row's element.</summary>
		void Hook(AdapterView list)
		{
			if (!lists.Add(list)) return;
			list.ItemClick += (s, e) =>
			{
				var el = list is AbsListView a && a.Adapter == this ? ElementAtIndex(e.Position) : null;
				if (el != null) el.Selected();
			};
		}

		public RootElement Root { get; private set; }

		public override int Count
		{
			get
			{
				int n = 0;
				foreach (var s in Root.Sections) n += (string.IsNullOrEmpty(s.Caption) ? 0 : 1) + s.Count;
				return n;
			}
		}

		public Element ElementAtIndex(int position)
		{
			foreach (var s in Root.Sections)
			{
				if (!string.IsNullOrEmpty(s.Caption) && position-- == 0) return s;
				if (position < s.Count) return s[position];
				position -= s.Count;
			}
			return null;
		}

		public override Java.Lang.Object GetItem(int position) { return ElementAtIndex(position); }
		public override long GetItemId(int position) { return position; }
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			if (parent is AdapterView list) Hook(list);
			return ElementAtIndex(position).GetView(context, convertView, parent);
		}
	}
}
