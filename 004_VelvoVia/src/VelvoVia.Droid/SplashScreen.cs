/*
 * Launcher activity that shows the splash layout while MvvmCross initializes, then starts the app
 * with any stored push notification data. It also forwards the results of Google Maps error
 * resolution to the registered GoogleMapErrorHandler.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using Common;

namespace VelvoVia.Droid
{
	[Activity(Label = "VelvoVia"
		, MainLauncher = true
		, Icon = "@drawable/icon"
		, Theme="@style/Theme.Splash" 
		, NoHistory = true
		, ScreenOrientation=ScreenOrientation.Portrait)]
	public class SplashScreen : MvxSplashScreenActivity
	{
		public SplashScreen() : base(Resource.Layout.SplashScreen)
		{	
			
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			// Results with any other request code are ignored, and base.OnActivityResult is never
			// called.
			if(requestCode == GoogleMapErrorHandler.RequestResolveError)
			{
				var errorHandler = Mvx.Resolve<GoogleMapErrorHandler>();
				errorHandler.OnErrorResolved(resultCode);
			}
		}

		protected override void TriggerFirstNavigate()
		{
			// The notification data is copied to the app start before Start runs and reset only
			// afterwards, so the start sees it.
			VelvoViaAppStart.LastPushData = GcmIntentService.LastNotificationData;
			Mvx.Resolve<IMvxAppStart>().Start();
			GcmIntentService.ResetNotificationInfoAsync().Forget();
	    }
	}
}
