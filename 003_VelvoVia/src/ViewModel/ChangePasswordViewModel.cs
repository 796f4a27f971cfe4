/*
 * Screen model for setting a new password. The two bound fields are checked locally, and only when
 * the first is non-empty and both match is the new password passed to the user manager. The screen
 * closes only on success.
 */
using System;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using Vernacular;

namespace VelvoVia.ViewModel
{
	public class ChangePasswordViewModel : BaseViewModel
	{
		private readonly LocalUserManager userManager;

		public ChangePasswordViewModel(LocalUserManager userMan)
		{
			userManager = userMan;

			HeaderText = Catalog.GetString("Change password").ToUpper();
			HeaderIcon = CommonStyleGuide.HeaderIconBack;

			ChangePasswordCommand = new MvxCommand(async () =>
			{
				if (string.IsNullOrEmpty(Password))
				{
					App.DisplayAlert(this, Catalog.GetString("Change password"), Catalog.GetString("Please enter a password!"));
					return;
				}
				// Exact, case-sensitive comparison; an empty Password has already returned above,
				// so only a real mismatch stops here.
				if (Password != PasswordConfirm)
				{
					App.DisplayAlert(this, Catalog.GetString("Change password"), Catalog.GetString("The passwords do not match!"));
					return;
				}

				IsLoading = true;
				var changed = await userManager.ChangePassword(Password);
				IsLoading = false;

				// On failure the screen stays open with both fields kept, so the user can try
				// again.
				if (changed)
					this.Close(this);
			});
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

		public string PasswordText => Catalog.GetString("New password");
		public string PasswordConfirmText => Catalog.GetString("Confirm password");
		public string ChangePasswordText => Catalog.GetString("Change password");

		public ICommand ChangePasswordCommand { get; private set; }
	}
}
