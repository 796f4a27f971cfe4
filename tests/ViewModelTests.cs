using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using VelvoVia.Api;
using VelvoVia.ViewModel;
using Xunit;

namespace VelvoVia.Tests
{
	[Collection("App")]
	public class ViewModelTests
	{
		readonly TestApp app = new TestApp();

		public ViewModelTests(AppFixture server)
		{
		}

		async Task<string> Register(string password)
		{
			var email = RestApiTests.NewEmail();
			Assert.True(await Mvx.Resolve<IRestApi>().SignUp(new UserCredentialsDto { Email = email, Password = password, PasswordConfirm = password }));
			return email;
		}

		async Task<string> LoggedIn()
		{
			var email = await Register("secret1");
			Assert.True(await Mvx.Resolve<LocalUserManager>().LoginAsync(email, "secret1"));
			return email;
		}

		[Fact]
		public async Task LoginChecksTheInputAndTheServersAnswer()
		{
			var email = await Register("secret1");
			var login = app.Show<LoginViewModel>();

			login.Email = "no-email";
			login.Password = "secret1";
			login.LoginCommand.Execute(null);
			Assert.Single(app.Alerts);

			login.Email = email;
			login.Password = "wrong";
			login.LoginCommand.Execute(null);
			await TestApp.Until(() => app.Alerts.Count == 2 && !login.IsLoading);
			Assert.Equal("Unable to log in with provided credentials.", app.Alerts.Last().MessageText);

			login.Password = "secret1";
			login.LoginCommand.Execute(null);
			await TestApp.Until(() => app.Top != login);
			Assert.True(Mvx.Resolve<LocalUserManager>().LoggedIn);
			Assert.NotNull(app.Device.LoadAccount(Mvx.Resolve<LocalUserManager>().AccountName)["access_token"]);
		}

		[Fact]
		public async Task RegisterFromLoginWithItsMistakes()
		{
			app.Show<LoginViewModel>().RegisterCommand.Execute(null);
			var register = (RegisterViewModel)app.Top;
			register.Email = RestApiTests.NewEmail();
			register.Password = "secret1";
			register.PasswordConfirm = "secret2";
			register.RegisterCommand.Execute(null);
			Assert.Single(app.Alerts);

			register.PasswordConfirm = "secret1";
			register.RegisterCommand.Execute(null);
			await TestApp.Until(() => app.Top is LoginViewModel);
			Assert.True(await Mvx.Resolve<LocalUserManager>().LoginAsync(register.Email, "secret1"));
		}

		[Fact]
		public async Task ForgotAndChangePassword()
		{
			var email = await LoggedIn();
			app.Show<LoginViewModel>().ForgotPasswordCommand.Execute(null);
			var forgot = (ForgotPasswordViewModel)app.Top;
			forgot.Email = "unknown@example.com";
			forgot.SendCommand.Execute(null);
			await TestApp.Until(() => app.Alerts.Any());
			forgot.Email = email;
			forgot.SendCommand.Execute(null);
			await TestApp.Until(() => app.Top is LoginViewModel);

			app.Show<MyProfileViewModel>().ChangePasswordCommand.Execute(null);
			var change = (ChangePasswordViewModel)app.Top;
			change.Password = "secret2";
			change.PasswordConfirm = "secret3";
			change.ChangePasswordCommand.Execute(null);
			Assert.Equal(2, app.Alerts.Count);
			change.PasswordConfirm = "secret2";
			change.ChangePasswordCommand.Execute(null);
			await TestApp.Until(() => app.Top is MyProfileViewModel);
			Assert.NotNull(await Mvx.Resolve<IRestApi>().Login(new UserCredentialsDto { Email = email, Password = "secret2" }));
		}

		[Fact]
		public async Task ProfileSavesTheNewsletterAndLogsOut()
		{
			var email = await LoggedIn();
			var profile = app.Show<MyProfileViewModel>();
			Assert.Equal(email, profile.Email);

			profile.NeedsNewsLetter = true;
			await TestApp.Until(() => !profile.IsLoading);
			Assert.True((await Mvx.Resolve<IRestApi>().GetMyProfile()).NeedsNewsLetter);

			profile.LogoutCommand.Execute(null);
			await TestApp.Until(() => !app.Screens.Contains(profile));
			Assert.False(Mvx.Resolve<LocalUserManager>().LoggedIn);
			Assert.Null(app.Device.FindFirstUser());
		}

