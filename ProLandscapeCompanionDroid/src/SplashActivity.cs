/*
 * Launcher activity that starts MainActivity as a new task and then sets up the MonoCross
 * container for Android with the ProPresenter app. It registers which Android class displays each
 * model type. If the application context is missing, it throws before any container setup.
 */
using System;
using Android.App;
using MonoCross.Droid;
using Android.Runtime;
using Android.OS;
using ProLandscapeCompanion.Droid;
using MonoCross.Navigation;
using Android.Content;

namespace ProLandscapeCompanion.Droid
{
	/*
	 * SplashActivity is the initializer for the application.
	 * This Activity's job is to initialize the MXContainer for Android.
	 */

	// declares the activity
	[Activity(Theme = "@style/Theme.Splash", MainLauncher = true, LaunchMode = Android.Content.PM.LaunchMode.SingleTop, ScreenOrientation = Android.Content.PM.ScreenOrientation.SensorLandscape, NoHistory = true)]
	public class SplashActivity : Activity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
		}

		protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);

            // start and then leave the splash activity
            if (ApplicationContext != null)
            {
                Intent act = new Intent(ApplicationContext, typeof(MainActivity));
                // NewTask is required because the activity is started through ApplicationContext
                // rather than through an activity.
                act.AddFlags(ActivityFlags.NewTask);

                // MainActivity is launched before the container is initialized, within the same
                // call.
                ApplicationContext.StartActivity(act);
            }
            else
                throw new ApplicationException("Application failed to initialize", new NullReferenceException("ApplicationContext var was null"));

            MXDroidContainer.Initialize(new ProPresenter.App(), this);
            // Each AddView pairs a model type with the fragment or activity class that displays
            // it.
            MXContainer.AddView<ProPresenter.HomeInfo>(typeof(HomeViewFragment));
            MXContainer.AddView<ProPresenter.InteractiveDesignList>(typeof(InteractiveDesignListActivity));
            MXContainer.AddView<ProPresenter.InteractiveDesign>(typeof(InteractiveDesignActivity));
            MXContainer.AddView<ProPresenter.PresentationList>(typeof(PresentationListFragement));
            MXContainer.AddView<ProPresenter.InteractivePlan>(typeof(PlanViewFragment));
        }

		protected override void OnResume()
		{
			base.OnResume();
		}
	}
}
