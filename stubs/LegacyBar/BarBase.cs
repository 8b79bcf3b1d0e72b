// Stand-in of the LegacyBar library: LegacyBar.Library.BarBase (the activity base and themes).
using Android.App;

namespace LegacyBar.Library.BarBase
{
	public static class LegacyBarTheme
	{
		public const int HOLO_LEGACYBAR_THEME = 0;
		public const int LIGHT_LEGACYBAR_THEME = 1;
		public const int DARK_LEGACYBAR_THEME = 2;
	}

	public class LegacyBarActivity : Activity
	{
		public LegacyBar.Library.Bar.LegacyBar LegacyBar { get; set; }
		public int MenuId { get; set; }
	}
}
