// Stand-in of the Android platform: android.view.Menu, MenuItem, SubMenu and MenuInflater.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Host;

namespace Android.Views
{
	/// <summary>
	/// Menu, item and submenu classes keep their items in plain lists, and MenuInflater fills them
	/// from a menu XML file read from the host's resource folder.
	/// </summary>
	[Flags]
	public enum ShowAsAction { Never = 0, IfRoom = 1, Always = 2, WithText = 4, CollapseActionView = 8 }

	public interface IMenu
	{
		IMenuItem Add(string title);
		IMenuItem Add(int groupId, int itemId, int order, string title);
		IMenuItem Add(int groupId, int itemId, int order, int titleRes);
		ISubMenu AddSubMenu(string title);
		ISubMenu AddSubMenu(int groupId, int itemId, int order, string title);
		IMenuItem FindItem(int id);
		IMenuItem GetItem(int index);
		int Size();
		bool HasVisibleItems { get; }
		void Clear();
		void RemoveItem(int id);
		void RemoveGroup(int groupId);
		void SetGroupVisible(int group, bool visible);
		void SetGroupEnabled(int group, bool enabled);
		void Close();
		bool PerformIdentifierAction(int id, int flags);
	}

	public interface ISubMenu : IMenu
	{
		IMenuItem Item { get; }
		ISubMenu SetHeaderTitle(string title);
		ISubMenu SetIcon(int iconRes);
	}

