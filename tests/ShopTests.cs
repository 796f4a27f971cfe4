using System;
using System.Linq;
using System.Reflection;
using Android;
using Android.Gms.Ads;
using Android.Gms.Analytics;
using Android.Views;
using Plugin.InAppBilling;
using VelvoVia.Droid;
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
			Assert.NotNull(Banner(out var visibility));
			Assert.Equal(ViewStates.Gone, visibility);

			CrossInAppBilling.GrantForTest("remove_ads");
			var screen = DroidApp.Command("tap restore");
			Assert.Contains("noAds: Thank you for supporting us", screen);
			Assert.DoesNotContain("removeAds:", screen);
			DroidApp.Commands("tap header", "tap menuList 1");
			Assert.Null(Banner(out visibility));
			Assert.Equal(ViewStates.Gone, visibility);
		}

		[Fact]
		public void ScreensAskForBannersAndTheMainScreenSendsHits()
		{
			DroidApp.Start();
			DroidApp.Command("tap textView1");
			foreach (var item in new[] { 0, 2, 3, 4, 6 })
			{
				DroidApp.Commands("tap header", $"tap menuList {item}");
				Assert.NotNull(Banner(out var visibility));
				Assert.Equal(ViewStates.Gone, visibility);
			}

			lock (GoogleAnalytics.Hits)
				Assert.Contains(GoogleAnalytics.Hits, hit => hit.Values.Contains("App started"));
			var main = Device.Activities.OfType<MainActivity>().Single();
			typeof(MainActivity).GetMethod("HandleUncaughtException", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(main, new object[] { this, new UnhandledExceptionEventArgs(new InvalidOperationException("boom"), true) });
			lock (GoogleAnalytics.Hits)
				Assert.Contains(GoogleAnalytics.Hits, hit => hit.Values.Any(v => v.Contains("boom")));
		}
	}
}
