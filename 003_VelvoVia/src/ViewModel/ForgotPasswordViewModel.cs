/*
 * Screen model for asking for a password reset. The typed email must pass UserHelper.IsEmailValid
 * before it goes to the user manager, and the screen closes only when the request reports success.
 */
using System;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using Vernacular;

namespace VelvoVia.ViewModel
{
	public class ForgotPasswordViewModel : BaseViewModel
	{
		private readonly LocalUserManager userManager;

		public ForgotPasswordViewModel(LocalUserManager userMan)
		{
			userManager = userMan;

			HeaderText = Catalog.GetString("Forgot password").ToUpper();
			HeaderIcon = CommonStyleGuide.HeaderIconBack;

			SendCommand = new MvxCommand(async () =>
			{
				if (!UserHelper.IsEmailValid(Email))
				{
					App.DisplayAlert(this, Catalog.GetString("Forgot password"), Catalog.GetString("Please enter a valid email address!"));
					return;
				}

				IsLoading = true;
				var requested = await userManager.PasswordReset(Email);
				IsLoading = false;

				// A failed request leaves the screen open with the email kept.
				if (requested)
					this.Close(this);
			});
		}

		private string email;
		public string Email
		{
			get { return email; }
			set { Set(ref email, value, () => Email); }
		}

		public string EmailText => Catalog.GetString("Email");
		public string SendText => Catalog.GetString("Send");

		public ICommand SendCommand { get; private set; }
	}
}
