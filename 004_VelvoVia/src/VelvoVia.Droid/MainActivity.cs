/*
 * Hosts the main screen: a drawer layout whose content frame shows one fragment at a time, chosen
 * from a map of view-model types to fragment types. On creation it registers itself as
 * IMainFragmentHost, sets up the app rater, a Google Analytics tracker with uncaught-exception
 * reporting and the Facebook SDK, and on a fresh start selects the main menu item. ShowFragment
 * and CloseFragment swap and pop fragments in the content frame, and OnBackPressed first lets a
 * current MainMapFragment consume the back press. Resume and pause send analytics, toggle Facebook
 * activation and record the pause time that decides when a rater launch is counted.
 */
using System;
using System.Diagnostics;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using VelvoVia.ViewModel;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Platform;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using System.Collections.Generic;
using Java.Interop;
using Android.Support.V4.App;
using Android.Gms.Analytics;
using Android.Gms.Analytics.HitBuilders;
using Java.Util;
using Android.Gms.Gcm;
using Android.Gms.Gcm.Iid;

namespace VelvoVia.Droid
{
	[Activity(Label = "VelvoVia",
		Icon = "@drawable/icon",
		Theme = "@style/Theme.Main")]
	public class MainActivity 
		: MvxFragmentActivity<MainViewModel>
		, IMainFragmentHost
    {
		DrawerLayout drawer;
		string _drawerTitle;
		string _title;
		View drawerMenuLayout;
		GcmRegistrationHandler GcmHandler;

		Tracker tracker;

		/// <summary>
		/// Starts from AppRaterAndroidSettings.Default and sets the dialog's string resources and
		/// the store ID on it.
		/// </summary>
		AppRater.Droid.AppRaterAndroidSettings AndroidSettings
		{
			get
			{
				var settings = AppRater.Droid.AppRaterAndroidSettings.Default;

				//Hook up the Android language strings
				settings.DialogTitleResourceId = Resource.String.rater_title;
				settings.RateMessageResourceId = Resource.String.rater_message;
				settings.RateButtonResourceId = Resource.String.rater_rate_now;
				settings.RateLaterResourceId = Resource.String.rater_remind_later;
				settings.CancelButtonResourceId = Resource.String.rater_no_thanks;

				settings.StoreID = "com.dalvetec.velvovia";

				return settings;
			}
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			// Registering this activity lets CustomViewPresenter resolve and finish it when
			// MainViewModel is shown again.
			Mvx.RegisterSingleton<IMainFragmentHost>(this);

			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.Main);

			Xamarin.Facebook.FacebookSdk.SdkInitialize(Setup.ApplicationContext);

			// Both titles start as the activity's current title.
			_title = _drawerTitle = Title;

			drawer = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
			drawerMenuLayout = FindViewById<RelativeLayout>(Resource.Id.DrawerMenu);

			AppRater.Droid.AndroidAppRater.Setup(this, VelvoViaAppStart.RaterSettings, AndroidSettings);

			tracker = GoogleAnalytics.GetInstance(this.ApplicationContext).NewTracker("UA-XXXXXXXX-X");

			// The dispatch period is in seconds, so queued hits are sent about every 10 seconds.
			GoogleAnalytics.GetInstance(this.ApplicationContext).SetLocalDispatchPeriod(10);

			tracker.SetSampleRate(100); // 100%
			// The session timeout is also in seconds.
			tracker.SetSessionTimeout(100);
			tracker.EnableExceptionReporting(true);
			tracker.EnableAutoActivityTracking(true);

			// Unsubscribed in OnDestroy, so the static event does not keep a destroyed activity
			// and its tracker reachable.
			AppDomain.CurrentDomain.UnhandledException += HandleUncaughtException;

			Xamarin.Facebook.FacebookSdk.SdkInitialize(ApplicationContext);

			// Only a fresh start selects the main menu item; on recreation the fragment manager
			// restores the previous content itself.
			if (savedInstanceState == null)
			{
				ViewModel.SelectMenuItemCommand.Execute(ViewModel.MainMenuItem);
			}

			//Google Cloud Messaging
			if(GcmHandler == null)
			{
				GcmHandler = new GcmRegistrationHandler(this);
			}
		}

		private void HandleUncaughtException(object sender, UnhandledExceptionEventArgs e)
		{
			// The built exception hit is a map of parameters; each key and value is converted with
			// ToString into a string dictionary for Send.
			var hit = new Dictionary<string, string>();

			var builtHit = new Android.Gms.Analytics.HitBuilders.ExceptionBuilder()
													.SetDescription(e.ExceptionObject.ToString())
													.SetFatal(e.IsTerminating)
													.Build();

			foreach (var key in builtHit.Keys)
			{
				hit.Add(key.ToString(), builtHit[key].ToString());
			}

			if (tracker != null)
				tracker.Send(hit);
		}

