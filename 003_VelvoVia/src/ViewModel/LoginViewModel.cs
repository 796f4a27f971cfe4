/*
 * Login screen model. Email-and-password login is checked locally, first for a valid email, then
 * for a non-empty password, before the user manager is asked. Facebook login hands the access
 * token from the platform's Facebook flow to the user manager instead. Either way the screen
 * closes only on a successful login. The other commands open the side menu, registration and
 * password reset.
 */
using System;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Vernacular;

namespace VelvoVia.ViewModel
{
	public class LoginViewModel : BaseViewModel
	{
		private readonly LocalUserManager userManager;

		public LoginViewModel(LocalUserManager userMan)
		{
			userManager = userMan;

			HeaderText = Catalog.GetString("Login").ToUpper();
			HeaderIcon = CommonStyleGuide.HeaderIconHamburger;
			HeaderCommand = new MvxCommand(() => ShowViewModel<SideMenu>());

			LoginCommand = new MvxCommand(async () =>
			{
				if (!UserHelper.IsEmailValid(Email))
				{
					App.DisplayAlert(this, Catalog.GetString("Login"), Catalog.GetString("Please enter a valid email address!"));
					return;
				}
				if (string.IsNullOrEmpty(Password))
				{
					App.DisplayAlert(this, Catalog.GetString("Login"), Catalog.GetString("Please enter your password!"));
					return;
				}

				IsLoading = true;
				var loggedIn = await userManager.LoginAsync(Email, Password);
				IsLoading = false;

				if (loggedIn)
					this.Close(this);
			});

			FacebookLoginCommand = new MvxCommand(() =>
			{
				IFacebookInterface facebook;
				// With no IFacebookInterface registered in the Mvx container, the command does
				// nothing at all.
				if (!Mvx.TryResolve(out facebook))
					return;

				// The success callback gets a user id and an access token, of which only the token
				// goes to the login. The failure callback shows a fixed alert and drops the
				// platform's message. The third callback, taking no arguments, does nothing.
				facebook.StartLogin(async (userId, accessToken) =>
				{
					IsLoading = true;
					var loggedIn = await userManager.LoginSocialAsync(accessToken);
					IsLoading = false;

					if (loggedIn)
						this.Close(this);
				},
				message => App.DisplayAlert(this, Catalog.GetString("Login"), Catalog.GetString("Facebook login failed!")),
				() => { });
			});

			RegisterCommand = new MvxCommand(() => ShowViewModel<RegisterViewModel>());
			ForgotPasswordCommand = new MvxCommand(() => ShowViewModel<ForgotPasswordViewModel>());
		}

		private string email;
		public string Email
		{
			get { return email; }
			set { Set(ref email, value, () => Email); }
		}

		private string password;
		public string Password
		{
			get { return password; }
			set { Set(ref password, value, () => Password); }
		}

		public string EmailText => Catalog.GetString("Email");
		public string PasswordText => Catalog.GetString("Password");
		public string LoginText => Catalog.GetString("Login");
		public string FacebookLoginText => Catalog.GetString("Login with Facebook");
		public string RegisterText => Catalog.GetString("Register");
		public string ForgotPasswordText => Catalog.GetString("Forgot password?");

		public ICommand LoginCommand { get; private set; }
		public ICommand FacebookLoginCommand { get; private set; }
		public ICommand RegisterCommand { get; private set; }
		public ICommand ForgotPasswordCommand { get; private set; }
	}
}
