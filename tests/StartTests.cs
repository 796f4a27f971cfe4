/*
 * Tests starting the app: onboarding on a first start, and the map with the stored login on a
 * later start in the same folder. It also covers the error screens for missing location or
 * network, exiting, the onboarding pages and the side menu. Account signs up a new user directly
 * through RestApi, and Login logs in through the UI; MapTests and PushAndRaterTests use both.
 * DroidApp.Start takes a folder, which keeps state between starts when reused, and optional
 * console commands such as gps off or net off.
 */
using System;
using System.Threading.Tasks;
using Android;
using Android.Support.V4.View;
using Android.Widget;
using MvvmCross.Platform;
using VelvoVia.Api;
using Xunit;
using Resource = VelvoVia.Droid.Resource;

namespace VelvoVia.Tests
{
	/// <summary>Jobs 1 to 4 from the launcher, through the device console's commands.</summary>
	[Collection("App")]
	public class StartTests
	{
		public StartTests(AppFixture server)
		{
		}

		/// <summary>
		/// Signs up through a separate RestApi instance, so the app itself stays logged out, and
		/// returns the new email.
		/// </summary>
		public static async Task<string> Account(string password = "secret1")
		{
			var email = RestApiTests.NewEmail();
			Assert.True(await new RestApi().SignUp(new UserCredentialsDto { Email = email, Password = password, PasswordConfirm = password }));
			return email;
		}

		/// <summary>
		/// While logged out, menuList 4 opens login; the returned dump is the screen after tapping
		/// login.
		/// </summary>
		public static string Login(string email, string password = "secret1") =>
			DroidApp.Commands("tap header", "tap menuList 4", $"type email {email}", $"type password {password}", "tap login");

		[Fact]
		public async Task FirstStartOnboardsAndALaterStartLogsInAgain()
		{
			var folder = DroidApp.NewFolder();
			Assert.Contains("== OnboardingActivity", DroidApp.Start(folder));
			DroidApp.Command("tap textView1");
			Assert.Contains("== MainActivity / MainMapFragment", Login(await Account()));

			// Restarting with the same folder skips onboarding and finds the user still logged in,
			// with a Refresher registered. menuList 4 now opens the profile instead of login.
			Assert.Contains("== MainActivity / MainMapFragment", DroidApp.Start(folder));
			Assert.True(Mvx.Resolve<LocalUserManager>().LoggedIn);
			Assert.True(Mvx.CanResolve<Refresher>());
			Assert.Contains("== MainActivity / MyProfileFragment", DroidApp.Commands("tap header", "tap menuList 4"));
		}

		[Fact]
		public void FirstStartOutsideTheServiceOpensTheMainScreen()
		{
			// A first start with a GPS fix at 0,0 goes straight to the map.
			Assert.Contains("== MainActivity / MainMapFragment", DroidApp.Start(null, "gps 0 0"));
		}

		[Fact]
		public void StartErrorsShowTheirScreenAndSettings()
		{
			var screen = DroidApp.Start(null, "gps off");
			Assert.Contains("errorText: Location data is required for VelvoVia to work properly", screen);
			// The error button opens the system's location settings.
			Assert.Contains("other app: android.settings.LOCATION_SOURCE_SETTINGS", DroidApp.Command("tap errorButton"));
			Assert.Contains("errorText: Internet access is required for VelvoVia to work properly", DroidApp.Start(null, "net off"));
		}

		[Fact]
		public void ExitEndsTheApp()
		{
			// Runs a separate host process started with play off; the error button there exits the
			// app, so the later screen command gets no answer.
			var host = DroidApp.Process("\"play off\"");
			host.StandardInput.WriteLine("tap errorButton");
			host.StandardInput.WriteLine("screen");
			var output = host.StandardOutput.ReadToEnd();
			Assert.True(host.WaitForExit(60000));

			Assert.Contains("errorButton: Exit app", output);
			// The output ends at the error button's command, and the process exits with code 0
			// within 60 s.
			Assert.EndsWith("> tap errorButton", output.Trim());
			Assert.Equal(0, host.ExitCode);
		}

		[Fact]
		public void OnboardingHasAPagePerFeatureAndANewCountryPreview()
		{
			DroidApp.Start();
			// A local function that counts the onboarding pager's pages on the UI thread.
			int Pages() => Device.RunOnUiThreadAndWait(() => Device.TopActivity.FindViewById<ViewPager>(Resource.Id.OnboardingPager).Adapter.Count);
			Assert.Equal(6, Pages());
			// Six pages, with one dot per page.
			Assert.Equal(6, Device.RunOnUiThreadAndWait(() => Device.TopActivity.FindViewById<LinearLayout>(Resource.Id.Dots).ChildCount));
			Assert.Contains("== MainActivity / MainMapFragment", DroidApp.Command("tap textView1"));
			// The info entry in the side menu reopens onboarding.
			Assert.Contains("== OnboardingActivity", DroidApp.Commands("tap header", "tap info"));

			// After a GPS fix at another position, leaving for the camera list and reopening the
			// map shows the New Country dialog. Its Preview opens onboarding with four pages.
			DroidApp.Commands("tap textView1", "gps 47.6097 -122.3422", "tap header", "tap menuList 1", "tap header");
			Assert.Contains("dialog \"New Country\"", DroidApp.Command("tap menuList 0"));
			Assert.Contains("== OnboardingActivity", DroidApp.Command("dialog Preview"));
			Assert.Equal(4, Pages());
			// Three swipes reach the last page, which shows the report feature and the start
			// button.
			var screen = DroidApp.Commands("swipe OnboardingPager", "swipe OnboardingPager", "swipe OnboardingPager");
			Assert.Contains("featureCaption: REPORT TRAFFIC EVENTS", screen);
			Assert.Contains("textView1: START", screen);
		}

		[Fact]
		public void SideMenuOpensEachScreenAndLoginForTheProfile()
		{
			DroidApp.Start();
			DroidApp.Command("tap textView1");
			// Menu items 0 to 6 in order; item 4 is the login screen because no one is logged in.
			var screens = new[] { "MainMapFragment", "CameraListFragment", "RouteCamerasFragment", "RouteListFragment", "LoginFragment", "ShopFragment", "FeatureVotingFragment" };
			for (var i = 0; i < screens.Length; i++)
				Assert.Contains("== MainActivity / " + screens[i], DroidApp.Commands("tap header", $"tap menuList {i}"));
		}
	}
}
