/*
 * Shows the registration screen, binding RegisterViewModel to its layout; it stays out of the back
 * stack and handles rotation without being recreated.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using VelvoVia.ViewModel;
using MvvmCross.Droid.Views;

namespace VelvoVia.Droid
{
	[Activity(Label = "Register",
		Theme = "@style/Theme.Main",
		ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
		NoHistory = true)]
	public class RegisterActivity : MvxActivity<RegisterViewModel>
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.RegisterActivity);
		}
	}
}
