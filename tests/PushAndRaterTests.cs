/*
 * Tests push notifications for a saved route, and the rate-the-app prompt, on the device. The push
 * test waits until the app has stored its registration, then records and names a route before
 * sending pushes to it. The rater tests fake new launches by setting MainActivity's private pause
 * time back through reflection. They also rewrite the stored first-launch date in shared
 * preferences, so the prompt's launch and day counts are met without waiting.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android;
using Android.Content;
using MvvmCross.Platform;
using VelvoVia.Api;
using VelvoVia.Droid;
using Xunit;

namespace VelvoVia.Tests
{
	/// <summary>Jobs 22 and 23 on the device, through the console's commands.</summary>
	[Collection("App")]
	public class PushAndRaterTests
	{
		public PushAndRaterTests(AppFixture server)
		{
		}

		[Fact]
		public async Task PushedRouteEventInTheBackgroundOpensTheRoute()
		{
			DroidApp.Start();
			DroidApp.Command("tap textView1");
			StartTests.Login(await StartTests.Account());
			// The registration lives in the shared preferences file named by
			// GcmRegistrationHandler; Until polls that file until it holds a registration_id.
			var registration = System.IO.Path.Combine(Device.Folder, "shared_prefs", GcmRegistrationHandler.appPreferencesNameString + ".json");
			await TestApp.Until(() => System.IO.File.Exists(registration) && System.IO.File.ReadAllText(registration).Contains("registration_id"));
			MapTests.RecordTrip("48.2090 16.3730", "48.2100 16.3760");
			DroidApp.Commands("type routeName Work", "tap leftCommand");
			var route = (await Mvx.Resolve<IRestApi>().GetRoutes()).Single();

			// While the app is in the foreground the push shows no notification; once back has
			// sent the app to the background, the same push does.
			Assert.DoesNotContain("notification", DroidApp.Command($"push message=Accident route_id={route.Id}"));
			DroidApp.Command("back");
			Assert.Contains("notification 0: VelvoVia: Accident", DroidApp.Command($"push message=Accident route_id={route.Id}"));
			// Tapping the notification opens the route view with the route's name as header, and
			// the notification is gone.
			var screen = DroidApp.Command("tap notification");
			Assert.Contains("== MainActivity / RouteViewFragment", screen);
			Assert.Contains("header: Work", screen);
			Assert.DoesNotContain("notification", screen);
		}

		/// <summary>MainActivity resumed more than an hour after its last pause: the activity's clock set back.</summary>
		static string LaunchAfterAnHour()
		{
			// Opens the register screen, so MainActivity is paused behind it until back resumes
			// it.
			DroidApp.Commands("tap header", "tap menuList 4", "tap register");
			var main = Device.Activities.OfType<MainActivity>().Single();
			// The private field is set through reflection to two hours ago, so the following
			// resume counts as a new launch.
			typeof(MainActivity).GetField("lastPaused", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(main, DateTime.Now.AddHours(-2));
			return DroidApp.Command("back");
		}

		/// <summary>
		/// Rewrites the rater's first-launch time, stored in ticks, to the given number of days
		/// ago; the edit is committed on the UI thread.
		/// </summary>
		static void FirstLaunchDaysAgo(int days) => Device.RunOnUiThreadAndWait(() =>
			Device.TopActivity.GetSharedPreferences("zen_forms_apprater", FileCreationMode.Private).Edit().PutLong("date_firstlaunch", DateTime.Now.AddDays(-days).Ticks).Commit());

		/// <summary>A first start, five launches over four days: the screen of the fifth.</summary>
		static string FifthLaunch(string folder)
		{
			DroidApp.Start(folder);
			DroidApp.Command("tap textView1");
			// One resume comes before the first-launch date is set four days back. The next three
			// resumes must show no dialog, and the screen of the one after is returned.
			LaunchAfterAnHour();
			FirstLaunchDaysAgo(4);
			for (var i = 2; i < 5; i++)
				Assert.DoesNotContain("dialog", LaunchAfterAnHour());
			return LaunchAfterAnHour();
		}

		[Fact]
		public void RaterAsksAfterLaunchesAndDaysAndOpensTheStoreOrNever()
		{
			var folder = DroidApp.NewFolder();
			var screen = FifthLaunch(folder);
			Assert.Contains("dialog \"Rate VelvoVia\": If you enjoy using VelvoVia", screen);
			Assert.Contains("[Remind me later]", screen);

			// After Remind me later, with first launch six days back and a new start in the same
			// folder, three resumes pass without a prompt and the fourth prompts again.
			DroidApp.Command("dialog Remind me later");
			FirstLaunchDaysAgo(6);
			DroidApp.Start(folder);
			for (var i = 1; i < 4; i++)
				Assert.DoesNotContain("dialog", LaunchAfterAnHour());
			Assert.Contains("dialog \"Rate VelvoVia\"", LaunchAfterAnHour());
			// Rate now opens the store page in another app, and the next resume does not prompt.
			Assert.Contains("other app: android.intent.action.VIEW https://play.google.com/store/apps/details?id=com.dalvetec.velvovia", DroidApp.Command("dialog Rate now"));
			Assert.DoesNotContain("dialog", LaunchAfterAnHour());

			// A second run through FifthLaunch with folder null; answering No, thanks keeps the
			// prompt away for five resumes, even with first launch six days back.
			Assert.Contains("[No, thanks]", FifthLaunch(null));
			DroidApp.Command("dialog No, thanks");
			FirstLaunchDaysAgo(6);
			for (var i = 0; i < 5; i++)
				Assert.DoesNotContain("dialog", LaunchAfterAnHour());
		}
	}
}
