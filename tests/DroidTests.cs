using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android;
using AppRater;
using AppRater.Droid;
using Common;
using Common.Droid;
using VelvoVia.Droid;
using Resource = VelvoVia.Droid.Resource;
using Xunit;

namespace VelvoVia.Tests
{
	/// <summary>Rules of the Android half that run on the device stand-in without a screen.</summary>
	[Collection("App")]
	public class DroidTests
	{
		readonly VelvoViaApplication app;

		public DroidTests(AppFixture server)
		{
			Device.Reset();
			Device.Folder = new FakeDevice().DocumentsFolderPath;
			app = new VelvoViaApplication();
		}

		static AppRaterAndroidSettings RaterTexts()
		{
			var texts = AppRaterAndroidSettings.Default;
			texts.DialogTitleResourceId = Resource.String.rater_title;
			texts.RateMessageResourceId = Resource.String.rater_message;
			texts.RateButtonResourceId = Resource.String.rater_rate_now;
			texts.RateLaterResourceId = Resource.String.rater_remind_later;
			texts.CancelButtonResourceId = Resource.String.rater_no_thanks;
			texts.StoreID = "com.dalvetec.velvovia";
			return texts;
		}

		/// <summary>A launch of a new process: the rater reads its counts from the preferences.</summary>
		void Launch()
		{
			AndroidAppRater.Setup(app, new AppRaterSettings { ReminderNumDays = 0, ReminderNumLaunches = 2, ReminderNumDaysSecondChance = 0, ReminderNumLaunchesSecondChance = 3 }, RaterTexts());
			AppRaterCommon.AppLaunch();
		}

		[Fact]
		public void RaterAsksPastTheLaunchesAndGivesASecondChance()
		{
			Launch();
			Assert.Empty(Device.Dialogs);
			Launch();
			Assert.Contains("Remind me later", Device.Dialogs.OfType<Android.App.AlertDialog>().Single().Buttons.Values);
			((Android.App.AlertDialog)Device.TopDialog).Click("Remind me later");
			Device.WaitForIdle();

			Launch();
			Launch();
			Assert.Empty(Device.Dialogs);
			Launch();
			((Android.App.AlertDialog)Device.TopDialog).Click("No, thanks");
			Device.WaitForIdle();
			Launch();
			Launch();
			Assert.Empty(Device.Dialogs);
			Assert.Empty(Device.ExternalIntents);
		}

		[Fact]
		public void RateNowOpensTheStoreAndStopsAsking()
		{
			Launch();
			Launch();
			((Android.App.AlertDialog)Device.TopDialog).Click("Rate now");
			Device.WaitForIdle();

			Assert.EndsWith("details?id=com.dalvetec.velvovia", Device.ExternalIntents.Single().Data.ToString());
			Launch();
			Launch();
			Assert.Empty(Device.Dialogs);
		}

		[Fact]
		public void AccountsOutliveTheServiceAndAreCleared()
		{
			new SecureAccountStorageService().SaveAccount("ann@example.com", new Dictionary<string, string> { { "access_token", "t1" } });

			var storage = new SecureAccountStorageService();
			Assert.Equal("ann@example.com", storage.FindFirstUser());
			Assert.Equal("t1", storage.LoadAccount("ann@example.com")["access_token"]);
			Assert.Equal("ann@example.com", storage.FindFirstUserHaving("access_token", "t1"));

			storage.SaveAccount("bob@example.com", new Dictionary<string, string>());
			storage.RemoveAccount("ann@example.com");
			Assert.Equal("bob@example.com", new SecureAccountStorageService().FindFirstUser());
			storage.ClearAccounts();
			Assert.Null(new SecureAccountStorageService().FindFirstUser());
		}

		[Fact]
		public void TrackPointsComeFromTheDeviceAndBoundTheRoute()
		{
			var fix = new Android.Locations.Location("fused") { Latitude = 48.2, Longitude = 16.37, Time = 1000, Altitude = 170, Bearing = 90 };
			var point = LocationHelper.ToGpxLocation(fix);
			Assert.Equal(new DateTime(1970, 1, 1, 0, 0, 1, DateTimeKind.Utc), point.Timestamp);
			Assert.Equal(170, point.Altitude);
			Assert.Equal(90, point.Course);
			Assert.Equal(0, point.HorizontalAccuracy);

			var bounds = LocationHelper.GetBoundingBox(new[] { point, new Location { Coordinate = new Coordinate(48.25, 16.30) }, new Location { Coordinate = new Coordinate(48.22, 16.40) } });
			Assert.Equal(48.2, bounds.Southwest.Latitude, 6);
			Assert.Equal(16.30, bounds.Southwest.Longitude, 6);
			Assert.Equal(48.25, bounds.Northeast.Latitude, 6);
			Assert.Equal(16.40, bounds.Northeast.Longitude, 6);
		}
	}
}