		[Fact]
		public async Task IncidentDetailsVoteOnce()
		{
			await LoggedIn();
			var incidents = Mvx.Resolve<IncidentManager>();
			await TestApp.Until(() => incidents.Incidents.Any());
			var incident = await incidents.AddIncident(TrafficIncidentType.Danger, FakeDevice.Stephansplatz);

			var details = app.Show<IncidentDetailsViewModel>(new ViewNavigationParams { IncidentId = incident.Id });
			Assert.True(details.CanVote);
			details.VoteUpCommand.Execute(null);
			await TestApp.Until(() => !details.CanVote);
			Assert.Equal(incident.Score + 1, details.Incident.Score);

			Assert.False(app.Show<IncidentDetailsViewModel>(new ViewNavigationParams { IncidentId = incident.Id }).CanVote);
		}

		[Fact]
		public async Task FeatureVoteIsRemembered()
		{
			Assert.True(await Mvx.Resolve<SettingsManager>().SettingsSynchronizeLocationAsync(true));
			var voting = app.Show<FeatureVotingViewModel>();
			Assert.True(voting.VoteVisible);
			voting.VoteYesCommand.Execute(null);
			await TestApp.Until(() => !app.Screens.Contains(voting));

			var next = new TestApp(app.Device);
			await Mvx.Resolve<SettingsManager>().SettingsSynchronizeLocationAsync(true);
			Assert.False(next.Show<FeatureVotingViewModel>().VoteVisible);
		}

		[Fact]
		public async Task OnboardingShowsThePagesOfTheCountrysFeatures()
		{
			app.Device.Position = FakeDevice.Seattle;
			Assert.True(await Mvx.Resolve<SettingsManager>().SettingsSynchronizeLocationAsync(true));

			var onboarding = app.Show<OnboardingViewModel>();

			Assert.Equal(new[] { null, "TRAFFIC CAMERAS", "INCIDENT NOTIFICATION", "REPORT TRAFFIC EVENTS" }, onboarding.FeatureList.Select(p => p.Caption));
			Assert.Contains("UNITED STATES", onboarding.FeatureList[0].WelcomeText2);
			Assert.Equal("START", onboarding.FeatureList.Last().ButtonCommandText);
			onboarding.SkipCommand.Execute(null);
			Assert.IsType<MainViewModel>(app.Top);
		}

		[Fact]
		public void RouteEditKeepsFromBeforeToAndSwitchesWeekdays()
		{
			var route = new UserRoute { Id = 41, Name = "Home", FromTime = new TimeSpan(8, 0, 0), ToTime = new TimeSpan(16, 0, 0), DaysOfWeek = new HashSet<DayOfWeek> { DayOfWeek.Monday } };
			Mvx.Resolve<LocalUserManager>().Profile.Routes.Add(route);

			var edit = app.Show<RouteEditViewModel>(new ViewNavigationParams { RouteId = 41 });

			edit.FromTime = new TimeSpan(17, 0, 0);
			Assert.Equal(new TimeSpan(18, 0, 0), edit.ToTime);
			edit.ToTime = new TimeSpan(0, 30, 0);
			Assert.Equal(TimeSpan.Zero, edit.FromTime);
			edit.SwitchDOWCommand.Execute("Tuesday");
			edit.SwitchDOWCommand.Execute("Monday");
			Assert.Equal(new[] { DayOfWeek.Tuesday }, edit.DaysOfWeek);
			Assert.Equal(new[] { DayOfWeek.Monday }, route.DaysOfWeek);
		}

		[Fact]
		public async Task ReportingAnEventGoesThroughItsMapStates()
		{
			var map = app.Show<MainMapViewModel>();
			Assert.True(map.LayersVisibility.BottomCommandsVisible && !map.LayersVisibility.CrosshairVisible);

			map.ReportEventCommand.MyCommand.Execute(null);
			Assert.True(map.LayersVisibility.SelectEventLayerVisible);
			Assert.False(map.AutomaticFollowUserLocation);
			map.CancelToNormalCommand.Execute(null);
			Assert.Equal(MapViewState.Normal, map.CurrentViewState);
			Assert.True(map.AutomaticFollowUserLocation);

			map.ReportEventCommand.MyCommand.Execute(null);
			map.SelectRoadWorksCommand.Execute(null);
			Assert.True(map.LayersVisibility.CrosshairVisible && !map.LayersVisibility.SideMenuOpenerVisible);
			Assert.Same(map.ConfirmEventLocationCommand, map.LeftCommandClass);
			map.CurrentMapCenter = FakeDevice.Stephansplatz;
			map.LeftCommandClass.MyCommand.Execute(null);
			await TestApp.Until(() => app.Alerts.Any(a => a.MessageTitle == "Thank you!"));

			Assert.Equal(MapViewState.Normal, map.CurrentViewState);
			// the Refresher's ticks poll again (a tick during a poll is skipped)
			await TestApp.Until(() =>
			{
				Mvx.Resolve<IMvxMessenger>().Publish(new RefreshMvxMessage(this, RefreshTick.Huge));
				return map.Incidents.Any(i => i.Type == TrafficIncidentType.Roadworks);
			});
		}
	}
}
