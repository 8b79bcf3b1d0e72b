// Resource ids of the app (the R class Xamarin.Android generates from Resources/).
#pragma warning disable 1591
namespace ProLandscapeCompanion.Droid
{
	public partial class Resource
	{
		public partial class Drawable
		{
			public const int AppBackground = 0x7f020000;
			public const int Bigtop = 0x7f020001;
			public const int Edging = 0x7f020002;
			public const int MXLogo = 0x7f020003;
			public const int Paver = 0x7f020004;
			public const int Tree = 0x7f020005;
			public const int arrow = 0x7f020006;
			public const int arrow_bottom = 0x7f020007;
			public const int arrow_left = 0x7f020008;
			public const int arrow_right = 0x7f020009;
			public const int arrow_up = 0x7f02000a;
			public const int background_bottom = 0x7f02000b;
			public const int backtotop_light = 0x7f02000c;
			public const int black_eyed_susan = 0x7f02000d;
			public const int camera_light = 0x7f02000e;
			public const int cancelpattern_light = 0x7f02000f;
			public const int cancelpoint_light = 0x7f020010;
			public const int cancelpointplan_light = 0x7f020011;
			public const int closeshape_light = 0x7f020012;
			public const int copy_light = 0x7f020013;
			public const int delete_light = 0x7f020014;
			public const int deletemode_light = 0x7f020015;
			public const int deleteplan_light = 0x7f020016;
			public const int designsettings_light = 0x7f020017;
			public const int drawmode_off = 0x7f02001a;
			public const int drawmode_on = 0x7f02001b;
			public const int edgingline = 0x7f02001c;
			public const int edit = 0x7f02001d;
			public const int editmode_off = 0x7f02001f;
			public const int editmode_on = 0x7f020020;
			public const int email_light = 0x7f020021;
			public const int estimate2 = 0x7f020022;
			public const int flower_symbol = 0x7f020023;
			public const int getdatabase_light = 0x7f020024;
			public const int googleplaylogo750225 = 0x7f020025;
			public const int help_light = 0x7f020026;
			public const int hide_light = 0x7f020027;
			public const int houseline = 0x7f020028;
			public const int hydrangea_600w = 0x7f020029;
			public const int info = 0x7f02002e;
			public const int landscape_select_bkcolor2_background = 0x7f02002f;
			public const int lock_light = 0x7f020030;
			public const int lockitem_dark = 0x7f020031;
			public const int lockitem_light = 0x7f020032;
			public const int media_light = 0x7f020033;
			public const int new_document_icon = 0x7f020034;
			public const int new_light = 0x7f020035;
			public const int newshape_light = 0x7f020036;
			public const int objectinfo_light = 0x7f020037;
			public const int open = 0x7f020038;
			public const int options_light = 0x7f020039;
			public const int panel_point_down = 0x7f02003a;
			public const int panel_point_left = 0x7f02003b;
			public const int panel_point_right = 0x7f02003c;
			public const int panel_point_up = 0x7f02003d;
			public const int pavingline = 0x7f02003e;
			public const int plan_icon = 0x7f02003f;
			public const int plant = 0x7f020040;
			public const int prolandcontract = 0x7f020041;
			public const int propertyline = 0x7f020042;
			public const int purchase_light = 0x7f020043;
			public const int resetzoom_light = 0x7f020044;
			public const int save = 0x7f020045;
			public const int save_light = 0x7f020046;
			public const int select_light = 0x7f020047;
			public const int serviceberry_generic = 0x7f020048;
			public const int settings = 0x7f020049;
			public const int settings_light = 0x7f02004a;
			public const int share = 0x7f02004b;
			public const int sharedrawing_light = 0x7f02004c;
			public const int shrub_symbol = 0x7f02004d;
			public const int symbolgallery = 0x7f02004e;
			public const int tree_symbol = 0x7f02004f;
			public const int upload = 0x7f020050;
			public const int zoomin_light = 0x7f020051;
		}
		public partial class Id
		{
			public const int action_backtotop_mi = 0x7f080000;
			public const int action_camera_mi = 0x7f080001;
			public const int action_cancelpattern_mi = 0x7f080002;
			public const int action_cancelpoint_mi = 0x7f080003;
			public const int action_cancelpoint_plan_mi = 0x7f080004;
			public const int action_closeshape_mi = 0x7f080005;
			public const int action_copy_mi2 = 0x7f080006;
			public const int action_delete2_mi = 0x7f080007;
			public const int action_delete_mi = 0x7f080008;
			public const int action_deletemode2_mi = 0x7f080009;
			public const int action_deletemode_mi = 0x7f08000a;
			public const int action_deleteplan_mi = 0x7f08000b;
			public const int action_designsettings_mi = 0x7f08000c;
			public const int action_drawmode_mi = 0x7f08000d;
			public const int action_editmode_mi = 0x7f08000e;
			public const int action_getdatabase_mi = 0x7f08000f;
			public const int action_help_active_mi = 0x7f080010;
			public const int action_help_mi = 0x7f080011;
			public const int action_hide_mi = 0x7f080012;
			public const int action_images_mi = 0x7f080013;
			public const int action_instantproposal_mi = 0x7f080014;
			public const int action_lock_background_mi = 0x7f080015;
			public const int action_lock_mi = 0x7f080016;
			public const int action_media_mi = 0x7f080017;
			public const int action_new_mi = 0x7f080018;
			public const int action_newshape_mi = 0x7f080019;
			public const int action_objectinfo_mi = 0x7f08001a;
			public const int action_purchase_mi = 0x7f08001b;
			public const int action_resetzoom_mi = 0x7f08001c;
			public const int action_rotate270_mi = 0x7f08001d;
			public const int action_rotate90_mi = 0x7f08001e;
			public const int action_save_mi = 0x7f08001f;
			public const int action_scissor_mi = 0x7f080020;
			public const int action_select_mi = 0x7f080021;
			public const int action_settings_mi = 0x7f080022;
			public const int action_share_mi = 0x7f080023;
			public const int action_sharedrawing_mi = 0x7f080024;
			public const int action_shareintent_mi = 0x7f080025;
			public const int action_zoomin_mi = 0x7f080026;
			public const int content = 0x7f080027;
			public const int content_view = 0x7f080028;
			public const int dialog_LabelField = 0x7f080029;
			public const int dialog_ValueField = 0x7f08002a;
			public const int elv_Menu = 0x7f08002b;
			public const int exitButton = 0x7f08002c;
			public const int expandableListView = 0x7f08002d;
			public const int fragment = 0x7f08002e;
			public const int grid_view = 0x7f08002f;
			public const int httpcancelButton = 0x7f080030;
			public const int httpexitButton = 0x7f080031;
			public const int httpgrid_view = 0x7f080032;
			public const int httpsearchview = 0x7f080033;
			public const int httptitle_bar = 0x7f080034;
			public const int imgArrow = 0x7f080035;
			public const int iv_arrow = 0x7f080036;
			public const int legacyBar = 0x7f080039;
			public const int main_relative_layout = 0x7f08003c;
			public const int parent = 0x7f08003f;
		}
		public partial class Layout
		{
			public const int Dialog = 0x7f0b0000;
			public const int ExpandableListViewFilterLayout = 0x7f0b0001;
			public const int HttpImageExpandableListViewLayout = 0x7f0b0002;
			public const int HttpImageGridViewLayout = 0x7f0b0003;
			public const int MainLayout = 0x7f0b0004;
			public const int dialogcenter = 0x7f0b0005;
			public const int dialogexit = 0x7f0b0006;
			public const int popover_material = 0x7f0b0007;
		}
		public partial class Menu
		{
			public const int menu_main = 0x7f0c0000;
		}
		public partial class Mipmap
		{
			public const int ic_launcher = 0x7f0d0000;
		}
		public partial class Raw
		{
			public const int Flower = 0x7f0e0000;
			public const int Shrub = 0x7f0e0001;
			public const int Tree = 0x7f0e0002;
			public const int default_flower = 0x7f0e0003;
			public const int default_shrub = 0x7f0e0004;
			public const int default_tree = 0x7f0e0005;
			public const int flower = 0x7f0e0006;
			public const int flower_3 = 0x7f0e0007;
			public const int shrub = 0x7f0e0008;
			public const int shrub_2 = 0x7f0e0009;
			public const int tree = 0x7f0e000a;
			public const int tree_1 = 0x7f0e000b;
		}
		public partial class Style
		{
			public const int Theme_Splash = 0x7f0f0118;
			public const int ThemeDeviceDefaultLight = 0x7f0f0119;
			public const int Dialog = 0x7f0f011e;
			public const int plcdialog = 0x7f0f011a;
			public const int FullHeightDialog = 0x7f0f011b;
			public const int PopoverDialog = 0x7f0f011f;
		}
		public partial class String
		{
			public const int app_name = 0x7f100000;
			public const int backtotop = 0x7f100001;
			public const int camera = 0x7f100002;
			public const int cancelpattern = 0x7f100003;
			public const int cancelpoint = 0x7f100004;
			public const int cancelpointplan = 0x7f100005;
			public const int closeshape = 0x7f100006;
			public const int copy = 0x7f100007;
			public const int delete = 0x7f100008;
			public const int delete2 = 0x7f100009;
			public const int deletemode = 0x7f10000a;
			public const int deletemode2 = 0x7f10000b;
			public const int deleteplan = 0x7f10000c;
			public const int designsettings = 0x7f10000d;
			public const int drawmode = 0x7f10000e;
			public const int editmode = 0x7f10000f;
			public const int feedback = 0x7f100010;
			public const int getdatabase = 0x7f100011;
			public const int help = 0x7f100012;
			public const int hide = 0x7f100013;
			public const int imagelibrary = 0x7f100014;
			public const int instantproposal = 0x7f100015;
			public const int @lock = 0x7f100016;
			public const int lock_background = 0x7f100017;
			public const int mediagallery = 0x7f100018;
			public const int newitem = 0x7f100019;
			public const int newshape = 0x7f10001a;
			public const int objectinfo = 0x7f10001b;
			public const int purchase = 0x7f10001c;
			public const int resetzoom = 0x7f10001d;
			public const int rotate270 = 0x7f10001e;
			public const int rotate90 = 0x7f10001f;
			public const int save = 0x7f100020;
			public const int scissormode = 0x7f100021;
			public const int select = 0x7f100022;
			public const int settings = 0x7f100023;
			public const int share = 0x7f100024;
			public const int shareintent = 0x7f100025;
			public const int zoomin = 0x7f100026;
		}
	}
}

namespace com.companyname.prolandscapecontractor
{
	public partial class Resource : global::ProLandscapeCompanion.Droid.Resource { }
}
