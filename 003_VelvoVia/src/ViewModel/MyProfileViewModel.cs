/*
 * Profile screen model. Email, karma and report count are read from the user manager's profile
 * each time they are bound. The newsletter switch is saved to the server as soon as it changes:
 * the field changes at once, then a background save either copies the choice into the profile or,
 * when the call returns null, sets the switch back.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Common;
using MvvmCross.Core.ViewModels;
using Vernacular;
using VelvoVia.Api;

namespace VelvoVia.ViewModel
{
	public class MyProfileViewModel : BaseViewModel
	{
		private readonly LocalUserManager userManager;
		private readonly IRestApi restApi;

		public MyProfileViewModel(LocalUserManager userMan, IRestApi api)
		{
			userManager = userMan;
			restApi = api;
			// Set directly, not through the property, so building the screen sends no save
			// request.
			needsNewsLetter = userManager.Profile.NeedsNewsLetter;

			HeaderText = Catalog.GetString("My profile").ToUpper();
			HeaderIcon = CommonStyleGuide.HeaderIconHamburger;
			HeaderCommand = new MvxCommand(() => ShowViewModel<SideMenu>());

			ChangePasswordCommand = new MvxCommand(() => ShowViewModel<ChangePasswordViewModel>());

			LogoutCommand = new MvxCommand(async () =>
			{
				IsLoading = true;
				await userManager.Logout();
				IsLoading = false;
				this.Close(this);
			});
		}

		public string Email => userManager.Profile.UserName;
		public int Karma => userManager.Profile.Karma;
		public int EventsReported => userManager.Profile.NumberOfEventsReported;

		private bool needsNewsLetter;
		public bool NeedsNewsLetter
		{
			get { return needsNewsLetter; }
			set
			{
				if (needsNewsLetter == value)
					return;
				Set(ref needsNewsLetter, value, () => NeedsNewsLetter);
				// The save is not awaited, so the setter returns at once while the request runs.
				SaveNewsLetterAsync(value).Forget();
			}
		}

		async Task SaveNewsLetterAsync(bool subscribe)
		{
			IsLoading = true;
			var result = await restApi.UpdateNewsLetterSubscription(new NewsLetterSubscriptionDto { NeedsNewsLetter = subscribe });
			IsLoading = false;

			if (result != null)
				userManager.Profile.NeedsNewsLetter = subscribe;
			else
				Set(ref needsNewsLetter, !subscribe, () => NeedsNewsLetter);
		}

		public string EmailText => Catalog.GetString("Email");
		public string KarmaText => Catalog.GetString("Karma");
		public string EventsReportedText => Catalog.GetString("Events reported");
		public string NewsLetterText => Catalog.GetString("Newsletter");
		public string ChangePasswordText => Catalog.GetString("Change password");
		public string LogoutText => Catalog.GetString("Logout");

		public ICommand ChangePasswordCommand { get; private set; }
		public ICommand LogoutCommand { get; private set; }
	}
}
