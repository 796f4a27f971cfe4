/*
 * Shows the error screen, binding ErrorScreenViewModel to its layout; it stays out of the back
 * stack and handles rotation without being recreated.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using VelvoVia.ViewModel;
using MvvmCross.Droid.Views;

namespace VelvoVia.Droid
{
	[Activity(Label = "Error",
		Theme = "@style/Theme.Main", 
		ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
		NoHistory = true)]
	public class ErrorScreenActivity : MvxActivity<ErrorScreenViewModel>
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.ErrorScreenActivity);
		}
	}
}
