/*
 * Hosts a single fragment container and switches it between the Account (home), Presentations,
 * Designs and Plan pages, which are chosen from a drop-down on a custom action bar. Static fields
 * hold whichever page fragments are live. The bar-layout methods and OnOptionsItemSelected read
 * those fields to decide which actions are visible and which fragment an action goes to. Every
 * page change goes through MXContainer.Navigate, which ends in FragmentHandler; a reset flag in
 * _fragMgr, set beforehand, decides whether the new fragment joins the back stack. The class also
 * handles runtime permissions, subscription purchase and status through the in-app billing plugin,
 * and signed local license files. It also opens help PDFs, downloads the mobile image database,
 * and copies old design files from a storage folder the user picks.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using System.Runtime;
using System.Runtime.InteropServices;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using MonoCross.Navigation;
using MonoCross.Droid;
using Java.Net;

using LegacyBar.Library.Bar;
using LegacyBar.Library.BarActions;
using LegacyBar.Library.BarBase;

using ProPresenter;

using PortableStorage;
using PortableStorage.Droid;

using Plugin.InAppBilling;

using Rebex.Net;


using Path = System.IO.Path;
using Activity = Android.App.Activity;


namespace ProLandscapeCompanion.Droid
{
    /// <summary>
    /// The activity is pinned to sensor landscape. Listing orientation, screen-size and keyboard
    /// changes in ConfigurationChanges makes Android deliver those changes to the running activity
    /// instead of recreating it, so the static page references and the bar state below survive a
    /// rotation.
    /// </summary>
    [Activity(Label = "PRO Landscape Contractor", Theme = "@style/ThemeDeviceDefaultLight", ScreenOrientation = ScreenOrientation.SensorLandscape, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden)]
    public class MainActivity : LegacyBarActivity, AndroidX.Core.App.ActivityCompat.IOnRequestPermissionsResultCallback
    {
        /// <summary>
        /// Shared navigation state. Callers set ResetStackOnNextNavigation just before
        /// MXContainer.Navigate, and FragmentHandler later reads GetResetStatus to decide whether
        /// to push a back-stack entry. Every access in this class is wrapped in lock on this
        /// object, so the flag is set and read one caller at a time.
        /// </summary>
        private FragementStateManager _fragMgr = new FragementStateManager ();

        /// <summary>
        /// Page references that route menu actions and pick the bar layout. DropDownSelected,
        /// OnBackPressed and OnTabSelected null them before switching pages, so an action tapped
        /// after a switch cannot reach a page that is no longer shown.
        /// </summary>
        public static InteractiveDesignListActivity designList = null;
        public static InteractiveDesignActivity designView = null;
        public static HomeViewFragment homeView = null;
        public static PresentationListFragement presentationList = null;
        public static PlanViewFragment planView = null;
        /// <summary>
        /// Height of the current page's root view, captured at the start of DropDownSelected. The
        /// checks there run in order home, design, design list, presentation list, plan, so when
        /// several references are set the last non-null one (plan first of all) decides the value.
        /// </summary>
        public static int nViewHeight = 0;

        /// <summary>
        /// Set while RemoveTabs is taking the action-bar tabs down. OnTabSelected and AddTabs do
        /// nothing while it is true, because removing a tab fires a selection on the tabs that
        /// remain.
        /// </summary>
        private static bool bIsRemovingTabs = false;
        /// <summary>
        /// Counts back presses on the Account page while the fragment back stack is empty. When it
        /// reaches 1 the next press shows the exit hint. It is reset to 0 on the path that finishes
        /// the process.
        /// </summary>
        private static int nHomeAndBackPressed = 0;

        private static string sAppKeyValue = String.Empty;
        /// <summary>
        /// Key passed to VerifySignature for both purchase.lic in CheckLicense and the .cef file in
        /// CheckEmergencyLicense; a license that fails the check is ignored and the method falls
        /// through to false.
        /// </summary>
        private static string sPublicKey = String.Empty;
        /// <summary>
        /// Key that CheckEmergencyLicense uses, together with App.sLicPassword, to sign the license
        /// file it writes after the server confirms this device's registration file exists.
        /// </summary>
        private static string sPrivateKey = String.Empty;

        /// <summary>
        /// Name of the first Google-type account on the device. CheckLicense fills it only when it
        /// is empty, while CheckEmergencyLicense overwrites it on every call. It is compared with a
        /// license's AccountID and written into new emergency licenses.
        /// </summary>
        public static string sAccountID = String.Empty;
        /// <summary>
        /// Device identifier from App.GetMACID with false. It is compared with a license's
        /// decrypted DeviceID and sent in the feedback mail body.
        /// </summary>
        public static string sMacID = String.Empty;
        /// <summary>
        /// Identifier from App.GetMACID with true, falling back to sMacID when empty. It names the
        /// emergency license file (Reg/&lt;id&gt;.cef) both locally and on the licensing server.
        /// </summary>
        public static string sSecureID = String.Empty;

        private static bool bShowPurchaseDialog = false;
        private static View mFromView = null;

        private static bool bCanInApp = true;
        private static bool bCanSubs = true;

        // The quote mail being sent (plan price quote); rmAll clears it after the send.
        public static string mEmail, mCCEmail, mEmailBody, mEmailQuote;
        /// <summary>
        /// Bitmap and action code that travel with the quote mail fields above; rmAll resets them
        /// as well.
        /// </summary>
        public static Bitmap mDO = null;
        public static int mDOAction = 0;

        /// <summary>
        /// Resets the quote mail state to nulls and 0. The bitmap is only dereferenced here, not
        /// recycled, so any other holder of that bitmap still owns it.
        /// </summary>
        public static void rmAll()
        {
            mEmail = mCCEmail = mEmailBody = mEmailQuote = null;
            mDO = null;
            mDOAction = 0;
        }


/// <summary>
/// Menu inflated in OnCreateOptionsMenu. ShowObjectIcon and HideObjectIcon change its first item,
/// so it is null until the options menu has been created at least once.
/// </summary>
private static IMenu _menu;
/// <summary>
/// Static copy of the instance LegacyBar set in OnCreate, so that the static bar-layout methods and
/// menu handlers can reach the bar. Those methods dereference it without a null check, so they
/// depend on OnCreate having run.
/// </summary>
public static LegacyBar.Library.Bar.LegacyBar _legacybar;

        /// <summary>
        /// Request code that StartBrowser sends with the folder-picker intent. OnActivityResult
        /// uses it to recognise the folder choice; any other result code is passed to the base
        /// class only.
        /// </summary>
        const int openfolderRequest = 10101;


        /// <summary>
        /// Receives the result of the permission request made in TryToGetPermissions. If any
        /// permission was refused, it shows a dialog that either asks again or closes the app. If
        /// all were granted, it runs the home page's first-run work once per process, guarded by
        /// App.bPermissionsRun.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
            bool bNoPermissions = false;

            // Cleared before the results are examined, matching TryToGetPermissions, which also
            // clears it just before asking.
            ProPresenter.App.bFirstRun = false;

            // A request the user dismissed comes back with empty arrays; counting zero results as
            // a refusal keeps the app from continuing without the storage and camera access it
            // needs.
            if (grantResults == null || grantResults.Length < 1) bNoPermissions = true;
            else
            {
                // Grants are paired with their permission names, but only the grant state is
                // tested, so a single refusal fails the whole set. Example: five granted and
                // Camera denied sets bNoPermissions to true.
                foreach (var param in grantResults.Zip(permissions, Tuple.Create))
                {
                    if (param.Item1 != global::Android.Content.PM.Permission.Granted)
                    {
                        bNoPermissions = true;
                    }
                }
            }

            if (bNoPermissions)
            {
Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
alert.SetTitle("Permissions Needed");
alert.SetMessage("PRO Landscape Contractor needs special permissions allowed to function.\nWithout access to Camera\\Gallery to use images and Read\\Write To create designs, the application cannot run.");
// Retrying posts GetPermissionFirst to the UI thread of the last registered activity. The new
// answer arrives back in this method, so the dialog can reappear until everything is granted or
// the user closes the app.
alert.SetPositiveButton("Request Permissions", (senderAlert, args) => 
{
 ((Activity)ProPresenter.App._lastcontext).RunOnUiThread(async () => { await GetPermissionFirst (); });
});

// Finish alone would leave the process and its static state alive, so the process is killed right
// after.
alert.SetNegativeButton("Close Application", (senderAlert, args) => 
{
 Toast.MakeText(this, "Closed!", ToastLength.Short).Show();

 this.Finish();
 Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
});

Dialog dialog = alert.Create();
dialog.Show();
            }
            else
            {
                // Grant callbacks can arrive more than once, for example after a retry; this flag
                // lets FirstRun run only for the first fully granted result.
                if (ProPresenter.App.bPermissionsRun) return;
                ProPresenter.App.bPermissionsRun = true;

                // If the home fragment does not exist yet, FirstRun is skipped. Because
                // bPermissionsRun is already set, this method will not try it again.
                if (homeView != null)
                {
                    homeView.FirstRun();
                }
            }

        }

        /// <summary>
        /// Public awaitable wrapper, so the dialog button and page-switch lambdas can start the
        /// private TryToGetPermissions.
        /// </summary>
        public async static Task GetPermissionFirst()
        {
            await TryToGetPermissions();
        }
        
        /// <summary>
        /// The order of the steps below matters. Essentials and App Center start first. The
        /// navigation handler is registered before the layout and before the first Navigate, so
        /// that navigation lands in FragmentHandler. Every bar action is created and then hidden,
        /// so the page-specific bar methods only toggle visibility. App directories and the last
        /// context are set before home is shown.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

// Xamarin.Essentials needs this initialisation before Email, Launcher, Preferences and
// Connectivity are used by the handlers further down.
Xamarin.Essentials.Platform.Init(this, bundle);

// Starts analytics and crash reporting; the TrackEvent calls in AcknowledgePurchase depend on
// analytics being started here.
Microsoft.AppCenter.AppCenter.Start("YOUR_APPCENTER_SECRET", typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes));

            // Repeats the landscape lock from the Activity attribute at runtime.
            this.RequestedOrientation = Android.Content.PM.ScreenOrientation.SensorLandscape;
            // Every MXContainer.Navigate call is handed to FragmentHandler from now on; it must be
            // set before the Navigate to HomeView at the end of this method.
            MXDroidContainer.NavigationHandler = FragmentHandler;

            // The layout must be inflated before FindViewById can find the bar and before
            // FragmentHandler can find the fragment container.
            this.SetContentView (Resource.Layout.MainLayout);
            
            // set up LegacyBar
            LegacyBar = FindViewById<LegacyBar.Library.Bar.LegacyBar>(Resource.Id.legacyBar);
            LegacyBar.SetHomeLogo(Resource.Drawable.prolandcontract);
            LegacyBar.SetHorizontalGravity (GravityFlags.Left);
            LegacyBar.LightIcons = false;
            LegacyBar.Title = "PRO Landscape Contractor";
            LegacyBar.TitleColor = Android.Graphics.Color.Black;
            LegacyBar.SetVerticalGravity (GravityFlags.Left);
            LegacyBar.Theme = LegacyBarTheme.LIGHT_LEGACYBAR_THEME;
            LegacyBar.LightIcons = true;
            LegacyBar.SetOverflowIconColor(false);

            // Tells the LegacyBarActivity base which menu resource backs the bar; it is the same
            // resource OnCreateOptionsMenu inflates.
            MenuId = Resource.Menu.menu_main;

// Published for the static helpers now that the instance bar exists.
_legacybar = LegacyBar;

// Each bar action is registered under its menu item id and hidden straight away. The SetXxxBar
// methods then show the set for the current page by calling ShowActionAtMenuId and
// HideActionAtMenuId with the same ids, and a tap arrives in OnOptionsItemSelected under that id.
// IfRoom lets the bar show the icon when there is space.
var ObjectInfoAction = new MenuItemLegacyBarAction(this, Resource.Id.action_objectinfo_mi, Resource.Drawable.objectinfo_light, Resource.String.objectinfo);
ObjectInfoAction.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(ObjectInfoAction);
LegacyBar.HideActionAtMenuId(Resource.Id.action_objectinfo_mi);

var GalleryAction = new MenuItemLegacyBarAction(this, Resource.Id.action_media_mi, Resource.Drawable.media_light, Resource.String.mediagallery);
GalleryAction.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(GalleryAction);
LegacyBar.HideActionAtMenuId(Resource.Id.action_media_mi);

var ImageLibraryAction = new MenuItemLegacyBarAction(this, Resource.Id.action_images_mi, Resource.Drawable.getdatabase_light, Resource.String.imagelibrary);
ImageLibraryAction.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(ImageLibraryAction);
LegacyBar.HideActionAtMenuId(Resource.Id.action_images_mi);

// This icon is later swapped between its light and dark drawables by OnOptionsItemSelected to show
// whether the design background is locked.
var LockAction = new MenuItemLegacyBarAction(this, Resource.Id.action_lock_background_mi, Resource.Drawable.lockitem_light, Resource.String.lock_background);
LockAction.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(LockAction);
LegacyBar.HideActionAtMenuId(Resource.Id.action_lock_background_mi);

var ZoomInAction = new MenuItemLegacyBarAction(this, Resource.Id.action_zoomin_mi, Resource.Drawable.zoomin_light, Resource.String.zoomin);
ZoomInAction.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(ZoomInAction);
LegacyBar.HideActionAtMenuId(Resource.Id.action_zoomin_mi);

var CameraAction = new MenuItemLegacyBarAction(this, Resource.Id.action_camera_mi, Resource.Drawable.camera_light, Resource.String.camera);
CameraAction.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(CameraAction);
LegacyBar.HideActionAtMenuId(Resource.Id.action_camera_mi);

var HelpAction = new MenuItemLegacyBarAction(this, Resource.Id.action_help_mi, Resource.Drawable.help_light, Resource.String.help);
HelpAction.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(HelpAction);
LegacyBar.HideActionAtMenuId(Resource.Id.action_help_mi);

var SettingsAction = new MenuItemLegacyBarAction(this, Resource.Id.action_settings_mi, Resource.Drawable.settings_light, Resource.String.settings);
SettingsAction.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(SettingsAction);
LegacyBar.HideActionAtMenuId(Resource.Id.action_settings_mi);

var NewAction = new MenuItemLegacyBarAction(this, Resource.Id.action_new_mi, Resource.Drawable.new_light, Resource.String.newitem);
NewAction.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(NewAction);
LegacyBar.HideActionAtMenuId(Resource.Id.action_new_mi);

var CancelPatternAction = new MenuItemLegacyBarAction(this, Resource.Id.action_cancelpattern_mi, Resource.Drawable.cancelpattern_light, Resource.String.cancelpattern);
CancelPatternAction.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(CancelPatternAction);
LegacyBar.HideActionAtMenuId(Resource.Id.action_cancelpattern_mi);

var CancelPointAction = new MenuItemLegacyBarAction(this, Resource.Id.action_cancelpoint_mi, Resource.Drawable.cancelpoint_light, Resource.String.cancelpoint);
CancelPointAction.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(CancelPointAction);
LegacyBar.HideActionAtMenuId(Resource.Id.action_cancelpoint_mi);

var SaveAction = new MenuItemLegacyBarAction(this, Resource.Id.action_save_mi, Resource.Drawable.save_light, Resource.String.save);
SaveAction.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(SaveAction);
LegacyBar.HideActionAtMenuId(Resource.Id.action_save_mi);

var DeleteModeAction = new MenuItemLegacyBarAction(this, Resource.Id.action_deletemode_mi, Resource.Drawable.deletemode_light, Resource.String.deletemode);
DeleteModeAction.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(DeleteModeAction);
LegacyBar.HideActionAtMenuId(Resource.Id.action_deletemode_mi);

// The second delete-mode action shares the first one's drawable. The design list shows the first
// pair (delete, deletemode) and the presentation list the second pair (delete2, deletemode2), so
// each list routes to its own fragment.
var DeleteMode2Action = new MenuItemLegacyBarAction(this, Resource.Id.action_deletemode2_mi, Resource.Drawable.deletemode_light, Resource.String.deletemode2);
DeleteMode2Action.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(DeleteMode2Action);
LegacyBar.HideActionAtMenuId(Resource.Id.action_deletemode2_mi);

var Delete2Action = new MenuItemLegacyBarAction(this, Resource.Id.action_delete2_mi, Resource.Drawable.delete_light, Resource.String.delete2);
Delete2Action.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(Delete2Action);
LegacyBar.HideActionAtMenuId(Resource.Id.action_delete2_mi);

var DeleteAction = new MenuItemLegacyBarAction(this, Resource.Id.action_delete_mi, Resource.Drawable.delete_light, Resource.String.delete);
DeleteAction.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(DeleteAction);
LegacyBar.HideActionAtMenuId(Resource.Id.action_delete_mi);

var PurchaseAction = new MenuItemLegacyBarAction(this, Resource.Id.action_purchase_mi, Resource.Drawable.purchase_light, Resource.String.purchase);
PurchaseAction.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(PurchaseAction);
LegacyBar.HideActionAtMenuId(Resource.Id.action_purchase_mi);

// Despite the share id, this action is labelled feedback, and its handler composes the feedback
// mail.
var SendAction = new MenuItemLegacyBarAction(this, Resource.Id.action_share_mi, Resource.Drawable.email_light, Resource.String.feedback);
SendAction.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(SendAction);
LegacyBar.HideActionAtMenuId(Resource.Id.action_share_mi);

// Edit and draw start with their on drawables. The plan handlers swap each between its on and off
// images so the pair shows which sub-mode is active.
var EditModeAction = new MenuItemLegacyBarAction(this, Resource.Id.action_editmode_mi, Resource.Drawable.editmode_on, Resource.String.editmode);
EditModeAction.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(EditModeAction);
LegacyBar.HideActionAtMenuId(Resource.Id.action_editmode_mi);

var DrawModeAction = new MenuItemLegacyBarAction(this, Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on, Resource.String.drawmode);
DrawModeAction.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(DrawModeAction);
LegacyBar.HideActionAtMenuId(Resource.Id.action_drawmode_mi);

var CloseShapeAction = new MenuItemLegacyBarAction(this, Resource.Id.action_closeshape_mi, Resource.Drawable.closeshape_light, Resource.String.closeshape);
CloseShapeAction.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(CloseShapeAction);
LegacyBar.HideActionAtMenuId(Resource.Id.action_closeshape_mi);

var NewShapeAction = new MenuItemLegacyBarAction(this, Resource.Id.action_newshape_mi, Resource.Drawable.newshape_light, Resource.String.newshape);
NewShapeAction.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(NewShapeAction);
LegacyBar.HideActionAtMenuId(Resource.Id.action_newshape_mi);

var CancelPointPlanAction = new MenuItemLegacyBarAction(this, Resource.Id.action_cancelpoint_plan_mi, Resource.Drawable.cancelpointplan_light, Resource.String.cancelpointplan);
CancelPointPlanAction.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(CancelPointPlanAction);
LegacyBar.HideActionAtMenuId(Resource.Id.action_cancelpoint_plan_mi);

var DeletePlanAction = new MenuItemLegacyBarAction(this, Resource.Id.action_deleteplan_mi, Resource.Drawable.deleteplan_light, Resource.String.deleteplan);
DeletePlanAction.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(DeletePlanAction);
LegacyBar.HideActionAtMenuId(Resource.Id.action_deleteplan_mi);

var CopyAction = new MenuItemLegacyBarAction(this, Resource.Id.action_copy_mi2, Resource.Drawable.copy_light, Resource.String.copy);
CopyAction.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(CopyAction);
LegacyBar.HideActionAtMenuId(Resource.Id.action_copy_mi2);

var ResetZoomAction = new MenuItemLegacyBarAction(this, Resource.Id.action_resetzoom_mi, Resource.Drawable.resetzoom_light, Resource.String.resetzoom);
ResetZoomAction.ActionType = ActionType.IfRoom;
LegacyBar.AddAction(ResetZoomAction);
LegacyBar.HideActionAtMenuId(Resource.Id.action_resetzoom_mi);

// Actions with ActionType.None go into the overflow menu instead of onto the bar. Only
// SetDesignViewBar shows the overflow, so these entries are reachable only from the design page.
var lockOverflow = new MenuItemLegacyBarAction(this, Resource.Id.action_lock_mi, Resource.Drawable.lock_light, Resource.String.@lock);
lockOverflow.ActionType = ActionType.None;
LegacyBar.AddActionToOverflow(lockOverflow);

var hideOverflow = new MenuItemLegacyBarAction(this, Resource.Id.action_hide_mi, Resource.Drawable.hide_light, Resource.String.hide);
hideOverflow.ActionType = ActionType.None;
LegacyBar.AddActionToOverflow(hideOverflow);

var selectOverflow = new MenuItemLegacyBarAction(this, Resource.Id.action_select_mi, Resource.Drawable.select_light, Resource.String.select);
selectOverflow.ActionType = ActionType.None;
LegacyBar.AddActionToOverflow(selectOverflow);

var BackToTopOverflow = new MenuItemLegacyBarAction(this, Resource.Id.action_backtotop_mi, Resource.Drawable.backtotop_light, Resource.String.backtotop);
BackToTopOverflow.ActionType = ActionType.None;
LegacyBar.AddActionToOverflow(BackToTopOverflow);

var ScissorOverflow = new MenuItemLegacyBarAction(this, Resource.Id.action_scissor_mi, Resource.Drawable.options_light, Resource.String.scissormode);
ScissorOverflow.ActionType = ActionType.None;
LegacyBar.AddActionToOverflow(ScissorOverflow);

var ShareOverflow = new MenuItemLegacyBarAction(this, Resource.Id.action_sharedrawing_mi, Resource.Drawable.sharedrawing_light, Resource.String.share);
ShareOverflow.ActionType = ActionType.None;
LegacyBar.AddActionToOverflow(ShareOverflow);

var ShareIntentOverflow = new MenuItemLegacyBarAction(this, Resource.Id.action_shareintent_mi, Resource.Drawable.options_light, Resource.String.shareintent);
ShareIntentOverflow.ActionType = ActionType.None;
LegacyBar.AddActionToOverflow(ShareIntentOverflow);

var InstantProposalOverflow = new MenuItemLegacyBarAction(this, Resource.Id.action_instantproposal_mi, Resource.Drawable.options_light, Resource.String.instantproposal);
InstantProposalOverflow.ActionType = ActionType.None;
LegacyBar.AddActionToOverflow(InstantProposalOverflow);

var Background270Overflow = new MenuItemLegacyBarAction(this, Resource.Id.action_rotate270_mi, Resource.Drawable.options_light, Resource.String.rotate270);
Background270Overflow.ActionType = ActionType.None;
LegacyBar.AddActionToOverflow(Background270Overflow);

var Background90Overflow = new MenuItemLegacyBarAction(this, Resource.Id.action_rotate90_mi, Resource.Drawable.options_light, Resource.String.rotate90);
Background90Overflow.ActionType = ActionType.None;
LegacyBar.AddActionToOverflow(Background90Overflow);

var DatabaseOverflow = new MenuItemLegacyBarAction(this, Resource.Id.action_getdatabase_mi, Resource.Drawable.options_light, Resource.String.getdatabase);
DatabaseOverflow.ActionType = ActionType.None;
LegacyBar.AddActionToOverflow(DatabaseOverflow);

var DesignSettingsOverflow = new MenuItemLegacyBarAction(this, Resource.Id.action_designsettings_mi, Resource.Drawable.designsettings_light, Resource.String.designsettings);
DesignSettingsOverflow.ActionType = ActionType.None;
LegacyBar.AddActionToOverflow(DesignSettingsOverflow);

// The home action uses the platform Home id, so its taps arrive in OnOptionsItemSelected as
// Android.Resource.Id.Home. It is cleared right away, and only SetDesignViewBar restores it.
var HomeButtonAction = new MenuItemLegacyBarAction(this, global::Android.Resource.Id.Home, Resource.Drawable.prolandcontract, global::Android.Resource.Id.Home);
HomeButtonAction.ActionType = ActionType.IfRoom;
LegacyBar.SetHomeAction(HomeButtonAction);
LegacyBar.ClearHomeAction();
// The overflow starts hidden because the first page shown is Account.
LegacyBar.HideOverflow();

// The index of each entry is the position DropDownSelected switches on: 0 Account, 1 Presentation,
// 2 Design, 3 Plan. Reordering this array changes which page each case opens.
var dropDownList = new[] { "Account", "Presentation", "Design", "Plan" };
LegacyBar.SetDropDown (this, dropDownList, DropDownSelected);

// With the theme used here the platform action bar may not exist, so every use of it is guarded.
var actionBar = this.ActionBar;
if (actionBar != null)
{
        actionBar.DisplayOptions = ActionBarDisplayOptions.ShowCustom | ActionBarDisplayOptions.UseLogo;
        actionBar.NavigationMode = ActionBarNavigationMode.Tabs;
        actionBar.SetDisplayShowHomeEnabled (false);
        actionBar.SetDisplayShowTitleEnabled (true);
        actionBar.SetDisplayUseLogoEnabled (false);
        actionBar.Title = "PRO Landscape Contractor";
}

// On recreation the saved tab index is restored; Bundle.GetInt returns 0 when the key is absent,
// which selects the first tab.
if (bundle != null && actionBar != null)
{
    var selectedTab = bundle.GetInt("tab");
    actionBar.SelectTab (actionBar.GetTabAt (selectedTab));
}

            // Many static helpers cast App._lastcontext to Activity, and FragmentHandler's
            // fragments run inside this activity, so it must be registered before the first
            // navigation.
            App.SetLastContext (this);

            // The Library folder under the cache directory is deleted whole by OnLowMemory and
            // OnDestroy.
            App.cacheDir = this.CacheDir.AbsolutePath;
            App.libraryDir = System.IO.Path.Combine (this.CacheDir.AbsolutePath,"Library");

            App.baseDir = this.FilesDir.AbsolutePath;
            // The Reg folder under private files holds the emergency license files that
            // CheckEmergencyLicense reads and writes.
            App.regDir = System.IO.Path.Combine (this.FilesDir.AbsolutePath, "Reg");

            // Sets the reset flag so the first home fragment is placed without a back-stack entry.
            lock (_fragMgr) {
                _fragMgr.ResetStackOnNextNavigation ();
            }

            MXContainer.Navigate ("HomeView");

            // The combined value is compared with the saved company name in several places; a
            // match grants access as if a subscription were active.
            App.sMagicPassword = App.sMagicP1 + App.sMagicP2 + App.sMagicP3;

Android.OS.StrictMode.VmPolicy.Builder builder = new Android.OS.StrictMode.VmPolicy.Builder();
Android.OS.StrictMode.SetVmPolicy (builder.Build ());
        }
        
        
        /// <summary>
        /// Lets other classes switch pages as if the user had picked drop-down entry nItem. It
        /// builds the selection arguments by hand and calls DropDownSelected on the activity held
        /// in App._lastcontext. Any failure, for example when that context is not this activity, is
        /// swallowed. The bar's displayed selection changes only if DropDownSelected sets it.
        /// </summary>
        public static void SelectDropDownItem(int nItem)
        {
            try
            {
                ((MainActivity) App._lastcontext).DropDownSelected(null, new AdapterView.ItemSelectedEventArgs(null, null, nItem, nItem));
            }
            catch
            {
            }
        }
        
        

        /// <summary>
        /// Handles a drop-down choice in four steps. It records the current view height, then
        /// refuses pages 1 to 3 while the app is not activated. If the page being left has unsaved
        /// work, it shows that page's save dialog and moves the drop-down back to the current page.
        /// Otherwise it checks storage permission, clears the page references, resets the stack and
        /// navigates. Any exception is swallowed, so a failed switch leaves the current page in
        /// place.
        /// </summary>
        private void DropDownSelected (object sender, AdapterView.ItemSelectedEventArgs args)
        {
            try
            {
                if (homeView != null && homeView.View != null) nViewHeight = homeView.View.Height;
                if (designView != null && designView.View != null) nViewHeight = designView.View.Height;
                if (designList != null && designList.View != null) nViewHeight = designList.View.Height;
                if (presentationList != null && presentationList.View != null) nViewHeight = presentationList.View.Height;
                if (planView != null && planView.View != null) nViewHeight = planView.View.Height;

                // Account is always reachable; every other page needs App.bCanRun.
                if (args.Position > 0)
                {
                    if (!App.bCanRun)
                    {
                        lock (_fragMgr)
                        {
                            _fragMgr.ResetStackOnNextNavigation ();
                        }

			    	// The drop-down is moved back to Account and redrawn so the bar matches the
			    	// page that is actually showing.
			    	LegacyBar.DropDownSelectedItemPosition = 0;
	    	    		(LegacyBar as Android.Views.View).Invalidate();

                        App.ShowAlertDialog("PRO Landscape Contractor Not Activated", "PRO Landscape Comntractor must be activated before using", false);
                        return;
                    }
                }
                
                switch (args.Position)
                {
                    // Account page. A dirty design or plan is offered a save first, and the
                    // pressed flag tells that dialog to continue to home afterwards.
                    case 0:

                        try
                        {
                            if (designView != null)
                            {
                                if (designView.GetType() == typeof(InteractiveDesignActivity))
                                {
                                    // bCancelExit or bIsDirty means there is work to keep.
                                    // bHomePressed records where to go once the save dialog
                                    // finishes, and the drop-down returns to Design (2) because
                                    // the page has not changed yet.
                                    if (designView.bCancelExit || designView.bIsDirty)
                                    {
                                        designView.bHomePressed = true;
                                        designView.ShowSaveDialog();

										LegacyBar.DropDownSelectedItemPosition = 2;
   						    		(LegacyBar as Android.Views.View).Invalidate();

                                        return;
                                    }
                                }
                            }

                            if (planView != null)
                            {
                                if (planView.GetType() == typeof(PlanViewFragment))
                                {
                                    if (planView.bCancelExit || planView.bIsDirty)
                                    {
                                        // For trial users, type 4 re-checks the license without
                                        // any dialog. If the user is still in trial, the save-as
                                        // prompt is skipped and the switch continues, leaving the
                                        // plan unsaved, since saving plans needs a subscription.
                                        if (App.bIsInTrial) IsPlanRegistered(null, 4);

                                        if (!App.bIsInTrial)
                                        {
                                            planView.bHomePressed = true;
                                            planView.ShowSaveAsDialog(true);

										// The drop-down returns to Plan (3) while the save-as
										// dialog is open.
										LegacyBar.DropDownSelectedItemPosition = 3;
   						    		(LegacyBar as Android.Views.View).Invalidate();

                                            return;
                                        }
                                    }
                                }
                            }

                            // Every reference except homeView is cleared, because home is the
                            // destination.
                            designView = null;
                            designList = null;
                            presentationList = null;
                            planView = null;

                            lock (_fragMgr)
                            {
                                _fragMgr.ResetStackOnNextNavigation ();
                            }

                            MXContainer.Navigate("HomeView");
                        } 
                        catch
                        {
                        }
                        break;
                        
                    // Presentation page. The save checks match the Account case, but bShowPressed
                    // marks Presentations as the destination once the save dialog finishes.
                    case 1:
                    
                        try
                        {
                            if (designView != null)
                            {
                                if (designView.GetType () == typeof(InteractiveDesignActivity))
                                {
                                    if (designView.bCancelExit || designView.bIsDirty)
                                    {
                                        designView.bShowPressed = true;
                                        designView.ShowSaveDialog();

										LegacyBar.DropDownSelectedItemPosition = 2;
   						    		(LegacyBar as Android.Views.View).Invalidate();


                                        return;
                                    }
                                }
                            }

                            if (planView != null)
                            {
                                if (planView.GetType() == typeof(PlanViewFragment))
                                {
                                    if (planView.bCancelExit || planView.bIsDirty)
                                    {
                                        if (App.bIsInTrial) IsPlanRegistered(null, 4);

                                        if (!App.bIsInTrial)
                                        {
                                            planView.bShowPressed = true;
                                            planView.ShowSaveAsDialog(true);

										LegacyBar.DropDownSelectedItemPosition = 3;
   						    		(LegacyBar as Android.Views.View).Invalidate();


                                            return;
                                        }
                                    }
                                }
                            }

	                        	// On Android 6 and later, reading external storage needs a runtime
	                        	// grant. The request is posted and the grant is tested again right
	                        	// away. That second test runs before the user can answer the
	                        	// system dialog, so unless the permission is already held the page
	                        	// falls back to Account.
	                        	if (Build.VERSION.SdkInt >= BuildVersionCodes.M &&
								ProPresenter.App._lastcontext.CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Android.Content.PM.Permission.Granted)
	                        	{
			        				RunOnUiThread(()=>{Toast.MakeText(this, "Permissions required for this action, please allow to continue", ToastLength.Long).Show();});

	    					    ((Activity)ProPresenter.App._lastcontext).RunOnUiThread(async () => { await GetPermissionFirst (); });

							if (ProPresenter.App._lastcontext.CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Android.Content.PM.Permission.Granted)
	                        		{
	
				    				LegacyBar.DropDownSelectedItemPosition = 0;
		    						(LegacyBar as Android.Views.View).Invalidate();

	                            			// Leaving to Account follows the same
	                            			// reset-then-navigate sequence as case 0.
	                            			lock (_fragMgr)
	                            			{
	                               				 _fragMgr.ResetStackOnNextNavigation ();
	                            			}

	                            			MXContainer.Navigate("HomeView");
                     	     				RunOnUiThread(()=>{Toast.MakeText(this, "Defaulting to Account Page", ToastLength.Long).Show();});
	                            			return;
	                        		}
	                        	}

                            // All references, homeView included, are cleared before the stack
                            // reset and the navigation.
                            homeView = null;
                            designView = null;
                            designList = null;
                            presentationList = null;
                            planView = null;

                            lock (_fragMgr)
                            {
                                _fragMgr.ResetStackOnNextNavigation ();
                            }

                            MXContainer.Navigate("Presentations");
                        } 
                        catch
                        {
                        }
                        break;
                        
                    // Design page. A dirty design returns without a prompt, because the user is
                    // already on that design.
                    case 2:
                    
                        try
                        {
                            if (designView != null)
                            {
                                if (designView.GetType () == typeof(InteractiveDesignActivity))
                                {
                                    if (designView.bCancelExit || designView.bIsDirty)
                                    {
                                        return;
                                    }
                                }
                            }

                            if (planView != null)
                            {
                                if (planView.GetType() == typeof(PlanViewFragment))
                                {
                                    if (planView.bCancelExit || planView.bIsDirty)
                                    {
                                        if (App.bIsInTrial) IsPlanRegistered(null, 4);

                                        if (!App.bIsInTrial)
                                        {
                                            // A dirty plan records Design as the destination for
                                            // its save-as dialog.
                                            planView.bDesignPressed = true;
                                            planView.ShowSaveAsDialog(true);

										LegacyBar.DropDownSelectedItemPosition = 3;
   						    		(LegacyBar as Android.Views.View).Invalidate();


                                            return;
                                        }
                                    }
                                }
                            }

	                        	if (Build.VERSION.SdkInt >= BuildVersionCodes.M &&
							ProPresenter.App._lastcontext.CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Android.Content.PM.Permission.Granted)
	                           		{
			        			RunOnUiThread(()=>{Toast.MakeText(this, "Permissions required for this action, please allow to continue", ToastLength.Long).Show();});

    					    ((Activity)ProPresenter.App._lastcontext).RunOnUiThread(async () => { await GetPermissionFirst (); });

							if (ProPresenter.App._lastcontext.CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Android.Content.PM.Permission.Granted)
	                        		{
				    				LegacyBar.DropDownSelectedItemPosition = 0;
		    						(LegacyBar as Android.Views.View).Invalidate();

                                               lock (_fragMgr)
                                               {
                                                    _fragMgr.ResetStackOnNextNavigation ();
                                               }

                               				 MXContainer.Navigate("HomeView");
                     	     				RunOnUiThread(()=>{Toast.MakeText(this, "Defaulting to Account Page", ToastLength.Long).Show();});
		                            			return;
	                        		}
	                        	}

							// The loading message is queued on the UI thread ahead of the
							// navigation, because loading the design list takes time.
							if (ProPresenter.App._lastcontext != null)
								(ProPresenter.App._lastcontext as Activity).RunOnUiThread(()=>{ProPresenter.App.ShowLoadingView("Finding existing designs, please wait...", ProPresenter.App._lastcontext);});

                            homeView = null;
                            designView = null;
                            designList = null;
                            presentationList = null;
                            planView = null;

                            lock (_fragMgr)
                            {
                                _fragMgr.ResetStackOnNextNavigation ();
                            }

							// Navigation is posted after the loading view, and storage permission
							// is checked once more inside the post; if it is still missing, only
							// the toast is shown.
							if (ProPresenter.App._lastcontext != null)
								(ProPresenter.App._lastcontext as Activity).RunOnUiThread(()=>{
                					 		if (Build.VERSION.SdkInt >= BuildVersionCodes.M &&
									ProPresenter.App._lastcontext.CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Android.Content.PM.Permission.Granted)
		                        		 		{
        									RunOnUiThread(()=>{Toast.MakeText(this, "Permissions required for this action, please allow to continue", ToastLength.Long).Show();});
		        	                		}
							else	MXContainer.Navigate("InteractiveDesigns");});

                        } 
                        catch
                        {
                        }

                        break;
                        
                    // Plan page. A dirty plan returns silently because it is the current page; a
                    // dirty design is offered a save with bPlanPressed as the destination.
                    case 3:
                    
                        try
                        {
                            if (planView != null)
                            {
                                if (planView.GetType () == typeof(PlanViewFragment))
                                {
                                    if (planView.bCancelExit || planView.bIsDirty)
                                    {
                                        return;
                                    }
                                }
                            }

                            if (designView != null)
                            {
                                if (designView.GetType () == typeof(InteractiveDesignActivity))
                                {
                                    if (designView.bCancelExit || designView.bIsDirty)
                                    {
                                        designView.bPlanPressed = true;
                                        designView.ShowSaveDialog();

										LegacyBar.DropDownSelectedItemPosition = 2;
   						    		(LegacyBar as Android.Views.View).Invalidate();

                                        return;
                                    }
                                }
                            }

	                        	if (Build.VERSION.SdkInt >= BuildVersionCodes.M &&
							ProPresenter.App._lastcontext.CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Android.Content.PM.Permission.Granted)
	                        	{
			        				RunOnUiThread(()=>{Toast.MakeText(this, "Permissions required for this action, please allow to continue", ToastLength.Long).Show();});

	    					    ((Activity)ProPresenter.App._lastcontext).RunOnUiThread(async () => { await GetPermissionFirst (); });

							if (ProPresenter.App._lastcontext.CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Android.Content.PM.Permission.Granted)
	                        		{
				    				LegacyBar.DropDownSelectedItemPosition = 0;
		    						(LegacyBar as Android.Views.View).Invalidate();

	                            			lock (_fragMgr)
	                            			{
	                               				 _fragMgr.ResetStackOnNextNavigation ();
	                            			}

	                            			MXContainer.Navigate("HomeView");
                     	     				RunOnUiThread(()=>{Toast.MakeText(this, "Defaulting to Account Page", ToastLength.Long).Show();});
	                            			return;
	                        		}
	                        	}

                            homeView = null;
                            designView = null;
                            designList = null;
                            presentationList = null;
                            planView = null;

                            lock (_fragMgr)
                            {
                                _fragMgr.ResetStackOnNextNavigation ();
                            }

                            // The plan fragment is placed without a back-stack entry, because of
                            // the reset just above.
                            MXContainer.Navigate("PlanView");
                        } 
                        catch
                        {
                        }

                        break;
                }
            }
            catch (Exception e) 
            {
                string sMsg = e.Message;
            }
        }
        
        
        /// <summary>
        /// Inflates the menu and picks one bar layout by priority: design page, design list,
        /// presentation list, plan, home. For the plan page it uses the reduced SetHelpPlanViewBar.
        /// SetHomeViewBar acts only when homeView is set, so with every reference null the bar
        /// keeps whatever it shows.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Inflate the menu; this adds items to the action bar if it is present.
            MenuInflater.Inflate(Resource.Menu.menu_main, menu);
_menu = menu;
            if (designView != null)
		SetDesignViewBar();
            else if (designList != null)
                SetDesignListBar();
            else if (presentationList != null)
                SetPresentationListBar();
            else if (planView != null)
                SetHelpPlanViewBar();
            else if (homeView != null || (designView == null && homeView == null && planView == null))
                SetHomeViewBar();
            return true;
        }

        /// <summary>
        /// Routes each bar or overflow action to the page it belongs to. It returns false when that
        /// page's reference is null, meaning the item was not handled, and true once an action has
        /// run. Ids this method does not know fall through to the base class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {

            switch (item.ItemId)
            {

                // Respond to the action bar's Up/Home button
                case global::Android.Resource.Id.Home:
                
                    // The home/up action is only shown on the design page and acts as the back key
                    // there.
                    if (designView == null)
                        return false;

                    if (designView.GetType () == typeof(InteractiveDesignActivity)) designView.DoBackKey();
                        
                    break;

                case Resource.Id.action_media_mi:
                
                    if (designView == null)
                        return false;

                    if (designView.GetType () == typeof(InteractiveDesignActivity)) designView.ShowGallery();

                    break;

                // Flips the lock flag and then applies it. The two ifs test the value just
                // written, so exactly one runs: locked shows the dark icon, unlocked the light
                // one.
                case Resource.Id.action_lock_background_mi:
                
                    if (designView == null)
                        return false;

                    designView.bLockBackground = !designView.bLockBackground;
                    
                    if (designView.bLockBackground) 
                    {
				        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_lock_background_mi, Resource.Drawable.lockitem_dark);
                        designView.SetBackgroundLock(true);
                    }

                    if (!designView.bLockBackground)
                    {
				        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_lock_background_mi, Resource.Drawable.lockitem_light);
                        designView.SetBackgroundLock(false);
                    }
                    
                    break;

                case Resource.Id.action_zoomin_mi:

                    if (designView == null)
                        return false;

                    if (designView.GetType () == typeof(InteractiveDesignActivity)) designView.DoZoom(false);
                    
                    break;

                case Resource.Id.action_camera_mi:
                
                    if (designView == null)
                        return false;

	                	// Camera permission is not requested here; the user is told to grant it in
	                	// settings, and the item is reported as unhandled.
	                	if (Build.VERSION.SdkInt >= BuildVersionCodes.M &&
				ProPresenter.App._lastcontext.CheckSelfPermission(Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
	                	{
				        RunOnUiThread(()=>{Toast.MakeText(this, "Permissions required for this action, please allow in App settings to continue", ToastLength.Long).Show();});
                		    	return false;
	                	}
                		    
                    // A failure opening the camera/gallery dialog is turned into an alert instead
                    // of reaching the system.
                    try
                    {
                        if (designView.GetType () == typeof(InteractiveDesignActivity)) designView.ShowCameraDialog();
                    }
                    catch
                    {
				        App.ShowAlertDialog ("Unable to Start Camera/Gallery", "Please restart and try again.", false);
                    }
                        
                    break;

                case Resource.Id.action_settings_mi:
                
                    if (homeView == null)
                        return false;

                    if (homeView.GetType () == typeof(HomeViewFragment)) homeView.AccountDialog();
                        
                    break;

                // CheckBilling is async void, so this returns at once; the purchase dialog appears
                // after the billing connection succeeds.
                case Resource.Id.action_purchase_mi:
                
                    if (homeView == null)
                        return false;

                    if (homeView.GetType () == typeof(HomeViewFragment)) CheckBilling(true, homeView.View);

                    break;

                // Feedback mail body. It holds the user name and company, the two device ids, the
                // maker, model and OS release, and the version, with a status suffix added.
                // Example: a trial user's body ends "Version = 2.5.1 A0", and a subscriber's ends
                // "Version = 2.5.1 A1".
                case Resource.Id.action_share_mi:
                
                    if (homeView == null)
                        return false;

                    if (homeView.GetType () == typeof(HomeViewFragment))
                    {
                        string sSettings = String.Format("{0}{1}{2}{3}User ID = {4}, {5}{6}Device = {7}{8}Version = 2.5.1",
                                                                                        App.Settings.Name, System.Environment.NewLine, 
                                                                                        App.Settings.Company, System.Environment.NewLine,
                                                                                        sMacID, sSecureID, System.Environment.NewLine,
                                                                                        Build.Manufacturer + ", " + Build.Model + ", " + Build.VERSION.Release, System.Environment.NewLine);
                        if (App.bIsInTrial)
                            sSettings += " A0";
                        else
                            sSettings += " A1";                                                                                        
                        List<string> recip = new List<string>() {"contractor@vendor.example"};

var message = new Xamarin.Essentials.EmailMessage
{
    Subject = "PRO Landscape Contractor Feedback",
    Body = sSettings,
    To = recip
};
// The compose task is not awaited, so the handler returns before the mail app opens.
Xamarin.Essentials.Email.ComposeAsync(message);

                    }

                    break;

                // If the main help PDF is already in the documents folder, the home page offers a
                // choice of help files. Otherwise it is copied from the app assets, announced to
                // the media scanner and opened directly with choice 1, the main file.
                case Resource.Id.action_help_mi:
                
                    if (homeView == null)
                        return false;

                    int nHelpChoice = 1;

                    string sFile = System.IO.Path.Combine (App.documentDir, App.helpFile);

                    if (System.IO.File.Exists(sFile))
                    {
                        if (homeView.GetType () == typeof(HomeViewFragment))
                        {
                            RunOnUiThread(() =>
                            {
                                homeView.PresentHelpOptions();
                            });
                        }
                    }
                    else 
                    {
                        try
                        {
                            if (!System.IO.File.Exists(sFile))
                            {
                                // File.Create overwrites any partial file, and the copy happens
                                // only if the target is still missing.
                                using (Stream inputStream = Assets.Open (App.helpFile))
                                {
                                    using (FileStream destStream = System.IO.File.Create (sFile))
                                    {
                                        if (inputStream != null) inputStream.CopyTo(destStream);
                                    }
                                }
                            }

                            if (System.IO.File.Exists(sFile) && App._lastcontext != null)
                            {
                                Android.Net.Uri contentUri = Android.Net.Uri.FromFile(new Java.IO.File(sFile));
                                Android.Content.Intent mediaScanIntent = new Android.Content.Intent(Android.Content.Intent.ActionMediaScannerScanFile, contentUri);
                                App._lastcontext.SendBroadcast(mediaScanIntent);
                            }
                        }
                        catch
                        {
                        }

                        ShowHelpFile(nHelpChoice);
                    }
                        
                    break;
                    
                case Resource.Id.action_help_active_mi:
                
                    if (designView == null)
                        return false;

                    break;

                // Object info is shown only when the design has a selected object.
                case Resource.Id.action_objectinfo_mi:
                
                    if (designView == null)
                        return false;

                   if (designView.GetType () == typeof(InteractiveDesignActivity))
                   {
                        if (designView.selectedView != null) designView.selectedView.ShowObjectInfoDialog();
                    }
     
                    break;

                case Resource.Id.action_lock_mi:
                
                    if (designView == null)
                        return false;

                    if (designView.GetType () == typeof(InteractiveDesignActivity)) designView.ShowLockDialog();

                    break;

                case Resource.Id.action_hide_mi:
                
                    if (designView == null)
                        return false;

                    if (designView.GetType () == typeof(InteractiveDesignActivity)) designView.ShowHideDialog();

                    break;

                case Resource.Id.action_select_mi:
                
                    if (designView == null)
                        return false;

                    if (designView.GetType () == typeof(InteractiveDesignActivity)) designView.ShowSelectDialog();

                    break;

                // Before opening the image library, a trial user's status is re-checked in order:
                // persisted settings, purchase license, local emergency license without FTP, then
                // the company password. The first success clears trial and saves it. The library
                // dialog opens whatever the outcome.
                case Resource.Id.action_images_mi:
                
                    if (designView == null)
                        return false;

                   if (designView.GetType () == typeof(InteractiveDesignActivity))
                   {
                        if (App.bIsInTrial)
                        {
                            // Reloading settings picks up a status written elsewhere, such as by
                            // WasItemPurchased.
                            App.Settings.Read();

                            if (!App.Settings.IsInTrial) 
                            {
                                App.bIsInTrial = false;
                            }
                            else
                            {
                                try
                                {
                                    // A format or IO error from either license check is swallowed,
                                    // leaving the user in trial for the company-password check
                                    // that follows.
                                    if (CheckLicense())
                                    {
                                        App.bIsInTrial = false;
                                        App.Settings.IsInTrial = false;
                                        App.Settings.Write();
                                    }
                                    else if (CheckEmergencyLicense(true))
                                    {
                                        App.bIsInTrial = false;
                                        App.Settings.IsInTrial = false;
                                        App.Settings.Write();
                                    }
                                }
                                catch
                                {
                                }
                            }

                            // The saved company name equal to the combined magic value also ends
                            // trial.
                            if (App.bIsInTrial && !String.IsNullOrEmpty(App.Settings.Company))
                            {
                                if (App.Settings.Company == App.sMagicPassword)
                                {
                                    App.bIsInTrial = false;
                                    App.Settings.IsInTrial = false;
                                    App.Settings.Write();
                                }
                            }
                        }

                        designView.ShowImageLibraryDialogWithProgress();
                    }
                    
                    break;

                case Resource.Id.action_instantproposal_mi:
                
                    if (designView == null)
                        return false;

                    if (designView.GetType() == typeof(InteractiveDesignActivity))
                    {
                        designView.ShowInstantProposalWithProgress(designView);
                    }

                    break;

                // Rotation codes 8 and 6 are passed on as they stand; RotateBackground interprets
                // them.
                case Resource.Id.action_rotate270_mi:
                
                    if (designView == null)
                        return false;

                    if (designView.GetType () == typeof(InteractiveDesignActivity)) designView.RotateBackground(8);
                        
                    break;

                case Resource.Id.action_rotate90_mi:
                
                    if (designView == null)
                        return false;

                    if (designView.GetType () == typeof(InteractiveDesignActivity)) designView.RotateBackground(6);
                        
                    break;

                case Resource.Id.action_getdatabase_mi:
                
                    if (designView == null)
                        return false;

                    // Forced mode makes GetMobileDatabase prompt for a fresh download even when
                    // the local database is current.
                    if (designView.GetType () == typeof(InteractiveDesignActivity)) GetMobileDatabase(this, designView.View, designView, true);
                        
                    break;
                    
                case Resource.Id.action_designsettings_mi:
                
                    if (designView == null)
                        return false;

                    if (designView.GetType () == typeof(InteractiveDesignActivity)) designView.ShowSettingsDialog();
                        
                    break;

                case Resource.Id.action_backtotop_mi:

                    if (designView == null)
                        return false;

                    if (designView.GetType() == typeof(InteractiveDesignActivity)) designView.MakeBeforeObject(false, false);

                    break;

                // Scissor mode and any unfinished pattern are cleared before the scissor options
                // are presented.
                case Resource.Id.action_scissor_mi:
                
                    if (designView == null)
                        return false;

                    if (designView.GetType () == typeof(InteractiveDesignActivity))
                    {
                        designView.bScissorMode = false;
                        designView.CancelPattern();
                        designView.PresentScissorOptions();
                    }
                    
                    break;

                case Resource.Id.action_cancelpoint_mi:
                
                    if (designView == null)
                        return false;

                    if (designView.GetType () == typeof(InteractiveDesignActivity)) designView.CancelLastPoint();
                        
                    break;

                case Resource.Id.action_cancelpattern_mi:
                
                    if (designView == null)
                        return false;

                    if (designView.GetType () == typeof(InteractiveDesignActivity))
                    {
                        if (App._lastcontext != null) Toast.MakeText(App._lastcontext, "Cancel Pattern Operation", ToastLength.Short).Show();
                        designView.CancelPattern();
                        // The redraw is delayed by 100 ms so it runs after the pattern
                        // cancellation has been processed.
                        designView.View.PostDelayed (()=>{designView.InvalidateDesignView();}, 100);
                    }
                    
                    break;

                case Resource.Id.action_save_mi:
                
                    if (designView == null)
                        return false;

                    if (designView.GetType () == typeof(InteractiveDesignActivity))
                    {
                        designView.ShowSaveChoiceDialog();
                    }

                    break;

                case Resource.Id.action_sharedrawing_mi:

                    if (designView == null)
                        return false;

                    if (designView.GetType () == typeof(InteractiveDesignActivity))
                    {
                        designView.ShowSendDesignDialog();
                    }

                    break;

                case Resource.Id.action_shareintent_mi:
                
                    if (designView == null)
                        return false;

                    if (designView.GetType () == typeof(InteractiveDesignActivity)) designView.CreateShareIntent();

                    break;

                // The list pages act on designList or presentationList: new design, delete mode
                // with an explanatory alert, and the StartDropBox action bound to the deletemode
                // ids.
                case Resource.Id.action_new_mi:
                
                    if (designList == null)
                        return false;

                    if (designList.GetType () == typeof(InteractiveDesignListActivity))
                    {
                        designList.NewDesign();
                    }

                    break;

                case Resource.Id.action_delete_mi:
                
                    if (designList == null)
                        return false;

                    if (designList.GetType () == typeof(InteractiveDesignListActivity))
                    {
                        // Delete mode is switched on first, then the alert explains that picking a
                        // design in the list deletes it after confirmation.
                        designList.SetDeleteMode();

                        string sMsgDel = "To permanently delete a design,\nselect the desired design in the list.\nYou will be prompted to confirm the delete.";
                        sMsgDel = sMsgDel + "\n\nDeleting a design is also possible\nby press and holding the design in the list.";
                        App.ShowAlertDialog ("** Design List Is In Delete Mode **", sMsgDel, false);
                    }

                    break;

                case Resource.Id.action_deletemode_mi:
                
                    if (designList == null)
                        return false;

                    if (designList.GetType () == typeof(InteractiveDesignListActivity))
                    {
                        designList.StartDropBox();
                    }

                    break;

                case Resource.Id.action_delete2_mi:
                
                    if (presentationList == null)
                        return false;

                    if (presentationList.GetType () == typeof(PresentationListFragement))
                    {
                        presentationList.SetDeleteMode();

                        string sMsgDel = "To permanently delete a presentation file,\npress and hold the desired presentation\nfile in the list.\n\nYou will be prompted to confirm the delete.";
                        sMsgDel = sMsgDel + "\n\nDeleting a Presentation file is also possible\nby press and holding the Presentation file in the list.";
                        App.ShowAlertDialog ("** Presentation List Is In Delete Mode **", sMsgDel, false);
                    }

                    break;

                case Resource.Id.action_deletemode2_mi:
                
                    if (presentationList == null)
                        return false;

                    if (presentationList.GetType () == typeof(PresentationListFragement))
                    {
                        presentationList.StartDropBox();
                    }

                    break;

                // Toggles the current plan drawing kind (property line, house line, paver, edging,
                // plant) between its draw and edit sub-modes, swapping both icons. After a switch,
                // a kind without a drawn shape is forced back to draw mode. The kinds are tested
                // one after another, so once one block changes the mode, the later blocks no
                // longer match.
                case Resource.Id.action_editmode_mi:

                    if (planView == null)
                        return false;

                    // NONE or -1 means no drawing kind is active, so there is nothing to toggle.
                    if (planView.nDrawMode == (int)Constants.DrawModes.NONE || planView.nDrawMode == -1)
                        return false;

                    if (planView.nDrawMode == (int)Constants.DrawModes.PROPERTYLINE)
                    {
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_on);
                        planView.nDrawMode = (int)Constants.DrawModes.PROPERTYLINEEDIT;
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_off);
                        // The confirmation toast appears only when at least two property points
                        // exist; otherwise the guard below silently returns to draw mode.
                        if (App._lastcontext != null && planView.propertyPolygon != null && planView.propertyPoints.Count > 1) Toast.MakeText(App._lastcontext, "Edit Mode Selected", ToastLength.Short).Show();
                    }
                    else if (planView.nDrawMode == (int)Constants.DrawModes.PROPERTYLINEEDIT)
                    {
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                        planView.nDrawMode = (int)Constants.DrawModes.PROPERTYLINE;
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                        if (App._lastcontext != null) Toast.MakeText(App._lastcontext, "Draw Mode Selected", ToastLength.Short).Show();
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.PROPERTYLINE || planView.nDrawMode == (int)Constants.DrawModes.PROPERTYLINEEDIT)
                    {
                        if (planView.propertyPolygon != null) planView.propertyPolygon.Invalidate();
                        // Edit needs a polygon with at least two points. Example: in PAVER with
                        // one point, the switch to PAVEREDIT is undone here and the edit icon is
                        // turned off.
                        if (planView.propertyPolygon == null || planView.propertyPoints.Count < 2)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                            planView.nDrawMode = (int)Constants.DrawModes.PROPERTYLINE;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                        }
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.HOUSELINE)
                    {
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_on);
                        planView.nDrawMode = (int)Constants.DrawModes.HOUSELINEEDIT;
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_off);
                        if (App._lastcontext != null && planView.housePolygon != null && planView.housePoints.Count > 1) Toast.MakeText(App._lastcontext, "Edit Mode Selected", ToastLength.Short).Show();
                    }
                    else if (planView.nDrawMode == (int)Constants.DrawModes.HOUSELINEEDIT)
                    {
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                        planView.nDrawMode = (int)Constants.DrawModes.HOUSELINE;
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                        if (App._lastcontext != null) Toast.MakeText(App._lastcontext, "Draw Mode Selected", ToastLength.Short).Show();
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.HOUSELINE || planView.nDrawMode == (int)Constants.DrawModes.HOUSELINEEDIT)
                    {
                        if (planView.housePolygon != null) planView.housePolygon.Invalidate();
                        if (planView.housePolygon == null || planView.housePoints.Count < 2)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                            planView.nDrawMode = (int)Constants.DrawModes.HOUSELINE;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                        }
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.PAVER)
                    {
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_on);
                        planView.nDrawMode = (int)Constants.DrawModes.PAVEREDIT;
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_off);
                        if (App._lastcontext != null && planView.paverPolygon != null && planView.paverPoints.Count > 1) Toast.MakeText(App._lastcontext, "Edit Mode Selected", ToastLength.Short).Show();
                    }
                    else if (planView.nDrawMode == (int)Constants.DrawModes.PAVEREDIT)
                    {
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                        planView.nDrawMode = (int)Constants.DrawModes.PAVER;
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                        if (App._lastcontext != null) Toast.MakeText(App._lastcontext, "Draw Mode Selected", ToastLength.Short).Show();
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.PAVER || planView.nDrawMode == (int)Constants.DrawModes.PAVEREDIT)
                    {
                        if (planView.paverPolygon != null) planView.paverPolygon.Invalidate();
                        if (planView.paverPolygon == null || planView.paverPoints.Count < 2)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                            planView.nDrawMode = (int)Constants.DrawModes.PAVER;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                        }
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.EDGING)
                    {
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_on);
                        planView.nDrawMode = (int)Constants.DrawModes.EDGINGEDIT;
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_off);
                        if (App._lastcontext != null && planView.edgingPolygon != null && planView.edgingPoints.Count > 1) Toast.MakeText(App._lastcontext, "Edit Mode Selected", ToastLength.Short).Show();
                    }
                    else if (planView.nDrawMode == (int)Constants.DrawModes.EDGINGEDIT)
                    {
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                        planView.nDrawMode = (int)Constants.DrawModes.EDGING;
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                        if (App._lastcontext != null) Toast.MakeText(App._lastcontext, "Draw Mode Selected", ToastLength.Short).Show();
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.EDGING || planView.nDrawMode == (int)Constants.DrawModes.EDGINGEDIT)
                    {
                        if (planView.edgingPolygon != null) planView.edgingPolygon.Invalidate();
                        if (planView.edgingPolygon == null || planView.edgingPoints.Count < 2)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                            planView.nDrawMode = (int)Constants.DrawModes.EDGING;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                        }
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.PLANT)
                    {
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_on);
                        planView.nDrawMode = (int)Constants.DrawModes.PLANTEDIT;
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_off);
                        if (App._lastcontext != null && planView.plantPolygon != null) Toast.MakeText(App._lastcontext, "Edit Mode Selected", ToastLength.Short).Show();
                    }
                    else if (planView.nDrawMode == (int)Constants.DrawModes.PLANTEDIT)
                    {
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                        planView.nDrawMode = (int)Constants.DrawModes.PLANT;
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                        if (App._lastcontext != null) Toast.MakeText(App._lastcontext, "Draw Mode Selected", ToastLength.Short).Show();
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.PLANT || planView.nDrawMode == (int)Constants.DrawModes.PLANTEDIT)
                    {
                        if (planView.plantPolygon != null) planView.plantPolygon.Invalidate();
                        // Plants are checked only for a polygon, not a point count, so a single
                        // symbol is enough to edit.
                        if (planView.plantPolygon == null)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                            planView.nDrawMode = (int)Constants.DrawModes.PLANT;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                        }
                    }

                    break;

                // Mirrors the edit toggle from the draw button: draw becomes edit, and edit
                // becomes draw. When the guard forces draw mode it also explains why. Example:
                // PROPERTYLINEEDIT with no property polygon switches to PROPERTYLINE, and the
                // guard then shows the "Edit Mode not available" toast.
                case Resource.Id.action_drawmode_mi:

                    if (planView == null)
                        return false;

                    if (planView.nDrawMode == (int)Constants.DrawModes.NONE || planView.nDrawMode == -1)
                        return false;

                    if (planView.nDrawMode == (int)Constants.DrawModes.PROPERTYLINEEDIT)
                    {
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                        planView.nDrawMode = (int)Constants.DrawModes.PROPERTYLINE;
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                        if (App._lastcontext != null) Toast.MakeText(App._lastcontext, "Draw Mode Selected", ToastLength.Short).Show();
                    }
                    else if (planView.nDrawMode == (int)Constants.DrawModes.PROPERTYLINE)
                    {
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_off);
                        planView.nDrawMode = (int)Constants.DrawModes.PROPERTYLINEEDIT;
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_on);
                        if (App._lastcontext != null && planView.propertyPolygon != null && planView.propertyPoints.Count > 1) Toast.MakeText(App._lastcontext, "Edit Mode Selected", ToastLength.Short).Show();
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.PROPERTYLINE || planView.nDrawMode == (int)Constants.DrawModes.PROPERTYLINEEDIT)
                    {
                        if (planView.propertyPolygon != null) planView.propertyPolygon.Invalidate();
                        if (planView.propertyPolygon == null || planView.propertyPoints.Count < 2)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                            planView.nDrawMode = (int)Constants.DrawModes.PROPERTYLINE;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                            Toast.MakeText(App._lastcontext, "Edit Mode not available if no property lines are drawn", ToastLength.Long).Show();
                        }
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.HOUSELINEEDIT)
                    {
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                        planView.nDrawMode = (int)Constants.DrawModes.HOUSELINE;
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                        if (App._lastcontext != null) Toast.MakeText(App._lastcontext, "Draw Mode Selected", ToastLength.Short).Show();
                    }
                    else if (planView.nDrawMode == (int)Constants.DrawModes.HOUSELINE)
                    {
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_off);
                        planView.nDrawMode = (int)Constants.DrawModes.HOUSELINEEDIT;
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_on);
                        if (App._lastcontext != null && planView.housePolygon != null && planView.housePoints.Count > 1) Toast.MakeText(App._lastcontext, "Edit Mode Selected", ToastLength.Short).Show();
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.HOUSELINE || planView.nDrawMode == (int)Constants.DrawModes.HOUSELINEEDIT)
                    {
                        if (planView.housePolygon != null) planView.housePolygon.Invalidate();
                        if (planView.housePolygon == null || planView.housePoints.Count < 2)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                            planView.nDrawMode = (int)Constants.DrawModes.HOUSELINE;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                            Toast.MakeText(App._lastcontext, "Edit Mode not available if no house lines are drawn", ToastLength.Long).Show();
                        }
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.PAVEREDIT)
                    {
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                        planView.nDrawMode = (int)Constants.DrawModes.PAVER;
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                        if (App._lastcontext != null) Toast.MakeText(App._lastcontext, "Draw Mode Selected", ToastLength.Short).Show();
                    }
                    else if (planView.nDrawMode == (int)Constants.DrawModes.PAVER)
                    {
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_off);
                        planView.nDrawMode = (int)Constants.DrawModes.PAVEREDIT;
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_on);
                        if (App._lastcontext != null && planView.paverPolygon != null && planView.paverPoints.Count > 1) Toast.MakeText(App._lastcontext, "Edit Mode Selected", ToastLength.Short).Show();
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.PAVER || planView.nDrawMode == (int)Constants.DrawModes.PAVEREDIT)
                    {
                        if (planView.paverPolygon != null) planView.paverPolygon.Invalidate();
                        if (planView.paverPolygon == null || planView.paverPoints.Count < 2)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                            planView.nDrawMode = (int)Constants.DrawModes.PAVER;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                            Toast.MakeText(App._lastcontext, "Edit Mode not available if no paver lines are drawn", ToastLength.Long).Show();
                        }
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.EDGINGEDIT)
                    {
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                        planView.nDrawMode = (int)Constants.DrawModes.EDGING;
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                        if (App._lastcontext != null) Toast.MakeText(App._lastcontext, "Draw Mode Selected", ToastLength.Short).Show();
                    }
                    else if (planView.nDrawMode == (int)Constants.DrawModes.EDGING)
                    {
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_off);
                        planView.nDrawMode = (int)Constants.DrawModes.EDGINGEDIT;
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_on);
                        if (App._lastcontext != null && planView.edgingPolygon != null && planView.edgingPoints.Count > 1) Toast.MakeText(App._lastcontext, "Edit Mode Selected", ToastLength.Short).Show();
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.EDGING || planView.nDrawMode == (int)Constants.DrawModes.EDGINGEDIT)
                    {
                        if (planView.edgingPolygon != null) planView.edgingPolygon.Invalidate();
                        if (planView.edgingPolygon == null || planView.edgingPoints.Count < 2)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                            planView.nDrawMode = (int)Constants.DrawModes.EDGING;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                            Toast.MakeText(App._lastcontext, "Edit Mode not available if no edging lines are drawn", ToastLength.Long).Show();
                        }
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.PLANTEDIT)
                    {
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                        planView.nDrawMode = (int)Constants.DrawModes.PLANT;
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                        if (App._lastcontext != null) Toast.MakeText(App._lastcontext, "Draw Mode Selected", ToastLength.Short).Show();
                    }
                    else if (planView.nDrawMode == (int)Constants.DrawModes.PLANT)
                    {
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_off);
                        planView.nDrawMode = (int)Constants.DrawModes.PLANTEDIT;
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_on);
                        if (App._lastcontext != null && planView.plantPolygon != null) Toast.MakeText(App._lastcontext, "Edit Mode Selected", ToastLength.Short).Show();
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.PLANT || planView.nDrawMode == (int)Constants.DrawModes.PLANTEDIT)
                    {
                        if (planView.plantPolygon != null) planView.plantPolygon.Invalidate();
                        if (planView.plantPolygon == null)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                            planView.nDrawMode = (int)Constants.DrawModes.PLANT;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                            Toast.MakeText(App._lastcontext, "Edit Mode not available if no symbols are drawn", ToastLength.Long).Show();
                        }
                    }

                    break;

                // Closing a shape applies only to property and house lines; other kinds ignore
                // this action.
                case Resource.Id.action_closeshape_mi:

                    if (planView == null)
                        return false;

                    if (planView.nDrawMode == (int)Constants.DrawModes.NONE || planView.nDrawMode == -1)
                        return false;

                    if (planView.nDrawMode == (int)Constants.DrawModes.PROPERTYLINE || planView.nDrawMode == (int)Constants.DrawModes.PROPERTYLINEEDIT)
                    {
                        planView.CloseShape(planView.nDrawMode);
                        if (planView.propertyPolygon != null) planView.propertyPolygon.Invalidate();
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.HOUSELINE || planView.nDrawMode == (int)Constants.DrawModes.HOUSELINEEDIT)
                    {
                        planView.CloseShape(planView.nDrawMode);
                        if (planView.housePolygon != null) planView.housePolygon.Invalidate();
                    }

                    break;

                // Starts a new shape of the current kind and drops back to draw mode. Plant mode
                // is not handled here, and SetPlanViewBar hides this action while a plant is
                // selected.
                case Resource.Id.action_newshape_mi:

                    if (planView == null)
                        return false;

                    if (planView.nDrawMode == (int)Constants.DrawModes.NONE || planView.nDrawMode == -1)
                        return false;

                    if (planView.nDrawMode == (int)Constants.DrawModes.PROPERTYLINE || planView.nDrawMode == (int)Constants.DrawModes.PROPERTYLINEEDIT)
                    {
                        planView.AddNewShape(planView.nDrawMode);
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                        planView.nDrawMode = (int)Constants.DrawModes.PROPERTYLINE;
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                        if (planView.propertyPolygon != null) planView.propertyPolygon.Invalidate();
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.HOUSELINE || planView.nDrawMode == (int)Constants.DrawModes.HOUSELINEEDIT)
                    {
                        planView.AddNewShape(planView.nDrawMode);
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                        planView.nDrawMode = (int)Constants.DrawModes.HOUSELINE;
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                        if (planView.housePolygon != null) planView.housePolygon.Invalidate();
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.PAVER || planView.nDrawMode == (int)Constants.DrawModes.PAVEREDIT)
                    {
                        planView.AddNewShape(planView.nDrawMode);
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                        planView.nDrawMode = (int)Constants.DrawModes.PAVER;
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                        if (planView.paverPolygon != null) planView.paverPolygon.Invalidate();
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.EDGING || planView.nDrawMode == (int)Constants.DrawModes.EDGINGEDIT)
                    {
                        planView.AddNewShape(planView.nDrawMode);
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                        planView.nDrawMode = (int)Constants.DrawModes.EDGING;
                        _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                        if (planView.edgingPolygon != null) planView.edgingPolygon.Invalidate();
                    }

                    break;

                // Removes the last point of whichever kind is active, then redraws that kind's
                // polygon.
                case Resource.Id.action_cancelpoint_plan_mi:

                    if (planView == null)
                        return false;

                    if (planView.nDrawMode == (int)Constants.DrawModes.NONE || planView.nDrawMode == -1)
                        return false;

                    if (planView.nDrawMode == (int)Constants.DrawModes.PROPERTYLINE || planView.nDrawMode == (int)Constants.DrawModes.PROPERTYLINEEDIT)
                    {
                        planView.CancelLastPoint(planView.nDrawMode);
                        if (planView.propertyPolygon != null) planView.propertyPolygon.Invalidate();
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.HOUSELINE || planView.nDrawMode == (int)Constants.DrawModes.HOUSELINEEDIT)
                    {
                        planView.CancelLastPoint(planView.nDrawMode);
                        if (planView.housePolygon != null) planView.housePolygon.Invalidate();
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.PAVER || planView.nDrawMode == (int)Constants.DrawModes.PAVEREDIT)
                    {
                        planView.CancelLastPoint(planView.nDrawMode);
                        if (planView.paverPolygon != null) planView.paverPolygon.Invalidate();
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.EDGING || planView.nDrawMode == (int)Constants.DrawModes.EDGINGEDIT)
                    {
                        planView.CancelLastPoint(planView.nDrawMode);
                        if (planView.edgingPolygon != null) planView.edgingPolygon.Invalidate();
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.PLANT || planView.nDrawMode == (int)Constants.DrawModes.PLANTEDIT)
                    {
                        planView.CancelLastPoint(planView.nDrawMode);
                        if (planView.plantPolygon != null) planView.plantPolygon.Invalidate();
                    }

                    break;

                // Deletes the current kind's shapes through its Cancel method; with no polygon of
                // that kind, a toast says there is nothing to delete.
                case Resource.Id.action_deleteplan_mi:

                    if (planView == null)
                        return false;

                    if (planView.nDrawMode == (int)Constants.DrawModes.NONE || planView.nDrawMode == -1)
                        return false;

                    if (planView.nDrawMode == (int)Constants.DrawModes.PROPERTYLINE || planView.nDrawMode == (int)Constants.DrawModes.PROPERTYLINEEDIT)
                    {
                        if (planView.propertyPolygon != null)
                            planView.CancelPropertyLine();
                        else
                            Toast.MakeText(App._lastcontext, "No property lines to delete", ToastLength.Long).Show();
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.HOUSELINE || planView.nDrawMode == (int)Constants.DrawModes.HOUSELINEEDIT)
                    {
                        if (planView.housePolygon != null)
                            planView.CancelHouseLine();
                        else
                            Toast.MakeText(App._lastcontext, "No house shapes to delete", ToastLength.Long).Show();
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.PAVER || planView.nDrawMode == (int)Constants.DrawModes.PAVEREDIT)
                    {
                        if (planView.paverPolygon != null)
                            planView.CancelPaverLine();
                        else
                            Toast.MakeText(App._lastcontext, "No paver shapes to delete", ToastLength.Long).Show();
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.EDGING || planView.nDrawMode == (int)Constants.DrawModes.EDGINGEDIT)
                    {
                        if (planView.edgingPolygon != null)
                            planView.CancelEdgingLine();
                        else
                            Toast.MakeText(App._lastcontext, "No edging shapes to delete", ToastLength.Long).Show();
                    }

                    if (planView.nDrawMode == (int)Constants.DrawModes.PLANT || planView.nDrawMode == (int)Constants.DrawModes.PLANTEDIT)
                    {
                        if (planView.plantPolygon != null)
                            planView.CancelPlantLine();
                        else
                            Toast.MakeText(App._lastcontext, "No plant symbols to delete", ToastLength.Long).Show();
                    }

                    break;

                case Resource.Id.action_copy_mi2:

                    if (planView == null)
                        return false;

                    if (planView.nDrawMode == (int)Constants.DrawModes.PLANT || planView.nDrawMode == (int)Constants.DrawModes.PLANTEDIT)
                    {
                        // Copy needs a selected index inside plantArray.Points. Example:
                        // nSelectIndex 3 with three points fails the range test and shows the
                        // toast.
                        if (planView.plantPolygon != null && planView.nSelectIndex >= 0 && planView.plantArray != null && planView.nSelectIndex < planView.plantArray.Points.Count)
                            planView.CopyPlantObject();
                        else
                            Toast.MakeText(App._lastcontext, "No plant symbols selected to copy", ToastLength.Long).Show();
                    }

                    break;

                case Resource.Id.action_resetzoom_mi:

                    if (planView == null)
                        return false;

                    // Resetting zoom works in any drawing mode, including NONE.
                    planView.ResetZoom();
                    Toast.MakeText(App._lastcontext, "Drawing canvas centered and reset to 1:1 zoom", ToastLength.Long).Show();

                    break;

                default:
                
                    return base.OnOptionsItemSelected(item);
            }
            
            // Cases that break out of the switch report the item as handled.
            return true;
        }
        

        /// <summary>
        /// Opens a help PDF through the system launcher: choice 2 is the zones file, choice 3 the
        /// about file, and any other value the main help file. A missing zones or about file falls
        /// back to the main file. Nothing happens unless the home page is live. Example: choice 2
        /// with no zones file opens the main help.
        /// </summary>
        public static void ShowHelpFile(int nHelpChoice)
        {
            try
            {
                if (homeView != null && homeView.GetType () == typeof(HomeViewFragment))
                {
                    string sFile = System.IO.Path.Combine (App.documentDir, App.helpFile);

                    if (nHelpChoice == 2)
                    {
                        sFile = System.IO.Path.Combine (App.documentDir, App.helpFileContractorZones);

                       if (!System.IO.File.Exists(sFile)) sFile = System.IO.Path.Combine (App.documentDir, App.helpFile);
                    }

                    if (nHelpChoice == 3)
                    {
                        sFile = System.IO.Path.Combine (App.documentDir, App.helpFileContractorAbout);

                        if (!System.IO.File.Exists(sFile)) sFile = System.IO.Path.Combine (App.documentDir, App.helpFile);
                    }

                    try
                    {
                        // A launcher failure thrown from this call becomes the PDF-viewer toast;
                        // the outer catch covers failures before this point.
                        Xamarin.Essentials.Launcher.OpenAsync(new Xamarin.Essentials.OpenFileRequest {File = new Xamarin.Essentials.ReadOnlyFile(sFile)});
                    }
                    catch 
                    {
                        Toast.MakeText(App._lastcontext, "Could not start PDF viewer.", ToastLength.Long).Show();
                    }
                }
            }
            catch 
            {
                Toast.MakeText(App._lastcontext, "Could not start help viewer.", ToastLength.Long).Show();
            }
        }
        
        
        /// <summary>
        /// Account page layout: no home action, with help, settings, purchase and feedback shown.
        /// Every design, list and plan action is hidden, and so is the overflow.
        /// </summary>
        public static void SetHomeViewBar ()
        {
            if (homeView != null)
            {
_legacybar.ClearHomeAction();
_legacybar.ShowActionAtMenuId(Resource.Id.action_help_mi);
_legacybar.ShowActionAtMenuId(Resource.Id.action_settings_mi);
_legacybar.ShowActionAtMenuId(Resource.Id.action_purchase_mi);
_legacybar.ShowActionAtMenuId(Resource.Id.action_share_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_objectinfo_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_media_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_images_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_lock_background_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_zoomin_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_camera_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_new_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_cancelpattern_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_cancelpoint_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_save_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_delete_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_delete2_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_deletemode_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_deletemode2_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_editmode_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_drawmode_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_closeshape_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_newshape_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_cancelpoint_plan_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_deleteplan_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_copy_mi2);
_legacybar.HideActionAtMenuId(Resource.Id.action_resetzoom_mi);
_legacybar.HideOverflow();
            }
        }

        /// <summary>
        /// Design page layout: the home/up action is restored, and media, image library, background
        /// lock, zoom, camera and save are shown. This is the only layout that shows the overflow.
        /// Object info stays hidden until ShowObjectIcon shows it.
        /// </summary>
        public static void SetDesignViewBar ()
        {
            if (designView != null)
            {
_legacybar.RestoreHomeAction();
_legacybar.HideActionAtMenuId(Resource.Id.action_objectinfo_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_help_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_settings_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_new_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_cancelpattern_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_cancelpoint_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_purchase_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_share_mi);
_legacybar.ShowActionAtMenuId(Resource.Id.action_media_mi);
_legacybar.ShowActionAtMenuId(Resource.Id.action_images_mi);
_legacybar.ShowActionAtMenuId(Resource.Id.action_lock_background_mi);
_legacybar.ShowActionAtMenuId(Resource.Id.action_zoomin_mi);
_legacybar.ShowActionAtMenuId(Resource.Id.action_camera_mi);
_legacybar.ShowActionAtMenuId(Resource.Id.action_save_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_delete_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_delete2_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_deletemode_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_deletemode2_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_editmode_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_drawmode_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_closeshape_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_newshape_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_cancelpoint_plan_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_deleteplan_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_copy_mi2);
_legacybar.HideActionAtMenuId(Resource.Id.action_resetzoom_mi);
_legacybar.ShowOverflow();
            }
        }

        /// <summary>
        /// Design list layout: only new design, delete and the deletemode action are shown.
        /// </summary>
        public static void SetDesignListBar ()
        {
            if (designList != null)
            {
_legacybar.ClearHomeAction();
_legacybar.ShowActionAtMenuId(Resource.Id.action_new_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_help_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_settings_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_objectinfo_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_media_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_images_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_purchase_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_share_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_lock_background_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_zoomin_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_camera_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_cancelpattern_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_cancelpoint_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_save_mi);
_legacybar.ShowActionAtMenuId(Resource.Id.action_delete_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_delete2_mi);
_legacybar.ShowActionAtMenuId(Resource.Id.action_deletemode_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_deletemode2_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_editmode_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_drawmode_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_closeshape_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_newshape_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_cancelpoint_plan_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_deleteplan_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_copy_mi2);
_legacybar.HideActionAtMenuId(Resource.Id.action_resetzoom_mi);
_legacybar.HideOverflow();
            }
        }

        /// <summary>
        /// Presentation list layout: only the second delete pair (delete2, deletemode2) is shown.
        /// </summary>
        public static void SetPresentationListBar ()
        {
            if (presentationList != null)
            {
_legacybar.ClearHomeAction();
_legacybar.HideActionAtMenuId(Resource.Id.action_help_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_settings_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_objectinfo_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_media_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_images_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_purchase_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_share_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_lock_background_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_zoomin_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_camera_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_new_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_cancelpattern_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_cancelpoint_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_save_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_delete_mi);
_legacybar.ShowActionAtMenuId(Resource.Id.action_delete2_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_deletemode_mi);
_legacybar.ShowActionAtMenuId(Resource.Id.action_deletemode2_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_editmode_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_drawmode_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_closeshape_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_newshape_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_cancelpoint_plan_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_deleteplan_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_copy_mi2);
_legacybar.HideActionAtMenuId(Resource.Id.action_resetzoom_mi);
_legacybar.HideOverflow();
            }
        }
        
        /// <summary>
        /// Shows the object-info action when a design is open. If the menu has visible items, its
        /// first item is also forced onto the bar with text. Then the design's tools dialog opens.
        /// Errors are swallowed.
        /// </summary>
        public static void ShowObjectIcon()
        {
            try
            {
                if (designView != null) _legacybar.ShowActionAtMenuId(Resource.Id.action_objectinfo_mi);

                if (designView != null && _menu != null && _menu.HasVisibleItems)
                {
                    _legacybar.ShowActionAtMenuId(Resource.Id.action_objectinfo_mi);
                    // The first item of the inflated menu is forced to show on the bar with text.
                    _menu.GetItem(0).SetShowAsAction(ShowAsAction.Always | ShowAsAction.WithText);
                    _menu.GetItem(0).SetVisible(true);
                }

                if (designView != null)
                {
                    designView.ShowToolsDialog();
                }
            }
            catch(Exception exc)
            {
                string e = exc.Message;
            }
        }
        
        /// <summary>
        /// Reverses ShowObjectIcon: hides the object-info action and the menu's first item, then
        /// dismisses the tools dialog.
        /// </summary>
        public static void HideObjectIcon()
        {
            try
            {
                if (designView != null) _legacybar.HideActionAtMenuId(Resource.Id.action_objectinfo_mi);
                
                if (designView != null && _menu != null && _menu.HasVisibleItems)
                {
                    _legacybar.HideActionAtMenuId(Resource.Id.action_objectinfo_mi);
                    _menu.GetItem(0).SetVisible(false);
                }

                if (designView != null)
                {
                    designView.DismissToolsDialog();
                }
            }
            catch(Exception exc)
            {
                string e = exc.Message;
            }
        }
        
        
        /// <summary>
        /// Pattern-entry layout: every design action and the overflow are hidden, leaving only
        /// cancel pattern and cancel last point. HidePatternIcons restores the full design layout.
        /// </summary>
        public static void ShowPatternIcons()
        {
            if (designView != null)
		{
_legacybar.HideActionAtMenuId(Resource.Id.action_objectinfo_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_media_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_images_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_help_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_settings_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_purchase_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_share_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_lock_background_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_zoomin_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_camera_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_new_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_save_mi);
_legacybar.HideOverflow();
_legacybar.ShowActionAtMenuId(Resource.Id.action_cancelpattern_mi);
_legacybar.ShowActionAtMenuId(Resource.Id.action_cancelpoint_mi);

            }
        }
        
        /// <summary>
        /// Exiting pattern entry simply reapplies the design page layout.
        /// </summary>
        public static void HidePatternIcons()
        {
            SetDesignViewBar();
        }


        /// <summary>
        /// Plan editing layout. It shows edit, draw, cancel point, delete and reset zoom. Close
        /// shape is shown only when no plant, paver or edging kind is selected and the CloseShape
        /// setting is off. New shape is hidden for plants, and copy is shown only for plants.
        /// Example: with a paver selected, close shape and copy are hidden and new shape is shown.
        /// </summary>
        public static void SetPlanViewBar ()
        {
            if (planView != null)
            {
_legacybar.ClearHomeAction();
_legacybar.HideActionAtMenuId(Resource.Id.action_objectinfo_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_help_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_settings_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_new_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_cancelpattern_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_cancelpoint_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_purchase_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_share_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_media_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_images_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_lock_background_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_zoomin_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_camera_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_save_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_delete_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_delete2_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_deletemode_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_deletemode2_mi);
_legacybar.HideOverflow();
_legacybar.ShowActionAtMenuId(Resource.Id.action_editmode_mi);
_legacybar.ShowActionAtMenuId(Resource.Id.action_drawmode_mi);

                if (!planView.IsPlantSelected() && !planView.IsPaverSelected() && !planView.IsEdgingSelected())
                {
                    if (App.Settings.CloseShape)
                        _legacybar.HideActionAtMenuId(Resource.Id.action_closeshape_mi);
                    else
                        _legacybar.ShowActionAtMenuId(Resource.Id.action_closeshape_mi);
                }
                else
                    _legacybar.HideActionAtMenuId(Resource.Id.action_closeshape_mi);

                if (!planView.IsPlantSelected())
                    _legacybar.ShowActionAtMenuId(Resource.Id.action_newshape_mi);
                else 
                    _legacybar.HideActionAtMenuId(Resource.Id.action_newshape_mi);

                _legacybar.ShowActionAtMenuId(Resource.Id.action_cancelpoint_plan_mi);
                _legacybar.ShowActionAtMenuId(Resource.Id.action_deleteplan_mi);
                
                if (planView.IsPlantSelected())
                    _legacybar.ShowActionAtMenuId(Resource.Id.action_copy_mi2);
                else 
                    _legacybar.HideActionAtMenuId(Resource.Id.action_copy_mi2);

                _legacybar.ShowActionAtMenuId(Resource.Id.action_resetzoom_mi);
            }
        }

        /// <summary>
        /// Reduced plan layout used by OnCreateOptionsMenu: every action is hidden, then reset zoom
        /// alone is shown again.
        /// </summary>
        public static void SetHelpPlanViewBar ()
        {
            if (planView != null)
            {
_legacybar.ClearHomeAction();
_legacybar.HideActionAtMenuId(Resource.Id.action_objectinfo_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_help_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_settings_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_new_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_cancelpattern_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_cancelpoint_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_purchase_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_share_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_media_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_images_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_lock_background_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_zoomin_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_camera_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_save_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_delete_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_delete2_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_deletemode_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_deletemode2_mi);
_legacybar.HideOverflow();
_legacybar.HideActionAtMenuId(Resource.Id.action_editmode_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_drawmode_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_closeshape_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_newshape_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_cancelpoint_plan_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_deleteplan_mi);
_legacybar.HideActionAtMenuId(Resource.Id.action_copy_mi2);
_legacybar.HideActionAtMenuId(Resource.Id.action_resetzoom_mi);
_legacybar.ShowActionAtMenuId(Resource.Id.action_resetzoom_mi);

            }
        }


        /// <summary>
        /// Deletes the local database, downloads a new one through App.DownloadDBFromFTP and
        /// dismisses the loading view even if the download throws. On a download started because
        /// the database was missing or stale, as opposed to a forced one, the image library dialog
        /// reopens once the file exists.
        /// </summary>
        private static void DownloadMobileDatabase(InteractiveDesignActivity ida, bool bForce = false)
        {
            string sFile = System.IO.Path.Combine (App.appdataDir, App.DBFile);

            if (System.IO.File.Exists(sFile)) System.IO.File.Delete (sFile);

                try
                {
                     App.DownloadDBFromFTP(App.appdataDir, App.DBFile, App.DBFile, bForce);
                }
                finally
                {
                    App.DisposeLoadingView();
                }

                if (!bForce && System.IO.File.Exists(sFile))
                {
                    ida.ShowImageLibraryDialog(true);
                }
        }


        /// <summary>
        /// Decides whether the mobile database needs downloading. It returns false when it has
        /// shown a confirmation dialog, whose OK button performs the download. It returns true when
        /// the local file can be used as is, and also after any exception.
        /// </summary>
        public static bool GetMobileDatabase(Activity act, Android.Views.View v, InteractiveDesignActivity ida, bool bForce = false)
        {
            try
            {
                String sFile = System.IO.Path.Combine (App.appdataDir, App.DBFile);
                Boolean bDownload = false;

                // A staleness check is made only when not forced, the file exists and the network
                // answers.
                if (!bForce && System.IO.File.Exists(sFile) && App.IsReachable("google.com",(Activity)App._lastcontext))
                {
                    System.IO.FileInfo info = new System.IO.FileInfo(sFile);

                        if (info != null)
                        {
                            DateTime mtime = info.CreationTime;
                            string sFileName = App.DBFile;
                            // The server date is shifted six hours back before the comparison.
                            // Example: a local file created at 10:00 and a server time of 15:00
                            // gives 09:00, so no download; a server time of 17:00 gives 11:00, so
                            // a download.
                            DateTime dt = App.CheckDBFileDateFTP(sFileName).AddHours(-6);

                            if (dt > mtime)
                            {
                                bDownload = true;
                            }
                        }
                }

				// A missing file always needs a download, and the target folder is created first
				// so the download has somewhere to write.
				if (!System.IO.File.Exists(sFile))
				{
					if (!System.IO.Directory.Exists(App.appdataDir)) System.IO.Directory.CreateDirectory (App.appdataDir);
					bDownload = true;
				}

                if (bForce)
                {
                    bDownload = true;
                }

                if( bDownload == true ) 
				{
                    Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(v.Context);

                    // Reachability is checked again when OK is pressed, since time may have passed
                    // since the prompt. On success the loading view is shown and the download runs
                    // one second later on the view's message queue.
                    builder.SetPositiveButton ("OK",(object sender, DialogClickEventArgs e)=> {

                        if (!App.IsReachable("google.com",(Activity)App._lastcontext))
                        {
				            App.DisposeLoadingView ();
                            App.ShowAlertDialog ("No Internet Access", "Can't access the Internet from this device.\nPlease check the connection of your device to the Internet and try again.", false);
                        }
                        else
                        {

				            act.RunOnUiThread (()=>{
                                App.DisposeLoadingView();
                                v.Invalidate ();
				            });

				            v.PostDelayed (()=>{
				            }, 1000);

				            act.RunOnUiThread (()=>{
					            App.ShowLoadingView ("Downloading Mobile Database\nPlease wait...", v.Context);
				            });

				            // The download runs inside a delayed post on the view's thread; the
				            // loading view is dismissed in finally whether it succeeds or throws.
				            v.PostDelayed (()=>{

				                try
     				            {
						    DownloadMobileDatabase(ida, bForce);
		                            	}
				                finally
    				                {
				                        App.DisposeLoadingView ();
				                    }
				            }, 1000);
                        }
                    }
                    );
                
                    builder.SetNegativeButton ("Cancel", (object sender, DialogClickEventArgs e) =>{
				        App.DisposeLoadingView ();
                        }
                    );
                
                    string sTitle = "PRO Landscape Contractor";
                    string sMsg = "Press OK To download The current mobile database file." + System.Environment.NewLine + System.Environment.NewLine + "Depending on your wireless speed, downloading the new\ndatabase file may take several minutes.";
                    // Forced downloads add a paragraph saying a manual download is needed only
                    // when the existing database has issues.
                    if (bForce) sMsg = sMsg + System.Environment.NewLine + System.Environment.NewLine + "PRO Landscape Contractor automatically downloads the latest database.\nDownload the current mobile image library database only if issues with the existing database.";
                    builder.SetTitle(sTitle);
                    builder.SetMessage(sMsg);
                    builder.SetCancelable(true);
                
                    builder.Create().Show();

		    // False tells the caller a dialog is pending, so it should not open the existing
		    // database yet.
		    return false;
                }
            }
            catch
            {
            } 

            return true;
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            return base.OnKeyDown(keyCode, e);
        }


        /// <summary>
        /// Tab-based navigation for pages 0 to 2, following the same save-prompt and activation
        /// rules as the drop-down. When the app is not activated and a tab other than the first was
        /// chosen, the tabs are rebuilt, the first tab is selected, home is shown and an alert
        /// explains.
        /// </summary>
        public void OnTabSelected(ActionBar.Tab tab, FragmentTransaction ft)
        {
            var aba = ActionBar;
            if(!App.bCanRun && aba != null && aba.SelectedTab != aba.GetTabAt(0))
            {
                RemoveTabs();
                AddTabs();

                aba.GetTabAt(0).Select();
                lock (_fragMgr)
                {
                    _fragMgr.ResetStackOnNextNavigation ();
                }

                MXContainer.Navigate("HomeView");
                App.ShowAlertDialog("PRO Landscape Contractor Not Activated", "PRO Landscape Contractor must be activated before using.", false);
                return;
            }
            
            // Selections fired while tabs are being removed are ignored.
            if (bIsRemovingTabs) return;
            
            switch (tab.Position) 
            {
            case 0:
                    if (designView != null)
                    {
                        if (designView.GetType () == typeof(InteractiveDesignActivity))
                        {
                            if (designView.bCancelExit || designView.bIsDirty)
                            {
                                // As in the drop-down, the save dialog is shown with the
                                // destination flag, and the tabs are rebuilt so the selection does
                                // not stay on the new tab.
                                designView.bHomePressed = true;
                                designView.ShowSaveDialog();

                                var ab = ActionBar;
                                if(ab != null)
                                {
                                    RemoveTabs();
                                    AddTabs();
                                }

                                return;
                            }
                        }
                    }
                    
                    lock (_fragMgr)
                    {
                        _fragMgr.ResetStackOnNextNavigation ();
                    }
                    
                    MXContainer.Navigate("HomeView");
                break;
                
            case 1:
                    if (designView != null)
                    {
                        if (designView.GetType () == typeof(InteractiveDesignActivity))
                        {
                            if (designView.bCancelExit || designView.bIsDirty)
                            {
                                designView.bShowPressed = true;
                                designView.ShowSaveDialog();

                                var ab = ActionBar;
                                if(ab != null)
                                {
                                    RemoveTabs();
                                    AddTabs();
                                }

                                return;
                            }
                        }
                    }

                    // After the save check, activation is tested again; an inactive app snaps back
                    // to the first tab.
                    if(!App.bCanRun)
                    {
                        var newa = ActionBar;
                        if (newa != null) newa.SelectTab(newa.GetTabAt(0));

                        App.ShowAlertDialog("PRO Landscape Contractor Not Activated", "PRO Landscape Contractor must be activated before using.", false);
                        return;
                    }
                    
                    lock (_fragMgr)
                    {
                        _fragMgr.ResetStackOnNextNavigation ();
                    }
                    
                MXContainer.Navigate("Presentations");
                    
                break;
                
            case 2:
                    if (designView != null)
                    {
                        if (designView.GetType () == typeof(InteractiveDesignActivity))
                        {
                            // Already on a dirty design, so the tab change is dropped without a
                            // prompt.
                            if (designView.bCancelExit || designView.bIsDirty)
                            {
                                return;
                            }
                        }
                    }

                    if(!App.bCanRun)
                    {
                        var newb = ActionBar;
                        if (newb != null) newb.SelectTab(newb.GetTabAt(0));

                        App.ShowAlertDialog("PRO Landscape Contractor Not Activated", "PRO Landscape Contractor must be activated before using.", false);
                        return;
                    }
                    else
                    {
   				        // The loading message is shown before the design list is navigated to.
   				        if (App._lastcontext != null)
                            (App._lastcontext as Activity).RunOnUiThread (() => {
                                App.ShowLoadingView("Finding existing designs, please wait...", App._lastcontext);
                            });
                    }

                    lock (_fragMgr)
                    {
                        _fragMgr.ResetStackOnNextNavigation ();
                    }
                    
                MXContainer.Navigate("InteractiveDesigns");
                    
                break;
            }
        }

        public void AddTabs()
        {
            var ab = ActionBar;
            if(ab != null && !bIsRemovingTabs)
            {
                if (ab.TabCount < 1)
                {
                }
            }
        }

        /// <summary>
        /// Removes all three tabs from the highest index down, so the lower indices stay valid
        /// during removal. Example: three tabs are removed at 2, then 1, then 0; the count ends at
        /// 0 and the flag is cleared.
        /// </summary>
        public void RemoveTabs()
        {
            bIsRemovingTabs = true;
            var ab = ActionBar;
            if(ab != null && ab.TabCount == 3)
            {
                if (ab.TabCount > 2) ab.RemoveTabAt(2);
                if (ab.TabCount > 1) ab.RemoveTabAt(1);
                if (ab.TabCount > 0) ab.RemoveTabAt(0);
            }

            if (ab.TabCount < 1 || ab.TabCount > 2) bIsRemovingTabs = false;
        }
        
        //backbutton pressed
        public override void OnBackPressed()
        {
            // Back key handling, in this order. The loading view is dismissed. A dirty design gets
            // its save dialog, and a dirty plan of a subscriber gets save-as. From a list or plan
            // page the drop-down returns to Account. On a bare Account page the process exits.
            // Otherwise the back-press counter and the back stack decide. Any exception falls back
            // to the platform default.
            try 
            {
                App.DisposeLoadingView();

		if (designView != null)
		{
	                if (designView.GetType () == typeof(InteractiveDesignActivity))
	                {
		                // bBackKey is set before the dirty check, so the design knows back was
		                // pressed even when no dialog appears.
		                designView.bBackKey = true;

		                if (designView.bCancelExit || designView.bIsDirty)
		                {
		                    designView.bBackKeyPressed = true;
		                    designView.ShowSaveDialog(); 
		                    return;
		                }
	                }
		}
                
		if (planView != null)
		{
	                if (planView.GetType () == typeof(PlanViewFragment))
	                {
	                    planView.bBackKey = true;

	                    if (planView.bCancelExit || planView.bIsDirty)
	                    {
	                        // Trial users are not offered save-as for plans, since saving needs a
	                        // subscription, and back continues past this check.
	                        if (App.bIsInTrial) IsPlanRegistered(null, 4);

	                        if (!App.bIsInTrial)
	                        {
	                            planView.bBackKeyPressed = true;
	                            planView.ShowSaveAsDialog(true); 
	                            return;
	                        }
	                    }
	                }
	            }

                // From a list or plan page, back resets the stack and sets the drop-down to
                // Account without finishing the activity.
                if (presentationList != null || designList != null || planView != null)
                {
                    lock (_fragMgr)
                    {
                        _fragMgr.ResetStackOnNextNavigation ();
                    }
			_legacybar.DropDownSelectedItemPosition = 0;
    			(_legacybar as Android.Views.View).Invalidate();

                    return;
                }
                
                // On the Account page with no other page live, back exits the app outright,
                // finishing the activity and killing the process.
                if (LegacyBar.DropDownSelectedItemPosition == 0 && (presentationList == null && designList == null && designView == null && planView == null))
                {
                    nHomeAndBackPressed = 0;

		    base.OnBackPressed();
		    this.Finish();
		    Android.OS.Process.KillProcess (Android.OS.Process.MyPid());
		    
                    return;
                }
                else
                {
                    if (LegacyBar.DropDownSelectedItemPosition == 0 && nHomeAndBackPressed == 1)
                        RunOnUiThread(() => Toast.MakeText(this, "Pess again to exit", ToastLength.Long).Show());
                }
                
                // The counter advances only while the back stack is empty, so the exit hint counts
                // presses on a bare home page.
                if (LegacyBar.DropDownSelectedItemPosition == 0 && FragmentManager.BackStackEntryCount == 0)
                    nHomeAndBackPressed++;
                
                // With entries left on the stack, back clears the page references and resets
                // navigation instead of popping a fragment.
                if (LegacyBar.DropDownSelectedItemPosition == 0 && FragmentManager.BackStackEntryCount > 0)
                {
                    designView = null;
                    designList = null;
                    presentationList = null;
                    planView = null;

                    lock (_fragMgr)
                    {
                        _fragMgr.ResetStackOnNextNavigation ();
                    }

			_legacybar.DropDownSelectedItemPosition = 0;
    			(_legacybar as Android.Views.View).Invalidate();

                    return;
                }

                base.OnBackPressed ();
            }
            catch
            {
                base.OnBackPressed();
            }
        }


        /// <summary>
        /// Under memory pressure, the cached image library folder is deleted and collections are
        /// requested in both the Mono and Java runtimes. The base call is made on the success path
        /// and the failure path alike.
        /// </summary>
        public override void OnLowMemory()
        {
            try
            {
                if (System.IO.Directory.Exists(App.libraryDir)) System.IO.Directory.Delete(App.libraryDir, true);
                GC.Collect(1);
                Java.Lang.JavaSystem.Gc();
            }
            catch
            {
        	    base.OnLowMemory();
                return;
            }

            base.OnLowMemory();
        }


        protected override void OnResume()
        {
            base.OnResume();
        }


        protected override void OnPause()
        {
            base.OnPause();

            Console.WriteLine("OnPause called");
        }


        /// <summary>
        /// The cached library folder is removed when the activity is destroyed; base.OnDestroy runs
        /// whether or not the delete throws.
        /// </summary>
        protected override void OnDestroy() 
        {
            try
            {
			    if (System.IO.Directory.Exists(App.libraryDir)) System.IO.Directory.Delete(App.libraryDir, true);
            }
            catch
            {
        	    base.OnDestroy();
		    return;
            }

 	    base.OnDestroy();
        }

        /// <summary>
        /// True only when Essentials reports Internet access and the reachability probe also
        /// succeeds; any exception counts as offline. The billing methods call it before touching
        /// the store.
        /// </summary>
        public static bool CheckConnectivity()
        {
            try
            {
                var current = Xamarin.Essentials.Connectivity.NetworkAccess;

                if (current == Xamarin.Essentials.NetworkAccess.Internet)
                {
                    if (App.IsReachable("google.com", (Activity)App._lastcontext))
                        return true;
                    else 
                        return false;
                }
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Checks the single monthly subscription product through WasItemPurchased, which also
        /// writes the subscription status to settings; errors give false.
        /// </summary>
        public static async Task<bool> CheckPurchases()
        {
            try
            {
                string[] productID = { "contractor.subscription.duration1month" };
				bool b = await WasItemPurchased(productID[0]);
                return b;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Refreshes the subscription status first, then opens the store's subscription management
        /// page. A subscriber gets the page for this product and package, anyone else the general
        /// list. Errors are swallowed.
        /// </summary>
        public static async Task<bool> CheckPurchasesWithManage()
        {
            try
            {
                string[] productID = { "contractor.subscription.duration1month" };
				bool b = await WasItemPurchased(productID[0]);

var url = "https://play.google.com/store/account/subscriptions";
            App.Settings.Read();

            if (App.Settings.ActiveSub)
            {
                url = "https://play.google.com/store/account/subscriptions?sku=contractor.subscription.duration1month&package=com.example.contractor";
            }

	    await Xamarin.Essentials.Launcher.OpenAsync(url);
            }
            catch
            {
            }

            return true;
        }
 
 
        /// <summary>
        /// Queries the store's subscriptions for productId and writes the outcome to settings. It
        /// returns false when billing is unsupported, the device is offline or the connection
        /// fails. The active flag is cleared and saved before the query, so a failed or empty query
        /// leaves the subscription inactive. The billing connection is closed in finally.
        /// </summary>
        async public static Task<bool> WasItemPurchased(string productId)
        {
            if (!CrossInAppBilling.IsSupported || !CheckConnectivity()) return false;

            var billing = CrossInAppBilling.Current;

            try
            {
                var connected = await billing.ConnectAsync(true);

                if (!connected)
                {
                    return false;
                }

                App.Settings.Read();
                App.Settings.ActiveSub = false;
                App.Settings.Write();

                var purchases = await billing.GetPurchasesAsync(ItemType.Subscription);
                // Only a purchase in the Purchased, Purchasing, Restored or Deferred state is
                // considered; any other state falls through to false with the flag already
                // cleared.
                if (purchases?.Any(p => p.ProductId == productId) == true)
                {
                    var purchase = purchases.FirstOrDefault(i => i.ProductId == productId);
                    
                    if (purchase != null && purchase.ProductId == productId)
                    {
                        if (purchase.State == PurchaseState.Purchased || purchase.State == PurchaseState.Purchasing || purchase.State == PurchaseState.Restored || purchase.State == PurchaseState.Deferred ) 	
                        {	
                            // Active when auto-renewing or Purchased. Example: a Restored purchase
                            // with auto-renew off puts the user back in trial and returns false,
                            // while a Purchased one with auto-renew off still counts as active.
                            if (purchase.AutoRenewing || purchase.State == PurchaseState.Purchased)
                            {
                                App.Settings.ActiveSub = true;
                                App.bIsInTrial = false;
                                App.Settings.IsInTrial = false;
                                App.Settings.Write();
                                return true;
                            }
                            else if (!purchase.AutoRenewing)
                            {
                                App.Settings.ActiveSub = false;
                                App.bIsInTrial = true;
                                App.Settings.IsInTrial = true;
                                App.Settings.Write();
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                var s = purchaseEx.Message;
            }
            catch (Exception ex)
            {
                var s = ex.Message;
            }

            finally
            {
                await billing.DisconnectAsync();
            }

            return false;
        }

        /// <summary>
        /// Finalizes (acknowledges) a purchase with the store unless it is already acknowledged.
        /// The success flag for this transaction is read from the finalize results, and a second
        /// attempt is made after one second if the first did not succeed. The state and the first
        /// result are sent to analytics.
        /// </summary>
        public static async Task<bool> AcknowledgePurchase(InAppBillingPurchase purchase)
        {
	        if (purchase == null) return false;

            var billing = CrossInAppBilling.Current;
            bool acknowledged = false;

            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("FragmentSettings.PurchaseFunctions.AcknowledgePurchase", new Dictionary<string, string> { { "purchase.IsAcknowledged", purchase.IsAcknowledged.ToString() } });

            if (!purchase.IsAcknowledged.Value)
            {
                var result = await billing.FinalizePurchaseAsync(purchase.TransactionIdentifier).ConfigureAwait(false);
                // First throws if the results contain no entry for this transaction id.
                acknowledged = result.First(a => a.Item1 == purchase.TransactionIdentifier).Item2;
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("FragmentSettings.PurchaseFunctions.AcknowledgePurchase", new Dictionary<string, string> { {"billing.FinalizePurchaseAsync", result.ToString()} });

                if (!acknowledged)
                {
                    // try again after 1 second if not ok
                    await Task.Delay(1000).ConfigureAwait(false);
                    result = await billing.FinalizePurchaseAsync(purchase.TransactionIdentifier).ConfigureAwait(false);
                }
            }

            return acknowledged;
        }
 
        /// <summary>
        /// Buys the subscription productId. A null purchase shows the sign-in alert. A Purchased
        /// result is finalized, the user is marked subscribed, settings are saved and a thank-you
        /// alert appears. Billing exceptions become an alert, and the connection is closed in
        /// finally.
        /// </summary>
        async public static Task<bool> PurchaseItem(string productId)
        {
            bool bReturn = false;
            if (!CrossInAppBilling.IsSupported || !CheckConnectivity()) return false;

            var billing = CrossInAppBilling.Current;

            try
            {
                var connected = await billing.ConnectAsync(true);

                if (!connected)
                {
				    return false;
                }

                var purchase = await billing.PurchaseAsync(productId, ItemType.Subscription, null, null, null);
                
                if (purchase == null)
                {
				    App.ShowAlertDialog("The Purchase Was Unsuccessful", "Please check if you are signed into your Google Account on this device and try again.", false);
				    return false;
                }
                else if (purchase.State == PurchaseState.Purchased)
                {
                    var ack = await CrossInAppBilling.Current.FinalizePurchaseAsync(purchase.TransactionIdentifier);
                    App.Settings.ActiveSub = true;
                    App.bIsInTrial = false;
                    App.Settings.IsInTrial = false;
                    App.Settings.Write();
				    App.ShowAlertDialog("PRO Landscape Contractor", "Thank you for purchasing a subscription to PRO Landscape Contractor!", false);
                }
            }
            catch (InAppBillingPurchaseException)
            {
			    App.ShowAlertDialog("PRO Landscape Contractor", "Unable to process purchase.\nPlease check if you have a payment method and are signed into your Google Account on this device and try again.", false);
            }
            catch(Exception)
            {
			    App.ShowAlertDialog("PRO Landscape Contractor", "Unable to process purchase.\nPlease check if you have a payment method and are signed into your Google Account on this device and try again.", false);
            }
            finally
            {
                await billing.DisconnectAsync();
            }

            return bReturn;
        }

        /// <summary>
        /// Opens the purchase dialog for view v when asked and the billing service connects. When a
        /// dialog is wanted but the device is offline, it alerts and stops. The connection is
        /// closed in finally, and PurchaseDialog reconnects on its own when it finds itself
        /// disconnected.
        /// </summary>
        public async static void CheckBilling(bool bShowDialog = false, View v = null)
        {
            if (App._lastcontext == null) return;
            
            if (bShowDialog && !CheckConnectivity())
            {
                App.DisposeLoadingView ();
                App.ShowAlertDialog("No Internet Access", "Can't access the Internet from this device.\nPlease check the connection of your device to the Internet and try again.", false);
                return;
            }

            if (CrossInAppBilling.IsSupported)
            {
                var billing = CrossInAppBilling.Current;

                try
                {
                    var connected = await billing.ConnectAsync(true);

				    if (connected)
				    {
                        if (bShowDialog)
                        {
                            MainActivity.PurchaseDialogFromView(v);
                       	}
					}
                }
                finally
                {
                    await billing.DisconnectAsync();
                }
            }
        }
        
        /* function to check the availability of a file on FTP */
        private bool IsFileOnFTP(string SourceFilePath)
        {
           // Tests whether a file exists at the root of the vendor FTP server. It returns true as
           // soon as it is found; any connection or login error results in false.
           string ftpServerIP = "ftp.vendor.example";
           string ftpUserID = "FTP_USER";
           string ftpPassword = "FTP_PASSWORD";

           // Path.Combine prefixes the root, so "a.cef" becomes "/a.cef"; an argument that is
           // already rooted is returned unchanged.
           string FtpFilePath = Path.Combine("/", SourceFilePath);

           try
           {
                using (Ftp ftp = new Ftp())
                {
                    try
                    {
                        ftp.Connect(ftpServerIP);

                        if (ftp.IsConnected)
                        {
                            ftp.Login(ftpUserID, ftpPassword);

                            if (ftp.FileExists(FtpFilePath))
                            {
                                return true;
                            }
                        
                            ftp.Disconnect();
                        }
                   }
                   catch (FtpException exc)
                   {
                       string s = exc.Message;
                   }
               }
           }
           catch(Exception e)
           {
               string s = e.Message;
           }

           return false;
        }


        /// <summary>
        /// Validates the purchase license file purchase.lic in the documents folder. The signature
        /// must verify and at least one of device id, Android id or account must match this device.
        /// The license must be for the monthly product, and the current time minus one day must not
        /// be more than one month past the purchase time. A valid file clears trial and returns
        /// true; an expired one restores trial and deletes the file.
        /// </summary>
        public static bool CheckLicense()
        {
            if (App._lastcontext == null) return false;
            
            // The account is looked up only when not yet known; the first account of the Google
            // type is taken.
            if (String.IsNullOrEmpty(sAccountID))
            {
                Android.Accounts.AccountManager am = Android.Accounts.AccountManager.Get(App._lastcontext);
                Android.Accounts.Account[] accts = am.GetAccounts ();
                if (accts != null && accts.Length != 0)
                {
                    for (int i = 0; i < accts.Length; i++)
                    {
                        Android.Accounts.Account ac = accts [i];
                        if (ac.Type == "com.google")
                        {
                            sAccountID = ac.Name;
                            break;
                        }
                    }
                }
            }

            if (App._lastcontext != null)
            {
			    if (String.IsNullOrEmpty(sMacID)) sMacID = App.GetMACID((Activity)App._lastcontext, false);
			    if (String.IsNullOrEmpty(sSecureID)) sSecureID = App.GetMACID((Activity)App._lastcontext, true);
            }
                
            // Devices without a secure id use the MAC id in its place, so the comparisons below
            // still have a value.
            if (String.IsNullOrEmpty(sSecureID)) sSecureID = sMacID;

            int nSkipOne = 0;

            string sLocFile = System.IO.Path.Combine (App.documentDir, "purchase.lic");

            if (System.IO.File.Exists(sLocFile))
            {
                using (System.IO.Stream stream = new System.IO.FileStream (sLocFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                if (stream != null)
                {
                    // The stream is closed right after loading, because the license object holds
                    // everything it needs.
                    Portable.Licensing.License license = Portable.Licensing.License.Load(stream);
            	
				    stream.Close ();
				    stream.Dispose ();

                    if (license != null && license.VerifySignature (sPublicKey))
                    {
                        string purchaseState = license.ProductFeatures.Get("PurchaseState");
                        string purchaseTime = license.ProductFeatures.Get("PurchaseTime");
                        string productID = license.ProductFeatures.Get("ProductId");
                        string purchaseDate = license.ProductFeatures.Get("PurchaseDate");
                        string deviceID = license.ProductFeatures.Get("DeviceID");
                        string accountID = license.ProductFeatures.Get("AccountID");
                        string androidID = license.ProductFeatures.Get("AndroidID");

                        // Device and Android ids are stored encrypted in the license and are
                        // decrypted with App.AppDeCryptString before comparison; the account id is
                        // compared as stored.
                        deviceID = App.AppDeCryptString(deviceID);
                        androidID = App.AppDeCryptString(androidID);

					    if (deviceID == sMacID) nSkipOne++;
					    if (androidID == sSecureID) nSkipOne++;
					    // The account counts only when the license has an AccountID and this
					    // device has a secure id.
					    if (!String.IsNullOrEmpty(accountID) && !String.IsNullOrEmpty(sSecureID)) if (accountID == sAccountID) nSkipOne++;
                        
                        DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
                        if (String.IsNullOrEmpty(purchaseTime)) purchaseTime = "0";
                        // PurchaseTime holds milliseconds since the Unix epoch and is converted to
                        // DateTime ticks. An empty or zero value falls back to PurchaseDate, which
                        // is already in ticks. A non-numeric value throws, and the callers in this
                        // class wrap the call in try/catch.
                        DateTime dt = origin.AddMilliseconds(Java.Lang.Long.ParseLong(purchaseTime));

                        if (dt > origin)
                            purchaseTime = (dt.Ticks).ToString();
                        else
                            purchaseTime = purchaseDate;

                        if (purchaseTime == "0")
                            purchaseTime = purchaseDate;

                        if (nSkipOne > 0)
                        {
                            if (!String.IsNullOrEmpty (purchaseTime))
                            {
                                int itemOrSubs = 0;

                                // Only the monthly product gets a one-month term; any other
                                // product id leaves the term at 0, and no verdict is reached.
                                if (productID == "contractor.subscription.duration1month") itemOrSubs = 1;

                                long lpurchaseTime = System.Convert.ToInt64(purchaseTime);

                                if (lpurchaseTime > 0 && itemOrSubs > 0)
                                {
                                    DateTime currentTime = DateTime.Now;
                                    // Network time, shifted six hours back, replaces the device
                                    // clock when the time server is reachable, so a changed device
                                    // clock does not decide validity.
                                    if (App.IsReachable("http://www.ntp.org",(Activity)App._lastcontext)) 
                                    {
                                        DateTime nowTime = App.GetNTPTime();
                                        if (nowTime != DateTime.MinValue) currentTime = nowTime.AddHours(-6);
                                    }

                                    DateTime purchTime = new DateTime(lpurchaseTime);
                                    // Subtracting a day from now gives one extra day before
                                    // expiry. Example: a purchase at day 0 stays valid while now
                                    // minus one day is at most one calendar month later.
                                    currentTime = currentTime.AddDays(-1);

                                    if (currentTime <= purchTime.AddMonths(itemOrSubs))
                                    {
                                        App.bIsInTrial = false;
                                        App.Settings.IsInTrial = false;

                                        App.Settings.Write();
                                        return true;
                                    }
                                    else
                                    {
                                        App.bIsInTrial = true;
                                        App.Settings.IsInTrial = true;
                                        App.Settings.Write();

                                        // An expired license file is deleted, so the next call
                                        // goes straight to false.
                                        if (System.IO.File.Exists(sLocFile)) System.IO.File.Delete(sLocFile);
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
                }
            }

            return false;
        }

        /// <summary>
        /// Validates or creates the emergency license Reg/&lt;secureId&gt;.cef, always refreshing
        /// the device identity first. An existing file is checked like purchase.lic, with a fixed
        /// one-month term counted from PurchaseDate. With no local file and bNoFTP false, the
        /// licensing FTP server is asked whether a file of that name exists. If it does, a new
        /// license dated now is signed and written locally, and true is returned.
        /// </summary>
        public static bool CheckEmergencyLicense(bool bNoFTP = false)
        {
            if (App._lastcontext == null) return false;
            
            Android.Accounts.AccountManager am = Android.Accounts.AccountManager.Get(App._lastcontext);
            Android.Accounts.Account[] accts = am.GetAccounts ();
            if (accts != null && accts.Length != 0)
            {
                for (int i = 0; i < accts.Length; i++)
                {
                    Android.Accounts.Account ac = accts [i];
                    if (ac.Type == "com.google")
                    {
                        sAccountID = ac.Name;
                        break;
                    }
                }
            }

            if (App._lastcontext != null)
            {
			    sMacID = App.GetMACID((Activity)App._lastcontext, false);
			    sSecureID = App.GetMACID((Activity)App._lastcontext, true);
            }
                
            if (String.IsNullOrEmpty(sSecureID)) sSecureID = sMacID;

            string sLocFile = System.IO.Path.Combine (App.regDir, sSecureID + ".cef");
            
            int retCode;

            if (System.IO.File.Exists(sLocFile))
            {
                using (System.IO.Stream stream = new System.IO.FileStream (sLocFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
            if (stream != null)
            {
                Portable.Licensing.License license = Portable.Licensing.License.Load (stream);
            	
				stream.Close ();
				stream.Dispose ();

                if (license != null && license.VerifySignature(sPublicKey))
                {
                    string purchaseDate = license.ProductFeatures.Get("PurchaseDate");
                    string deviceID = license.ProductFeatures.Get("DeviceID");
                    string accountID = license.ProductFeatures.Get("AccountID");
                    string androidID = license.ProductFeatures.Get("AndroidID");

			        int nSkipOne = 0;

				    // Any single matching identity field is enough, as in CheckLicense.
				    if (deviceID == sMacID) nSkipOne++;
				    if (androidID == sSecureID) nSkipOne++;
				    if (!String.IsNullOrEmpty(accountID) && !String.IsNullOrEmpty(sSecureID)) if (accountID == sAccountID) nSkipOne++;

                    if (nSkipOne > 0)
                    {
                        if (!String.IsNullOrEmpty (purchaseDate))
                        {
                            int itemOrSubs = 1;

                            // PurchaseDate here is already in ticks, written by the creation
                            // branch below.
                            long lpurchaseTime = System.Convert.ToInt64(purchaseDate);

                            if (lpurchaseTime > 0 && itemOrSubs > 0)
                            {
                                DateTime currentTime = DateTime.Now;
                                if (App.IsReachable("http://www.ntp.org",(Activity)App._lastcontext)) 
                                {
                                    DateTime nowTime = App.GetNTPTime();
                                    if (nowTime != DateTime.MinValue) currentTime = nowTime.AddHours(-6);
                                }

                                DateTime purchTime = new DateTime(lpurchaseTime);
                                currentTime = currentTime.AddDays(-1);

                                if (currentTime <= purchTime.AddMonths(itemOrSubs))
                                {
                                    App.bIsInTrial = false;
                                    App.Settings.IsInTrial = false;

                                    App.Settings.Write();
                                    return true;
                                }
                                else
                                {
                                    // Expiry only removes the file; unlike CheckLicense, the trial
                                    // flags are left as they are.
                                    if (System.IO.File.Exists(sLocFile)) System.IO.File.Delete(sLocFile);
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
                }
            }
            else if ( !bNoFTP )
            {
                // 550 is the FTP reply code for an unavailable file; it serves as "not registered"
                // until the server shows otherwise, and 0 means found.
                retCode = 550;

                if (App.IsReachable("http://www.vendor.example", (Activity)App._lastcontext))
                {
                try
                {
                    string licFileName = "/" + sSecureID + ".cef";
                    string ftpServer = "ftp.licensing.example";
                    string username = "LICENSE_FTP_USER";
                    string a = "FTP_";
                    string b = "LICENSE_";
                    string c = "PASSWORD";
                    string password = b + a + c;
                    DateTime datetimefile = new DateTime();

                    using (Rebex.Net.Ftp ftp = new Rebex.Net.Ftp())
                    {
				        try
				        {
					    ftp.Connect(ftpServer);

					    if (ftp.IsConnected)
					    {
						    ftp.Login(username, password);
						
						    if (ftp.FileExists(licFileName))
						    {
							    datetimefile = ftp.GetFileDateTime(licFileName);
						    }

						    ftp.Disconnect();

						    // A missing file leaves the default DateTime, whose year is 1, so only
						    // a real server timestamp after the year 2000 counts as registered.
						    if (datetimefile.Year > 2000)
							    retCode = 0;
						    else
							    retCode = 550;
					    }

				        }
				        catch (Rebex.Net.FtpException exc2)
				        {
					    string strFileName2 = exc2.Message;
					    retCode = 550;
					    return false;
				        }
                    }

                }
                catch (Exception iox2)
                {
                    string strFileName2 = iox2.Message;
                    retCode = 550;
					return false;
                }

                if (retCode == 0)
                {
						 FileStream fs = null;

						 try
						 {
							 if (!System.IO.Directory.Exists(App.regDir)) System.IO.Directory.CreateDirectory(App.regDir);

							 // FileMode.Create overwrites any earlier file with the same name.
							 fs = new FileStream(sLocFile, System.IO.FileMode.Create);

							 if (fs != null)
							 {

								DateTime nowTime = DateTime.Now;
								DateTime dt = App.GetNTPTime();
								// The start date is network time shifted six hours back when
								// available, otherwise local time, so the month runs from the
								// moment of creation.
								if (dt != DateTime.MinValue) nowTime = dt.AddHours(-6);
				                
				                Portable.Licensing.License license = Portable.Licensing.License.New()
				                    .WithUniqueIdentifier(Guid.NewGuid())
				                    .As(Portable.Licensing.LicenseType.Standard)
				                    .WithProductFeatures(new Dictionary<string, string> 
				                    {
				                        {"PurchaseDate", nowTime.Ticks.ToString()},
				                        {"DeviceID", sMacID},
				                        {"AccountID", sAccountID},
				                        {"AndroidID", sSecureID}
				                    })
				                    .LicensedTo(sAccountID, sAccountID)
				                    .CreateAndSignWithPrivateKey(sPrivateKey, App.sLicPassword);

								license.Save(fs);

								if (fs != null)
								{
									fs.Close();
									fs.Dispose();
								}

								fs = null;
							 }

						 }
						 catch (Exception exc)
						 {
							string ss = exc.Message;
							if (fs != null)
							{
								fs.Close();
								fs.Dispose();
							}

							fs = null;
							return false;
						 }

					// The fresh license is written but not validated here; the next call validates
					// it through the local-file branch.
					return true;
                }

              }
              
            }

            return false;
        }

        /// <summary>
        /// Awaits the upload of a license file to the licensing server.
        /// </summary>
        private async Task UploadLicToServer(String DestinationPath, String SourceFilePath, String FileName)
        {
            await UploadToFTP(DestinationPath, SourceFilePath, FileName);
        }

        /// <summary>
        /// Uploads SourceFilePath to the licensing FTP server on a thread-pool thread, then deletes
        /// the local file whether or not the upload worked. Example: DestinationPath "Lic" and
        /// FileName "a.cef" upload to "/Lic/a.cef"; an empty DestinationPath uploads to "/a.cef".
        /// </summary>
        private Task<int> UploadToFTP(String DestinationPath, String SourceFilePath, String FileName)
        {
            Task<int> t = Task.Run(() =>
            {
                int retCode = 0;
                string destFNT = Path.Combine("/", FileName);

                if (!String.IsNullOrEmpty(DestinationPath)) 
                    destFNT = Path.Combine("/", DestinationPath, FileName);

                try
                {
                  using (Rebex.Net.Ftp ftp = new Rebex.Net.Ftp())
                  {
                      try
                      {
                          ftp.Connect("ftp.licensing.example");

                          if (ftp.IsConnected)
                          {
			                  ftp.Login("LICENSE_FTP_USER", "LICENSE_" + "FTP_" + "PASSWORD");

                              if (File.Exists(SourceFilePath)) ftp.PutFile(SourceFilePath, destFNT);
                              ftp.Disconnect();
                          }
                      }
                      catch (Rebex.Net.FtpException exc)
                      {
                          string s = exc.Message;
                      }
                  }
                }
                catch (Exception e)
                {
                    string s = e.Message;
                }

                if (File.Exists(SourceFilePath))
                {
                    File.Delete(SourceFilePath);
                }

                return retCode;
            });

            return t;
        }





        #region PretendFileSystem

        /// <summary>
        /// Gets or sets the last known URI that the user selected. This is a persisted URI grant.
        /// </summary>
        public static System.Uri StorageUri
        {
            // Reads the folder URI saved under "LastUri" in Essentials preferences, or null when
            // none has been saved; OnActivityResult sets it after a folder is picked.
            get
            {
                string saveURLString = Xamarin.Essentials.Preferences.Get("LastUri", null);
                return saveURLString != null ? new System.Uri(saveURLString) : null;
            }
            set
            {
                Xamarin.Essentials.Preferences.Set("LastUri", value.ToString());
            }
        }

        /// <summary>
        /// Wraps the saved tree URI as a storage root through the SAF provider, using the last
        /// registered context.
        /// </summary>
        static StorageRoot GetTempStorage(System.Uri path, StorageOptions options = null)
        {
			StorageRoot root = SafStorgeProvider.CreateStorage(App._lastcontext, path,null);
            return root;
        }

        /// <summary>
        /// Opens the system folder picker, starting it at the app's folder on primary storage. If
        /// that folder does not exist there, the app folder under Documents is used instead. The
        /// result returns to OnActivityResult under openfolderRequest.
        /// </summary>
        public static void StartBrowser()
        {
        using (var intent = new Intent("android.intent.action.OPEN_DOCUMENT_TREE"))
        {
            // These extras ask the picker to show internal storage roots, which are hidden by
            // default on some devices.
            intent.PutExtra("android.content.extra.SHOW_ADVANCED", true);
            intent.PutExtra("android.content.extra.FANCY", true);
            string sAuthority = "com.android.externalstorage.documents";
            string initialuri = "primary:PRO Landscape Contractor";
            string sStorageDir = Android.OS.Environment.ExternalStorageDirectory.ToString();
            string imagesDir = Path.Combine (sStorageDir, App.sdcardFolder);

            try
            {
            	// The check runs on the real file system to choose between the two starting
            	// locations; any exception keeps the first one.
            	if (!Directory.Exists(imagesDir))
	       	    {
				sStorageDir = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDocuments).Path;
				imagesDir = Path.Combine (sStorageDir, App.sdcardFolder);
				if (Directory.Exists(imagesDir)) initialuri = "primary:/Documents/PRO Landscape Contractor";
	       	    }
            }
            catch
            {
    	    }

            // The externalstorage documents authority plus a "primary:" path forms the picker's
            // initial document URI.
            Android.Net.Uri initialDocumentUri = Android.Provider.DocumentsContract.BuildDocumentUri(sAuthority, initialuri);
            intent.PutExtra("android.provider.extra.INITIAL_URI", initialDocumentUri);
            ((Activity)App._lastcontext).StartActivityForResult(intent, openfolderRequest);
        }


        }

        /// <summary>
        /// Copies the design files from the selected folder into the app's document folder.
        /// </summary>
        public static void MigrateOldFiles()
        {
			// Copies files from the picked folder into the documents folder. Existing files are
			// skipped, except favorites, .plcs and .db files, which are replaced when the source
			// is larger. Each copy needs free space of 1.25 times its size; a shortage stops the
			// copying with an alert. Thumbnail .jpg files and symbol files are then copied by
			// plain paths from the old folder, new files only. Any error ends in a failure toast.
			try
			{
			Toast.MakeText(App._lastcontext, "Migrating design files, please wait...", ToastLength.Long).Show();

            string sStorageDir = Android.OS.Environment.ExternalStorageDirectory.ToString();
            string oldcontractorDir = Path.Combine (sStorageDir, App.sdcardFolder);

            if (!Directory.Exists(oldcontractorDir))
            {
                sStorageDir = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDocuments).Path;
                oldcontractorDir = Path.Combine (sStorageDir, App.sdcardFolder);
            }

            // The folder comes from the URI saved in OnActivityResult; with none saved, this call
            // fails and the catch shows the failure toast.
            var tempStorage = GetTempStorage(StorageUri);

			StorageEntry[] foundEntries = null;
            foundEntries = tempStorage.GetStreamEntries();

			if (foundEntries.Length != 0)
			{
			    bool bFiles = false;

			    for (int i = 0; i < foundEntries.Length; i++)
			    {
				StorageEntry fsi = foundEntries[i];
                if (fsi != null)
                {
                    if (fsi.IsStream)
                    {
					    string fName = Path.GetFileName(fsi.Name);
                        string destFileName = Path.Combine(App.documentDir, fName);

		                // Example: an existing favorites.plct of 10 KB is replaced by a 12 KB
		                // source and kept when the source is 10 KB. Any other existing file is
		                // always kept.
		                if (File.Exists(destFileName) && (destFileName.ToLower().Contains("favorites.plct") || destFileName.ToLower().Contains(".plcs") || destFileName.ToLower().Contains(".db")))
		                {
				    FileInfo info = new FileInfo(destFileName);
			            if (fsi.Size <= info.Length) continue;
		                }
		                else if (File.Exists(destFileName)) continue;

					    // check free space
					    long nFreeSpaceAvail = GetFreeSpace(App.documentDir) * 1024;
					    // GetFreeSpace returns whole kilobytes, so multiplying by 1024 gives bytes
					    // rounded down. Example: an 8 MB source needs 10 MB free.
					    long nFreeSpaceNeeded = (long)((fsi.Size) * 1.25);

					if (nFreeSpaceAvail < nFreeSpaceNeeded)
					{
						string sLowSpace = GetFreeSpaceString(App.documentDir);
						string sTitle = "Low on device storage space, may not be able to open or save designs";
						string sMsg = "This device has only ";
						sMsg += sLowSpace;
						sMsg += " free for opening and saving designs.\n";
						sMsg += "Please consider freeing space by deleting old designs or other unused data from your device.";
						App.ShowAlertDialog(sTitle, sMsg, false);
						// Low space ends the whole loop, so no later files are tried; the final
						// toast still reflects whether anything was copied before that.
						break;
					}

					    bFiles = true;

                        // Use BinaryReader and BinaryWriter to copy contents of PC file.
                        using (FileStream fileStream = new FileStream(destFileName, FileMode.Create))
                        {
							using (BinaryWriter writer = new BinaryWriter(fileStream))
							{
                            		using (BinaryReader reader = new BinaryReader(fsi.OpenStreamRead()))
                            		{
                               			try
                               			{
                                    			// Copying in 0x2000-byte (8 KB) chunks keeps memory
                                    			// use flat; ReadBytes returns an empty array at end
                                    			// of stream, which ends the loop.
                                    			byte[] chunk = reader.ReadBytes(0x2000);

                                    			while(chunk.Length > 0)
                                    			{
                                        			writer.Write(chunk);
                                        			chunk = reader.ReadBytes(0x2000);
                                    			}
                               			}
                               			finally
                               			{
                                    			if (writer != null) writer.Close();
                                    			if (fileStream != null) fileStream.Close();
                                    			if (reader != null) reader.Close();
                               			}
                            		}
                        	}
                        }
                    }
                }
            }

	                    if (bFiles)
        	                Toast.MakeText(App._lastcontext, "Contractor Files Successfully Migrated", ToastLength.Long).Show();
                	    else
	                        Toast.MakeText(App._lastcontext, "No New Files Found To Migrate", ToastLength.Long).Show();
            }

        // Thumbnails are copied only when the app's own thumbnail folder already exists, and only
        // files ending in .jpg are taken.
        string thumbDir = Path.Combine (oldcontractorDir, App.thumbFolder);

		if (Directory.Exists(thumbDir)) 
	        {
			string [] thumbFiles = Directory.GetFiles(thumbDir);
			if (Directory.Exists(App.thumbnailDir) && thumbFiles.Length > 0)
			{
				foreach (string s in thumbFiles.Where(i => i.EndsWith(".jpg")))
				{
					string fName = Path.GetFileName(s);
                    string destFileName = Path.Combine(App.thumbnailDir, fName);

					if (!File.Exists(destFileName)) File.Copy(s, destFileName, false); 
				}
			}

		}

        // Symbol files are copied without a name filter, again only into an existing symbol folder
        // and never over an existing file.
        string symbolsDir = Path.Combine (oldcontractorDir, App.symbolFolder);

		if (Directory.Exists(symbolsDir)) 
	        {
			string [] symbolFiles = Directory.GetFiles(symbolsDir);
			if (Directory.Exists(App.symbolDir) && symbolFiles.Length > 0)
			{
				foreach (string s in symbolFiles)
				{
					string fName = Path.GetFileName(s);
                    string destFileName = Path.Combine(App.symbolDir, fName);

					if (!File.Exists(destFileName)) File.Copy(s, destFileName, false); 
				}
			}

		}

            } 
	    catch(Exception exc) 
	    {
		string s = exc.Message;
		Toast.MakeText(App._lastcontext, "Unable to migrate Contractor Files", ToastLength.Long).Show();
	    }

        }

        /// <summary>
        /// Handles the folder picker's answer. A folder whose URI contains both "landscape" and
        /// "contractor", ignoring case, is accepted. Its access is made persistent, it is saved as
        /// StorageUri and migration starts one second later on the main thread. Any other folder
        /// brings up a prompt whose Yes button reopens the picker.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == openfolderRequest && resultCode == Android.App.Result.Ok)
            {
                var uri = data.Data;

				if (uri.ToString().ToLower().Contains("landscape") && uri.ToString().ToLower().Contains("contractor"))
				{
                // Only the read and write grant flags that came with the result are kept, since a
                // persistable grant can only be taken for access actually granted.
                ActivityFlags travelFlags = data.Flags & (ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
                ProPresenter.App._lastcontext.ContentResolver.TakePersistableUriPermission(uri, travelFlags);
                // Save Uri here.

                var suri = Android.Provider.DocumentsContract.BuildDocumentUriUsingTree(uri, Android.Provider.DocumentsContract.GetTreeDocumentId(uri));

                // The tree URI is turned into the document URI of the tree's root before saving,
                // because the storage wrapper lists entries from that document.
                StorageUri = new System.Uri(suri.ToString());
				// Migration shows toasts and dialogs, so it is posted to the main looper, and the
				// one-second delay lets the picker close first.
				Handler handler = new Handler(global::Android.OS.Looper.MainLooper);
                	Action myAction = () =>
                	{
					MigrateOldFiles();
                	};

				handler.PostDelayed(myAction, 1000);
				}
				else
				{
					string sTitle = "PRO Landscape Contractor Folder Not Selected";
					string sMsg = "Please select the 'PRO Landscape Contractor' folder,\nand select 'Use This Folder' to migrate old design files to the new location.\nContinue?";
					Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(ProPresenter.App._lastcontext);
					if (builder != null)
					{
					    builder.SetPositiveButton ("Yes",(object sender, DialogClickEventArgs e)=> {
					    	StartBrowser();
                            });
                
                                            builder.SetNegativeButton ("No", (object sender, DialogClickEventArgs e) =>{
                                            }
                                            );
                
                                            builder.SetTitle(sTitle);
                                            builder.SetMessage(sMsg);

                        builder.Create().Show();

					}

				}
            }
        }
        
        /// <summary>
        /// Opens the purchase dialog only when both a context and an anchor view are available.
        /// </summary>
        public static void PurchaseDialogFromView(View v)
        {
            if (App._lastcontext != null && v != null)
            {
                PurchaseDialog(v, false);
            }
        }
        
        /// <summary>
        /// Builds and shows the subscription dialog. It connects billing if needed and alerts when
        /// the service is unavailable. It loads product info for trial users, then lists a title, a
        /// status with a Manage button, a buy entry when product info loaded, and Exit. Any
        /// exception becomes an alert about being unable to show the dialog.
        /// </summary>
        public async static void PurchaseDialog(View v, bool bFromView = false)
        {
            try
            {
                App.DisposeLoadingView();
                
                if (v != null && v.Context != null)
                {
                    var billing = CrossInAppBilling.Current;

					if (CrossInAppBilling.IsSupported && !CrossInAppBilling.Current.IsConnected) 
					{
					    await billing.ConnectAsync(true);
	    			}
	    
	    				if (!CrossInAppBilling.IsSupported || !CrossInAppBilling.Current.IsConnected)
	    				{
                    		App.ShowAlertDialog ("Unable to Make Purchases, Google Play Billing Service Unavailable", "No Internet access on this device or can't connect to Google Play Billing.\nPlease check the connection of your device to the Internet, make sure you are signed into your Google Play account and try again.", false);
		    			return;
	    				}
	    
                    InAppBillingProduct item = null;

                    // Product details are fetched only for trial users, so the buy entry is shown
                    // only to them.
                    if (App.bIsInTrial)
                    {
	    			    string[] productId = { "contractor.subscription.duration1month" };

                        if (!CrossInAppBilling.Current.IsConnected) 
                        {
                            var connected = await billing.ConnectAsync(true);
                        }

                        if (CrossInAppBilling.Current.IsConnected) 
                        {
                            var _products = await billing.GetProductInfoAsync(ItemType.Subscription, productId);
                            item = _products.FirstOrDefault(i => i.ProductId == productId[0]);
                    	}
                    }

                    Android.App.Dialog dialog = null;

                    bool bResetPurchase = false;
                    string sStatusCaption = "Inactive";
                    string sSectionCaption = String.Empty;

                    string sTitleMsg = "A subscription purchase has access to an 11,000+ Image Library of Plants, Grass, Mulch, Hardscapes, Water Features and much more.  For use in quickly creating professional landscape designs.  The Image Library is added to and updated frequently.";

                    Android.Dialog.Section title = new Android.Dialog.Section(sTitleMsg);
                    Android.Dialog.Section status = new Android.Dialog.Section("Subscription Status");
                    status.FontColor = Color.Red;
                    status.FontSize = 20;
                    
                    Android.Dialog.StringElement statuselement = new Android.Dialog.StringElement(sStatusCaption);
                    statuselement.FontColor = Color.Red;

                        // The status starts as Inactive in red and turns green, showing the
                        // product description when one is known, once the saved settings say the
                        // user is out of trial.
                        if (!App.Settings.IsInTrial) 
                        {
                            status.FontColor = Color.DarkGreen;
                            statuselement.FontColor = Color.DarkGreen;
                            statuselement.Caption = "Active";

                            if (item != null && !String.IsNullOrEmpty(item.Description)) statuselement.Value = item.Description;
                        }

                        // A company name equal to the magic value overrides the caption.
                        if (App.Settings.Company == App.sMagicPassword) 
                        {
                            status.FontColor = Color.DarkGreen;
                            statuselement.FontColor = Color.DarkGreen;
                            statuselement.Caption = "Special Active Status";
                        }

						if (App.bIsInTrial)
						{
						    // A UserCode longer than four characters is parsed as a date and
						    // grants 31 days from that date. Example: a code dated ten days ago
						    // clears trial and shows Special Active User Status. A value that does
						    // not parse throws into the outer catch.
						    if (!String.IsNullOrEmpty(App.Settings.UserCode) && App.Settings.UserCode.Length > 4)
						    {
							    DateTime usertime = DateTime.Parse(App.Settings.UserCode);
							    if (usertime.AddDays(31) >= DateTime.Now)
							    {
								    App.bIsInTrial = false;
								    App.Settings.IsInTrial = false;
								    App.Settings.Write();
				                    status.FontColor = Color.Green;
				                    statuselement.FontColor = Color.Green;
				                    statuselement.Caption = "Special Active User Status";
							    }
							    else if (usertime.AddDays(31) < DateTime.Now && App.Settings.IsInTrial)
							    {
								    App.bIsInTrial = true;
								    App.Settings.IsInTrial = true;
								    App.Settings.Write();
							    }
						    }
						}

                    status.Add(statuselement);
	                // Manage dismisses the dialog and opens the store management page on a
	                // thread-pool task; dialog is assigned before Show, so the captured variable
	                // is set when the button is tapped.
	                Android.Dialog.ButtonElement manageElement = new Android.Dialog.ButtonElement("Manage Subscription", delegate
            	    {
	                      	if (dialog != null) dialog.Dismiss();
	            	 	Task.Run(async () => { await CheckPurchasesWithManage(); });
	                });
	                status.Add(manageElement);

                    Android.Dialog.Section section = new Android.Dialog.Section(sSectionCaption);

                    if (item != null)
                    {
                        if (item.ProductId == "contractor.subscription.duration1month")
                        {
                            statuselement.Value = "Purchased version features: " + item.Description;

                            Bitmap bmpTemp = BitmapFactory.DecodeResource(App._lastcontext.Resources, Resource.Drawable.googleplaylogo750225);
                            Android.Dialog.ImageStringElement element = new Android.Dialog.ImageStringElement(bmpTemp, null);
                            element.FontSizeLarge = 16;
                            element.FontSizeSmall = 10;

                            // Dense screens get a smaller title font. Example: 1080 px high at
                            // density 3 gives 12, 720 px at density 2 gives 12, and 720 px at
                            // density 1.5 keeps 16.
                            if ((App._lastcontext.Resources.DisplayMetrics.HeightPixels > 720 && App._lastcontext.Resources.DisplayMetrics.Density > 2) ||
                                (App._lastcontext.Resources.DisplayMetrics.HeightPixels <= 720 && App._lastcontext.Resources.DisplayMetrics.Density >= 2))
                            {
                                element.FontSizeLarge = 12;
                                element.FontSizeSmall = 10;
                            }

                            element.TextTopBold = true;
                            element.TextRightBold = true;
                            element.TextTop = item.Name;
                            element.TextBottom = item.Description;
                            element.TextRight = item.LocalizedPrice;
                            element.Tag = 1;

                            // Tapping the product closes the dialog and starts the store purchase
                            // flow for that product id.
                            element.Click += async delegate
                             {
					                if (dialog != null) dialog.Dismiss();
							        await MainActivity.PurchaseItem(item.ProductId);
                            };

                            section.Add(element);
                        }
                    }

                    Android.Dialog.ButtonElement exitelement = new Android.Dialog.ButtonElement("Exit", delegate
                    {
                      if (dialog != null) dialog.Dismiss();
                    });

                    Android.Dialog.Section exitsection = new Android.Dialog.Section("");   
                    exitelement.FontSize = 28;
                    exitelement.FontColor = Color.DarkBlue;
                    exitsection.Add(exitelement);

                    if (bResetPurchase)
                    {
                        Android.Dialog.StringElement resetlicense = new Android.Dialog.StringElement("Reset License", Resource.Layout.Dialog);
                        resetlicense.Click += delegate
                        {
                          if (dialog != null) dialog.Dismiss();
                          
                          string handlicfile = System.IO.Path.Combine (App.documentDir, "homepurchase.lic");
                          string sAccount = sAccountID;
                          if (String.IsNullOrEmpty(sAccount)) sAccount = sMacID;
                          sAccount = sAccount.Replace("@", "_");
                          string androidlicfile = System.IO.Path.Combine (App.documentDir, sAccount + "_home.lic");
                          if (System.IO.File.Exists(handlicfile)) System.IO.File.Delete(handlicfile);
                          if (System.IO.File.Exists(androidlicfile)) System.IO.File.Delete(androidlicfile);
                          string regfilename = System.IO.Path.Combine (App.regDir, sSecureID + ".hef");
                          if (System.IO.File.Exists(regfilename)) System.IO.File.Delete(regfilename);
                        };
                        section.Add(resetlicense);
                    }

                
                    Android.Dialog.RootElement root = new Android.Dialog.RootElement("Subscription");

                    root.Add(title);
                    root.Add(status);
                    root.Add(section);
                    root.Add(exitsection);

                    Android.Dialog.DialogAdapter da = new Android.Dialog.DialogAdapter (v.Context, root);
                    ListView lv = new ListView(v.Context);
                    lv.Adapter = da;

                    dialog = new Android.App.Dialog (v.Context, Android.Resource.Style.Theme);
                    dialog.SetTitle("PRO Landscape Contractor Subscription");
                    dialog.RequestWindowFeature((int)WindowFeatures.LeftIcon);
                    dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Color.LightGray));

                    // The dialog takes 75% of the screen width and its full height. Example: a
                    // 1920 px wide screen gives a 1440 px dialog.
                    int nDWidth = (int) (App._lastcontext.Resources.DisplayMetrics.WidthPixels * 0.75);
                    int nDHeight = App._lastcontext.Resources.DisplayMetrics.HeightPixels;
                    dialog.Window.SetLayout (nDWidth, nDHeight);
                    dialog.SetContentView (lv);
                    dialog.SetFeatureDrawableResource((int)WindowFeatures.LeftIcon, Resource.Drawable.purchase_light);
                    dialog.Window.SetGravity (GravityFlags.Top | GravityFlags.CenterHorizontal);
                    // A caller passing true gets the dialog anchored top right instead of top
                    // centre.
                    if (bFromView) dialog.Window.SetGravity (GravityFlags.Top | GravityFlags.Right);
                    // Touching outside does not dismiss the dialog, but the back key still cancels
                    // it.
                    dialog.SetCanceledOnTouchOutside(false);
                    dialog.SetCancelable (true);

                    dialog.Show();
                }
            }
            catch
            {
        	App.ShowAlertDialog ("Unable to Display Available Product Dialog to Make Purchases", "Check that the Google Play account the device is signed into has the ability to make purchases and try again.", false);
            }
        }





        /// <summary>
        /// Returns true when the user may open, save, share or change plan symbols. It first
        /// re-checks trial status like the image-library action. Type 4 returns false silently
        /// while still in trial. Types 1 to 3 show an explanation with a Purchase button that
        /// starts CheckBilling for v, and return false. Those dialog types need a non-null v for
        /// the dialog context.
        /// </summary>
        public static bool IsPlanRegistered(View v, int nType = 1)
        {
            if (App.bIsInTrial)
            {
                App.Settings.Read();

                if (!App.Settings.IsInTrial) 
                {
                    App.bIsInTrial = false;
                }
                else
                {
                    try
                    {
                        if (CheckLicense())
                        {
                            App.bIsInTrial = false;
                            App.Settings.IsInTrial = false;
                            App.Settings.Write();
                        }
                        else if (CheckEmergencyLicense(true))
                        {
                            App.bIsInTrial = false;
                            App.Settings.IsInTrial = false;
                            App.Settings.Write();
                        }
                    }
                    catch
                    {
                    }
                }

                if (App.bIsInTrial && !String.IsNullOrEmpty(App.Settings.Company))
                {
                    if (App.Settings.Company == App.sMagicPassword)
                    {
                        App.bIsInTrial = false;
                        App.Settings.IsInTrial = false;
                        App.Settings.Write();
                    }
                }
            }

            // Example: a trial user calling with type 4 gets false and no dialog, which is how the
            // page-switch and back handlers probe status quietly.
            if (App.bIsInTrial & nType == 4)
                return false;
            else if (App.bIsInTrial)
            {
                // Type 1, and any type other than 2, 3 or 4, uses the open-and-save message; 2 is
                // sharing and 3 is changing symbols.
                string sMsg = "Opening and saving of a plan is only available after purchasing a subscription.  Once a subscription is purchased you will be able to create, open, save and share plans.";
                
                if (nType == 2) 
                    sMsg = "Sharing of a plan is only available after purchasing a subscription.  Once a subscription is purchased you will be able to create, open, save and share plans.";
                
                if (nType == 3) 
                    sMsg = "Changing the default symbols of a plan is only available after purchasing a subscription.  Once a subscription is purchased you will be able to create, open, save, share and change symbols in plans.";

                Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(v.Context);
                builder.SetPositiveButton ("OK",(object sender2, DialogClickEventArgs e2)=> {}
                );
                
                builder.SetNegativeButton ("Purchase", (object sender3, DialogClickEventArgs e3) =>{
              
				    MainActivity.CheckBilling(true, v);
                
                });
                
                builder.SetTitle("PRO Landscape Contractor");
                builder.SetMessage(sMsg);
                builder.SetCancelable(true);
                
                builder.Create().Show();

                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Total size of the file system holding path. Both factors are cast to long before
        /// multiplying. Example: 1,000,000 blocks of 4096 bytes is 4,096,000,000, which overflows
        /// int.
        /// </summary>
        public long TotalMemory(String path) 
        {
			Android.OS.StatFs fs = new Android.OS.StatFs(path);
			long Total = ((long) fs.BlockCount) * ((long) fs.BlockSize);
			return Total;
        } 

        /// <summary>
        /// Bytes available to the app, counting available blocks only.
        /// </summary>
        public long FreeMemory(String path) 
        {	
            Android.OS.StatFs fs = new Android.OS.StatFs(path);
        	long available = ((long) fs.AvailableBlocks) * ((long) fs.BlockSize);
        	return available;
        } 

	/// <summary>
	/// Used bytes: the total minus the blocks available to the app.
	/// </summary>
	public long BusyMemory(String path)
	{
        Android.OS.StatFs fs = new Android.OS.StatFs(path);
		long total = ((long)fs.BlockCount) * ((long)fs.BlockSize);
		long free = ((long) fs.AvailableBlocks) * ((long) fs.BlockSize);
		long busy = total - free;
        	return busy;
	}

        /// <summary>
        /// Formats with up to two decimals and no trailing zeros. Example: 1.0 gives "1" and 1.256
        /// gives "1.26".
        /// </summary>
        public static string floatForm (double d)
        {
            return new Java.Text.DecimalFormat("#.##").Format(d);
        }

        /// <summary>
        /// Picks a unit by powers of 1024. Example: 500 gives "500 byte", 1536 gives "1.5 Kb" and
        /// 3,221,225,472 gives "3 GB".
        /// </summary>
        public static string bytesToHuman(long size)
        {
            long Kb = 1  * 1024;
            long Mb = Kb * 1024;
            long Gb = Mb * 1024;

            if (size <  Kb) return floatForm((double)        size     ) + " byte";
            if (size >= Kb && size < Mb) return floatForm((double)size / Kb) + " Kb";
            if (size >= Mb && size < Gb) return floatForm((double)size / Mb) + " MB";
            if (size >= Gb) return floatForm((double)size / Gb) + " GB";

            return "???";
        }

        /// <summary>
        /// Free bytes from the file system's free blocks. If StatFs fails, for example on a path
        /// that does not exist, the fixed value 170000 is returned instead.
        /// </summary>
        public static long FreeSDMemory(String path)
        {
            try
            {
                Android.OS.StatFs fs = new Android.OS.StatFs(path);
		            long free = ((long) fs.FreeBlocks) * ((long) fs.BlockSize);
        	    	return free;
            }
            catch
            {
		            return 170000L;
            }
        }

        /// <summary>
        /// Human-readable free space for the alert in MigrateOldFiles.
        /// </summary>
        public static string GetFreeSpaceString(string path)
        {
            return bytesToHuman(FreeSDMemory(path));
        }

        /// <summary>
        /// Free space in whole kilobytes by integer division. Example: the 170000-byte fallback
        /// becomes 166.
        /// </summary>
        public static long GetFreeSpace(string path)
        {
            long nFreeSpace = FreeSDMemory(path);
            nFreeSpace = nFreeSpace / 1024;
            return nFreeSpace;
        }

        #endregion

    /// <summary>
    /// Requests the storage and camera permissions
    /// if they have not been granted yet.
    /// </summary>
    async static Task TryToGetPermissions()
    {
   		// Requests the storage, camera and network permissions on Android 6 and later, unless read
   		// storage, write storage and camera are already granted. Request code 0 is returned to
   		// OnRequestPermissionsResult, which does not check it.
   		int RequestPermissionsId = 0;
		string[] PermissionsGroup =
		{
    			Android.Manifest.Permission.ReadExternalStorage,
    			Android.Manifest.Permission.WriteExternalStorage,
    			Android.Manifest.Permission.Camera,
    			Android.Manifest.Permission.Internet,
    			Android.Manifest.Permission.AccessWifiState,
    			Android.Manifest.Permission.AccessNetworkState
		};

		// The outer check admits KitKat and later, but the local function returns at once below
		// Android 6, where permissions are granted at install.
		if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
		{
            await GetPermissions();
        }

        async Task GetPermissions()
        {
            if (Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.M) return;

            // Only the three runtime permissions are tested; the network ones are not checked
            // before the request.
            if (App._lastcontext.CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) == Android.Content.PM.Permission.Granted
                && App._lastcontext.CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted
                && App._lastcontext.CheckSelfPermission(Android.Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted)
                return;

            // Cleared before asking, matching OnRequestPermissionsResult, which clears it again.
            ProPresenter.App.bFirstRun = false;

            // The request is started from a thread-pool task; the user's answer comes back through
            // OnRequestPermissionsResult on this activity.
            await Task.Run(() => AndroidX.Core.App.ActivityCompat.RequestPermissions((Activity)App._lastcontext, PermissionsGroup, RequestPermissionsId));
        }
    }

        /// <summary>
        /// MonoCross navigation callback, run on the UI thread. It looks up the container's view
        /// for viewType. With no view found, it creates a new fragment of viewType, places it in
        /// the container and pushes a back-stack entry unless a reset was requested. With a view
        /// found, it pops the whole back stack and removes the fragment in the container. Lookup
        /// errors are logged, except for the generic IMXView type, which rethrows.
        /// </summary>
        private void FragmentHandler(Type viewType)
        {
            int targetfragment = Resource.Id.fragment;
            RunOnUiThread(() =>
                {
                    MXViewPerspective mxViewPerspective = null;
                    IMXView newView = null;
                    View fragment = null;

                    try
                    {
                        mxViewPerspective = MXContainer.Instance.Views.GetViewPerspectiveForViewType (viewType);
                        newView = MXContainer.Instance.Views.GetView (mxViewPerspective);
                    
                    }
                    catch (Exception ex)
                    {
                        if (viewType == typeof(IMXView))
                        {
                            throw ex;
                        }
                        else
                        {
                            // For concrete view types, a failed lookup is expected and only
                            // logged; newView stays null and a new fragment is created.
                            string err = string.Format("{0} view caused expected exception in FragmentHandler:\r\n{1}", viewType, ex);
                            Console.WriteLine(err);
                        }
                    }
            
                    fragment = FindViewById<View> (targetfragment);

                    if (newView == null)
                    {
                        // instantiate view
                        var fm = FragmentManager.BeginTransaction ();
                        // Without the container view, no transition or back-stack entry is set;
                        // the replace is still attempted.
                        if (fragment != null)
                        {
                            fm.SetTransition (FragmentTransit.FragmentOpen);
                            
                            bool bReset = false;
                            lock (_fragMgr)
                            {
                            	bReset = _fragMgr.GetResetStatus();
                            }
                            
                            // After a reset request, the new fragment replaces the old one without
                            // a back-stack entry, so back cannot return to the previous page.
                            if (!bReset)
                            {
                                fm.AddToBackStack (null);
                            }
                        }

                        // viewType must be an Android.App.Fragment with a parameterless
                        // constructor, because Activator.CreateInstance builds it.
                        fm.Replace (targetfragment, (Android.App.Fragment)Activator.CreateInstance (viewType));
                        try
                        {
                            fm.Commit ();
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        // Popping with a null name and the Inclusive flag removes every back-stack
                        // entry.
                        FragmentManager.PopBackStackImmediate(null, PopBackStackFlags.Inclusive);

	                    if (fragment != null)
        	            {
                	        var ft = FragmentManager.BeginTransaction ();
                    	    // The fragment in the container is removed, leaving the container
                    	    // empty.
                    	    ft.Remove(FragmentManager.FindFragmentById (targetfragment));
      	                  ft.Commit ();
	                    }
                    }
                });
        }
	}
}
