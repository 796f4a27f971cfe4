/*
 * Shows the forgot-password screen, binding ForgotPasswordViewModel to its layout; it stays out of
 * the back stack and handles rotation without being recreated.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using VelvoVia.ViewModel;
using MvvmCross.Droid.Views;

namespace VelvoVia.Droid
{
	[Activity(Label = "Forgot Password",
		Theme = "@style/Theme.Main", 
		ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
		NoHistory = true)]
	public class ForgotPasswordActivity : MvxActivity<ForgotPasswordViewModel>
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.ForgotPasswordActivity);
		}
	}
}