		public void OpenSideMenu()
		{
			drawer.OpenDrawer(drawerMenuLayout);
		}

		List<MvxFragment> fragmentCache = new List<MvxFragment>();

		/// <summary>
		/// Reuses a fragment already tagged for the requested view-model type; otherwise it creates
		/// the mapped fragment type and loads a fresh view model for it. The fragment then replaces
		/// the content frame's contents, optionally recorded on the back stack, and becomes
		/// currentFragment. If any step throws, the finally block still closes the drawer before
		/// the exception propagates.
		/// </summary>
		public bool ShowFragment(MvxViewModelRequest request, bool addToBackStack)
		{
			try
			{
				// The view-model type's full name is the fragment tag, so a later request for the
				// same type finds the earlier fragment.
				var key = request.ViewModelType.ToString();
				var fragmentType = SideMenuDroid.ViewModelTypeToFragment[request.ViewModelType];

				MvxFragment fragment = SupportFragmentManager.FindFragmentByTag(key) as MvxFragment;

				if (fragment == null)
				{
					fragment = Activator.CreateInstance(fragmentType) as MvxFragment;
					var viewModel = Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(request, null);
					fragment.ViewModel = viewModel;
				}

				var transaction = SupportFragmentManager.BeginTransaction()
						.Replace(Resource.Id.content_frame, fragment, key);

				if (addToBackStack)
				{
					transaction = transaction.AddToBackStack(null);
				}

				transaction.Commit();

				currentFragment = fragment;

				drawer.CloseDrawer(drawerMenuLayout);

				return true;
			}
			finally
			{
				drawer.CloseDrawer(drawerMenuLayout);
			}
		}

		MvxFragment currentFragment;
		/// <summary>
		/// A MainMapFragment gets first chance at the back press; the default handling, which pops
		/// the back stack or finishes, runs only when GoBackIfPossible returns false.
		/// </summary>
		public override void OnBackPressed()
		{
			var allowNative = true;

			if(this.currentFragment is MainMapFragment)
			{
				if ((this.currentFragment as MainMapFragment).GoBackIfPossible())
				{
					allowNative = false;
				}
			}

			if(allowNative)
			{
				base.OnBackPressed();
			}

		}

		public bool CloseFragment(IMvxViewModel closedViewModel)
		{
			// This local shadows the currentFragment field, which is not updated when a fragment
			// is popped.
			var currentFragment = SupportFragmentManager.FindFragmentById(Resource.Id.content_frame) as MvxFragment;
			if (currentFragment != null && currentFragment.ViewModel == closedViewModel)
			{
				SupportFragmentManager.PopBackStackImmediate();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Starts at construction time, so a resume within 60 minutes of creation does not count a
		/// rater launch.
		/// </summary>
		DateTime lastPaused = DateTime.Now;

		protected override void OnResume()
		{
			base.OnResume();

			var hit = new Dictionary<string, string>();


			var builtHit = new Android.Gms.Analytics.HitBuilders.EventBuilder()
														.SetLabel("App started")
														.Build();

			foreach (var key in builtHit.Keys)
			{
				hit.Add(key.ToString(), builtHit[key].ToString());
			}

			tracker.Send(hit);

			Xamarin.Facebook.AppEvents.AppEventsLogger.ActivateApp(this.ApplicationContext,
			                                                                           "YOUR_FACEBOOK_APP_ID");
		
			// Counts a launch only after more than 60 minutes away: paused, then resumed 65
			// minutes later, counts; resumed after 30 minutes, does not.
			if(lastPaused.AddMinutes(60) < DateTime.Now)
			{
				AppRater.AppRaterCommon.AppLaunch();
			}
		}

		protected override void OnPause()
		{
			base.OnPause();

			Xamarin.Facebook.AppEvents.AppEventsLogger.DeactivateApp(this.ApplicationContext, "YOUR_FACEBOOK_APP_ID");

			lastPaused = DateTime.Now;
		}

		protected override void OnDestroy()
		{
			AppDomain.CurrentDomain.UnhandledException -= HandleUncaughtException;
			base.OnDestroy();
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			// The Facebook callback manager sees the result before the base class handles it.
			FacebookService.callbackManager.OnActivityResult(requestCode, (int)resultCode, data);
			base.OnActivityResult(requestCode, resultCode, data);
		}
	}
}
