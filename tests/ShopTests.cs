/*
 * Checks the remove-ads purchase, banner ads, analytics and crash handling on the device. Buying
 * or restoring leaves the shop unpaid until CrossInAppBilling.GrantForTest records the product.
 * After that, restore shows the thank-you text and the main screen makes no banner request. The
 * second test checks which screens request the banner, then crashes the app by opening a pushed
 * route it does not hold, first in the test process and then in a separate host process whose
 * output is read.
 */
using Android.Gms.Ads;
using Android.Views;
using Plugin.InAppBilling;
using Xunit;

namespace VelvoVia.Tests
{
	/// <summary>Jobs 21 and 24 on the device: the shop with the billing stand-in, banners and analytics.</summary>
	[Collection("App")]
	public class ShopTests
	{
		public ShopTests(AppFixture server)
		{
		}

		/// <summary>
		/// Reads the main screen's AdView on the device; it returns the request the ad was loaded
		/// with, null when none was made, and passes out its visibility.
		/// </summary>
		static AdRequest Banner(out ViewStates visibility)
		{
			var ad = DroidApp.Read<AdView, AdView>("main_screen_adView", v => v);
			visibility = ad.Visibility;
			return ad.Request;
		}

		[Fact]
		public void ShopStaysUnpaidUntilTheStoreSaysPaidThenBannersStop()
		{
			DroidApp.Start();
			DroidApp.Command("tap textView1");
			Assert.Contains("removeAds: REMOVE ALL ADS - $1.99", DroidApp.Commands("tap header", "tap menuList 5"));
			Assert.Contains("removeAds:", DroidApp.Command("tap removeAds"));
			Assert.Contains("removeAds:", DroidApp.Command("tap restore"));
			// While unpaid, a banner request has been made, yet the view stays Gone.
			Assert.NotNull(Banner(out var visibility));
			Assert.Equal(ViewStates.Gone, visibility);

			CrossInAppBilling.GrantForTest("remove_ads");
			var screen = DroidApp.Command("tap restore");
			Assert.Contains("noAds: Thank you for supporting us", screen);
			Assert.DoesNotContain("removeAds:", screen);
			DroidApp.Commands("tap header", "tap menuList 1");
			// After the purchase, the map screen makes no banner request.
			Assert.Null(Banner(out visibility));
			Assert.Equal(ViewStates.Gone, visibility);
		}

		[Fact]
		public void ScreensAskForBannersTheMainScreenSendsHitsAndACrashEndsTheApp()
		{
			DroidApp.Start();
			var screen = DroidApp.Command("tap textView1");
			Assert.Contains("analytics: event App started", screen);
			Assert.Contains("banner asked for: main_screen_adView", screen);
			// Menu items 2, 3, 4 and 6 each ask for the main screen banner again, and it stays
			// Gone each time.
			foreach (var item in new[] { 2, 3, 4, 6 })
			{
				Assert.Contains("banner asked for: main_screen_adView", DroidApp.Commands("tap header", $"tap menuList {item}"));
				Assert.NotNull(Banner(out var visibility));
				Assert.Equal(ViewStates.Gone, visibility);
			}

			// a pushed route that the phone does not hold: opening it throws on the UI thread
			DroidApp.Start();
			// back sends the app to the background, so the push shows a notification; route id 99
			// is not among the phone's routes.
			DroidApp.Commands("tap textView1", "back", "push message=Accident route_id=99");
			screen = DroidApp.Command("tap notification");
			// The crash message is shown, the exception goes to analytics, and no activity is
			// left.
			Assert.Contains("crash: Sequence contains no matching element", screen);
			Assert.Contains("analytics: exception", screen);
			Assert.Contains("== (no activity)", screen);

			// in a process of its own: the main activity closed before is no longer told of the crash
			var host = DroidApp.Process();
			// The commands go to the child's input, and closing the input ends the session.
			// Exactly one analytics exception line may appear in the child's output.
			host.StandardInput.Write("tap textView1\nback\npush message=Accident route_id=99\ntap notification\n");
			host.StandardInput.Close();
			Assert.Single(host.StandardOutput.ReadToEnd().Split('\n'), line => line.Contains("analytics: exception"));
		}
	}
}
