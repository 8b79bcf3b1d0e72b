// Stand-in of the LegacyBar library: LegacyBar.Library.Bar.LegacyBar, the action bar view.
// One row: the home logo, the title, the drop-down, a button per action (its text is the action's title, its
// background the action's icon) and the overflow button ("..."); the drop-down and the overflow open a list in a PopupWindow.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using LegacyBar.Library.BarActions;
using LegacyBar.Library.BarBase;

namespace LegacyBar.Library.Bar
{
	public class LegacyBar : LinearLayout
	{
		readonly ImageView home;
		readonly TextView title, dropDown;
		readonly LinearLayout actionRow;
		readonly Button overflow;
		readonly List<KeyValuePair<LegacyBarAction, Button>> actions = new List<KeyValuePair<LegacyBarAction, Button>>();
		readonly List<LegacyBarAction> overflowActions = new List<LegacyBarAction>();
		LegacyBarAction homeAction;
		bool homeEnabled;
		string[] dropDownItems;
		EventHandler<AdapterView.ItemSelectedEventArgs> dropDownHandler;
		int selected, reported;
		int theme;

		public LegacyBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Orientation = Orientation.Horizontal;
			home = new ImageView(context) { ContentDescription = "Home" };
			home.Click += (s, e) => { if (homeEnabled && homeAction != null) homeAction.PerformAction(home); };
			title = new TextView(context) { TextSize = 18 };
			dropDown = new TextView(context) { TextSize = 18, Visibility = ViewStates.Gone };
			dropDown.Click += (s, e) => ShowList(dropDown, dropDownItems, i => DropDownSelectedItemPosition = i);
			actionRow = new LinearLayout(context) { Orientation = Orientation.Horizontal };
			overflow = new Button(context) { Text = "...", ContentDescription = "More options" };
			overflow.Click += (s, e) => ShowList(overflow, overflowActions.ConvertAll(a => a.Title).ToArray(), i => overflowActions[i].PerformAction(overflow));
			AddView(home, Dp(48), ViewGroup.LayoutParams.MatchParent);
			AddView(title, Dp(220), ViewGroup.LayoutParams.MatchParent);
			AddView(dropDown, Dp(130), ViewGroup.LayoutParams.MatchParent);
			AddView(actionRow, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
			AddView(overflow, Dp(48), ViewGroup.LayoutParams.MatchParent);
			Theme = LegacyBarTheme.HOLO_LEGACYBAR_THEME;
		}

		int Dp(int dp) { return (int)(dp * Resources.DisplayMetrics.Density); }

		public string Title { get { return title.Text; } set { title.Text = value; } }
		public Color TitleColor { set { title.SetTextColor(value); } }
		public bool LightIcons { get; set; }
		public int Theme
		{
			get { return theme; }
			set { theme = value; SetBackgroundColor(value == LegacyBarTheme.DARK_LEGACYBAR_THEME ? Color.Black : value == LegacyBarTheme.LIGHT_LEGACYBAR_THEME ? Color.LightGray : Color.DarkGray); }
		}
		public void SetOverflowIconColor(bool light) { }

		public void SetHomeLogo(int resId) { home.SetImageResource(resId); }
		public void SetHomeAction(LegacyBarAction action) { homeAction = action; homeEnabled = true; }
		public void ClearHomeAction() { homeEnabled = false; }
		public void RestoreHomeAction() { homeEnabled = homeAction != null; }

		public void AddAction(LegacyBarAction action)
		{
			var button = new Button(Context) { Text = action.Title, TextSize = 9 };
			button.SetBackgroundResource(action.Drawable);
			button.Click += (s, e) => action.PerformAction(button);
			actionRow.AddView(button, Dp(56), ViewGroup.LayoutParams.MatchParent);
			actions.Add(new KeyValuePair<LegacyBarAction, Button>(action, button));
		}

		public void AddActionToOverflow(LegacyBarAction action) { overflowActions.Add(action); }
		public void HideOverflow() { overflow.Visibility = ViewStates.Gone; }
		public void ShowOverflow() { overflow.Visibility = ViewStates.Visible; }

		void ForMenuId(int menuId, Action<LegacyBarAction, Button> a)
		{
			foreach (var kv in actions)
				if (kv.Key.MenuItemId == menuId) a(kv.Key, kv.Value);
		}
		public void HideActionAtMenuId(int menuId) { ForMenuId(menuId, (a, b) => b.Visibility = ViewStates.Gone); }
		public void ShowActionAtMenuId(int menuId) { ForMenuId(menuId, (a, b) => b.Visibility = ViewStates.Visible); }
		public void SetActionAtMenuIdIcon(int menuId, int drawable) { ForMenuId(menuId, (a, b) => { a.Drawable = drawable; b.SetBackgroundResource(drawable); }); }

		/// <summary>Shows the items as a drop-down; the handler gets each change of the selected item, as a Spinner's ItemSelected does.</summary>
		public void SetDropDown(Context context, string[] items, EventHandler<AdapterView.ItemSelectedEventArgs> handler)
		{
			dropDownItems = items;
			dropDownHandler = handler;
			selected = reported = 0;
			dropDown.Text = items.Length > 0 ? items[0] : "";
			dropDown.Visibility = ViewStates.Visible;
			Android.Host.AndroidHost.DropDownHandler = n =>
			{
				if (n < 0 || n >= dropDownItems.Length) return false;
				Android.Host.AndroidHost.Post(() => DropDownSelectedItemPosition = n);
				return true;
			};
		}

		/// <summary>As Spinner.SetSelection: the handler runs later on the main thread, once, if the selection then differs from the last one reported.</summary>
		public int DropDownSelectedItemPosition
		{
			get { return selected; }
			set
			{
				selected = value;
				dropDown.Text = dropDownItems[value];
				Android.Host.AndroidHost.Post(() =>
				{
					if (selected == reported) return;
					reported = selected;
					if (dropDownHandler != null) dropDownHandler(this, new AdapterView.ItemSelectedEventArgs(null, dropDown, selected, selected));
				});
			}
		}

		void ShowList(View anchor, string[] items, Action<int> pick)
		{
			if (items == null || items.Length == 0) return;
			var list = new LinearLayout(Context) { Orientation = Orientation.Vertical };
			list.SetBackgroundColor(Color.White);
			var popup = new PopupWindow(list, Dp(240), Dp(48) * items.Length, true);
			for (int i = 0; i < items.Length; i++)
			{
				int n = i;
				var row = new TextView(Context) { Text = items[i], TextSize = 18 };
				row.Click += (s, e) => { popup.Dismiss(); pick(n); };
				list.AddView(row, ViewGroup.LayoutParams.MatchParent, Dp(48));
			}
			popup.ShowAsDropDown(anchor);
		}
	}
}
