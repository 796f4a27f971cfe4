/*
 * Registration screen model. The command checks, in this order, for a valid email, a non-empty
 * password and a matching confirmation, and stops with an alert at the first that fails. It then
 * passes the email, both passwords and the newsletter choice to the user manager. The screen
 * closes only when registration succeeds; otherwise the typed values stay for another try.
 */
using System;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using Vernacular;

namespace VelvoVia.ViewModel
{
	public class RegisterViewModel : BaseViewModel
	{
		private readonly LocalUserManager userManager;

		public RegisterViewModel(LocalUserManager userMan)
		{
			userManager = userMan;

			HeaderText = Catalog.GetString("Register").ToUpper();
			HeaderIcon = CommonStyleGuide.HeaderIconBack;

			RegisterCommand = new MvxCommand(async () =>
			{
				if (!UserHelper.IsEmailValid(Email))
				{
					App.DisplayAlert(this, Catalog.GetString("Register"), Catalog.GetString("Please enter a valid email address!"));
					return;
				}
				if (string.IsNullOrEmpty(Password))
				{
					App.DisplayAlert(this, Catalog.GetString("Register"), Catalog.GetString("Please enter a password!"));
					return;
				}
				// Example: Password "abc" with PasswordConfirm "abd", or with the confirmation
				// still null, stops here; only an exact, case-sensitive match goes on.
				if (Password != PasswordConfirm)
				{
					App.DisplayAlert(this, Catalog.GetString("Register"), Catalog.GetString("The passwords do not match!"));
					return;
				}

				IsLoading = true;
				// The confirmation is sent along with the password, and at this point the two are
				// known to be equal.
				var registered = await userManager.RegisterUser(Email, Password, PasswordConfirm, NeedsNewsLetter);
				IsLoading = false;

				if (registered)
					this.Close(this);
			});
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

		private string passwordConfirm;
		public string PasswordConfirm
		{
			get { return passwordConfirm; }
			set { Set(ref passwordConfirm, value, () => PasswordConfirm); }
		}

		/// <summary>
		/// Bound to the opt-in box; it is false until the user ticks it and is read only when
		/// registering.
		/// </summary>
		private bool needsNewsLetter;
		public bool NeedsNewsLetter
		{
			get { return needsNewsLetter; }
			set { Set(ref needsNewsLetter, value, () => NeedsNewsLetter); }
		}

		public string EmailText => Catalog.GetString("Email");
		public string PasswordText => Catalog.GetString("Password");
		public string PasswordConfirmText => Catalog.GetString("Confirm password");
		public string NewsLetterText => Catalog.GetString("Subscribe to our newsletter");
		public string RegisterText => Catalog.GetString("Register");

		public ICommand RegisterCommand { get; private set; }
	}
}