	public interface IMenuItem
	{
		int ItemId { get; }
		int GroupId { get; }
		int Order { get; }
		Java.Lang.ICharSequence TitleFormatted { get; }
		Java.Lang.ICharSequence TitleCondensedFormatted { get; }
		Drawable Icon { get; }
		bool IsVisible { get; }
		bool IsEnabled { get; }
		bool IsChecked { get; }
		bool IsCheckable { get; }
		bool HasSubMenu { get; }
		ISubMenu SubMenu { get; }
		IMenuItem SetTitle(string title);
		IMenuItem SetTitle(int title);
		IMenuItem SetTitle(Java.Lang.ICharSequence title);
		IMenuItem SetIcon(int iconRes);
		IMenuItem SetIcon(Drawable icon);
		IMenuItem SetVisible(bool visible);
		IMenuItem SetEnabled(bool enabled);
		IMenuItem SetChecked(bool @checked);
		IMenuItem SetCheckable(bool checkable);
		void SetShowAsAction(ShowAsAction actionEnum);
		IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum);
		IMenuItem SetActionView(View view);
		View ActionView { get; }
	}

	/// <summary>The plain menu the Activity creates and hands to OnCreateOptionsMenu.</summary>
	public class MenuImpl : Java.Lang.Object, IMenu
	{
		internal readonly List<MenuItemImpl> items = new List<MenuItemImpl>();
		public MenuImpl(Context context) { Context = context; }
		public Context Context { get; private set; }
		public IReadOnlyList<MenuItemImpl> Items { get { return items; } }

		public IMenuItem Add(string title) { return Add(0, 0, 0, title); }
		public IMenuItem Add(int groupId, int itemId, int order, string title)
		{
			var item = new MenuItemImpl(this, groupId, itemId, order, title);
			// New items are appended in call order, and GetItem indexes by that order; the order
			// argument is only stored, unlike Android, which sorts items by it.
			items.Add(item);
			return item;
		}
		public IMenuItem Add(int groupId, int itemId, int order, int titleRes) { return Add(groupId, itemId, order, Context.Resources.GetString(titleRes)); }
		public ISubMenu AddSubMenu(string title) { return AddSubMenu(0, 0, 0, title); }
		public ISubMenu AddSubMenu(int groupId, int itemId, int order, string title)
		{
			var item = (MenuItemImpl)Add(groupId, itemId, order, title);
			item.sub = new SubMenuImpl(Context, item);
			return item.sub;
		}
		public IMenuItem FindItem(int id)
		{
			foreach (var i in items)
			{
				if (i.ItemId == id) return i;
				if (i.sub != null) { var s = i.sub.FindItem(id); if (s != null) return s; }
			}
			return null;
		}
		public IMenuItem GetItem(int index) { return items[index]; }
		public int Size() { return items.Count; }
		public bool HasVisibleItems { get { foreach (var i in items) if (i.IsVisible) return true; return false; } }
		public void Clear() { items.Clear(); }
		/// <summary>
		/// Every item with the id is removed, so RemoveItem(0) drops all items added without an id;
		/// Android removes only the first match.
		/// </summary>
		public void RemoveItem(int id) { items.RemoveAll(i => i.ItemId == id); }
		public void RemoveGroup(int groupId) { items.RemoveAll(i => i.GroupId == groupId); }
		public void SetGroupVisible(int group, bool visible) { foreach (var i in items) if (i.GroupId == group) i.SetVisible(visible); }
		public void SetGroupEnabled(int group, bool enabled) { foreach (var i in items) if (i.GroupId == group) i.SetEnabled(enabled); }
		public void Close() { }
		/// <summary>Selects the item as a user would: the Activity's item handler, if set, gets it.</summary>
		public Func<IMenuItem, bool> OnItemSelected;
		public bool PerformIdentifierAction(int id, int flags)
		{
			var item = FindItem(id);
			// Only the OnItemSelected callback is tried and the flags are ignored; a disabled item
			// is still passed on, whereas Android returns false for it.
			return item != null && OnItemSelected != null && OnItemSelected(item);
		}
	}

	public class SubMenuImpl : MenuImpl, ISubMenu
	{
		public SubMenuImpl(Context context, IMenuItem item) : base(context) { Item = item; }
		public IMenuItem Item { get; private set; }
		/// <summary>
		/// The header title is ignored here; Android sets it.
		/// </summary>
		public ISubMenu SetHeaderTitle(string title) { return this; }
		public ISubMenu SetIcon(int iconRes) { Item.SetIcon(iconRes); return this; }
	}

	public class MenuItemImpl : Java.Lang.Object, IMenuItem
	{
		readonly MenuImpl menu;
		internal SubMenuImpl sub;
		public MenuItemImpl(MenuImpl menu, int groupId, int itemId, int order, string title)
		{
			this.menu = menu; GroupId = groupId; ItemId = itemId; Order = order; Title = title;
		}
		public int ItemId { get; private set; }
		public int GroupId { get; private set; }
		public int Order { get; private set; }
		public string Title { get; private set; }
		public Java.Lang.ICharSequence TitleFormatted { get { return Title == null ? null : new Java.Lang.String(Title); } }
		public Java.Lang.ICharSequence TitleCondensedFormatted { get { return TitleFormatted; } }
		public Drawable Icon { get; private set; }
		public int IconResource { get; private set; }
		public bool IsVisible { get; private set; } = true;
		public bool IsEnabled { get; private set; } = true;
		public bool IsChecked { get; private set; }
		public bool IsCheckable { get; private set; }
		public bool HasSubMenu { get { return sub != null; } }
		public ISubMenu SubMenu { get { return sub; } }
		public ShowAsAction ShowAsAction { get; private set; }
		public View ActionView { get; private set; }
		public IMenuItem SetTitle(string title) { Title = title; return this; }
		public IMenuItem SetTitle(int title) { Title = menu.Context.Resources.GetString(title); return this; }
		public IMenuItem SetTitle(Java.Lang.ICharSequence title) { Title = title == null ? null : title.ToString(); return this; }
		public IMenuItem SetIcon(int iconRes)
		{
			IconResource = iconRes;
			Icon = iconRes == 0 || menu.Context == null ? null : menu.Context.Resources.GetDrawable(iconRes);
			return this;
		}
		public IMenuItem SetIcon(Drawable icon) { Icon = icon; return this; }
		public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
		public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
		public IMenuItem SetChecked(bool @checked) { IsChecked = @checked; return this; }
		public IMenuItem SetCheckable(bool checkable) { IsCheckable = checkable; return this; }
		public void SetShowAsAction(ShowAsAction actionEnum) { ShowAsAction = actionEnum; }
		public IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum) { ShowAsAction = actionEnum; return this; }
		public IMenuItem SetActionView(View view) { ActionView = view; return this; }
		public override string ToString() { return Title; }
	}

	public class MenuInflater : Java.Lang.Object
	{
		readonly Context context;
		public MenuInflater(Context context) { this.context = context; }

		/// <summary>Reads Resources/menu/&lt;name&gt;.xml: item ids, titles (literal or @string/), icons, visibility, showAsAction.</summary>
		public void Inflate(int menuRes, IMenu menu)
		{
			var file = AndroidHost.ResourceFile("menu", AndroidHost.ResourceName("Menu", menuRes));
			if (file == null) throw new Java.Lang.RuntimeException("Menu resource not found: " + menuRes);
			AddItems(XDocument.Load(file).Root, menu, 0);
		}

		void AddItems(XElement parent, IMenu menu, int groupId)
		{
			foreach (var el in parent.Elements())
			{
				if (el.Name.LocalName == "group") { AddItems(el, menu, LayoutInflater.IdOf(LayoutInflater.Attr(el, "id"))); continue; }
				// Only group ids and the item's id, orderInCategory, title, icon, visible, enabled
				// and showAsAction are read; the checkable and checked attributes, which Android's
				// inflater applies, are skipped.
				if (el.Name.LocalName != "item") continue;
				int id = LayoutInflater.IdOf(LayoutInflater.Attr(el, "id"));
				int order = int.TryParse(LayoutInflater.Attr(el, "orderInCategory"), out var o) ? o : 0;
				string title = LayoutInflater.ResolveString(context, LayoutInflater.Attr(el, "title"));
				var subEl = el.Element("menu");
				IMenuItem item;
				if (subEl != null) { var sm = menu.AddSubMenu(groupId, id, order, title); AddItems(subEl, sm, 0); item = sm.Item; }
				else item = menu.Add(groupId, id, order, title);
				var icon = LayoutInflater.Attr(el, "icon");
				if (icon != null && icon.StartsWith("@")) { int r = LayoutInflater.ResId(icon); if (r != 0) item.SetIcon(r); }
				if (LayoutInflater.Attr(el, "visible") == "false") item.SetVisible(false);
				if (LayoutInflater.Attr(el, "enabled") == "false") item.SetEnabled(false);
				var show = LayoutInflater.Attr(el, "showAsAction");
				if (show != null)
				{
					ShowAsAction s = ShowAsAction.Never;
					foreach (var part in show.Split('|'))
						switch (part.Trim())
						{
							case "ifRoom": s |= ShowAsAction.IfRoom; break;
							case "always": s |= ShowAsAction.Always; break;
							case "withText": s |= ShowAsAction.WithText; break;
							case "collapseActionView": s |= ShowAsAction.CollapseActionView; break;
						}
					item.SetShowAsAction(s);
				}
			}
		}
	}
}
