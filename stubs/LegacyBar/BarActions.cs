// Stand-in of the LegacyBar library: LegacyBar.Library.BarActions (the actions a bar shows).
using Android.App;
using Android.Views;

namespace LegacyBar.Library.BarActions
{
	public enum ActionType { None, IfRoom, Always, Never }

	public abstract class LegacyBarAction
	{
		public int Drawable { get; set; }
		public ActionType ActionType { get; set; }
		public int MenuItemId { get; protected set; }
		public string Title { get; protected set; }
		public abstract void PerformAction(View view);
	}

	/// <summary>An action that stands for an options menu item: a tap reaches the activity's OnOptionsItemSelected.</summary>
	public class MenuItemLegacyBarAction : LegacyBarAction
	{
		readonly Activity activity;

		public MenuItemLegacyBarAction(Activity activity, int menuId, int drawable, int titleResId)
		{
			this.activity = activity;
			MenuItemId = menuId;
			Drawable = drawable;
			try { Title = activity.Resources.GetString(titleResId); } catch { Title = null; }
		}

		public override void PerformAction(View view)
		{
			activity.OnOptionsItemSelected(new MenuImpl(activity).Add(0, MenuItemId, 0, Title));
		}
	}
}
