/*
 * Drives the app on the device through console commands and checks the text dump of each screen:
 * nearby incidents and their panels, reporting an event, recording and editing a trip, voting, and
 * the camera view. Each test starts the app afresh with DroidApp.Start and taps past onboarding.
 * Where a test needs a user, it logs in through the side menu with an account newly signed up by
 * StartTests. RecordTrip is shared with PushAndRaterTests: it starts a recording, feeds GPS fixes
 * and stops it, leaving the app on the route edit screen. Results on the server are then checked
 * through IRestApi.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.Widget;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using VelvoVia.Api;
using Xunit;

namespace VelvoVia.Tests
{
	/// <summary>Jobs 5, 6, 7, 8, 10, 13 and 14 on the device, through the console's commands.</summary>
	[Collection("App")]
	public class MapTests
	{
		public MapTests(AppFixture server)
		{
		}

		/// <summary>
		/// Taps onboarding's start button; the returned dump is the map screen, as StartTests also
		/// checks.
		/// </summary>
		static string StartOnMap() => DroidApp.Commands("tap textView1");

		/// <summary>
		/// Starts the app, leaves onboarding and logs in with a new account; the returned dump is
		/// the screen after the login tap, which StartTests shows to be the map again.
		/// </summary>
		static async Task<string> LoggedInOnMap()
		{
			DroidApp.Start();
			StartOnMap();
			return StartTests.Login(await StartTests.Account());
		}

		/// <summary>Records a trip along the moves and stops it: Route edit.</summary>
		internal static string RecordTrip(params string[] moves)
		{
			// rightCommand opens the recording popup and popupButton starts recording; each move
			// is sent as one GPS fix. With no moves, stopping reports that the recorded route was
			// too short, as the recording test below checks.
			DroidApp.Commands("tap rightCommand", "tap popupButton");
			foreach (var move in moves)
				DroidApp.Command("gps " + move);
			// The second rightCommand tap stops recording, and its dump is the route edit screen.
			return DroidApp.Command("tap rightCommand");
		}

		[Fact]
		public async Task MapShowsNearbyIncidentsRefreshedAndTheirPanels()
		{
			DroidApp.Start();
			// The first load of the map already lists the parking lot, before any refresh.
			var screen = StartOnMap();
			Assert.Contains("Parkgarage Freyung", screen);
			// The incident is added on the server through a new RestApi rather than the app's own
			// instance, so the app can only learn of it by polling.
			await new RestApi().AddIncident(new Common.Coordinate(48.2090, 16.3700), TrafficIncidentType.Closed, "Ring closed", false);
			// the Refresher's ticks poll again (a tick during a poll is skipped)
			for (var i = 0; i < 20 && !screen.Contains("Ring closed"); i++)
			{
				// Publishes the tick on the UI thread and waits, then reads the screen; the loop
				// stops at the first dump that shows the new incident, or after 20 tries.
				Device.RunOnUiThreadAndWait(() => Mvx.Resolve<IMvxMessenger>().Publish(new RefreshMvxMessage(this, RefreshTick.Huge)));
				screen = DroidApp.Command("screen");
			}
			Assert.Contains("Ring closed", screen);

			// DroidApp.Marker finds the marker for a title in the dump; tapping it opens the
			// incident panel with its type and detail lines.
			screen = DroidApp.Command("marker " + DroidApp.Marker(screen, "Slow traffic on the Ring"));
			Assert.Contains("incidentType: Traffic jam", screen);
			// Exactly one line may contain incidentDetail, and that line must hold the incident's
			// text.
			Assert.Contains("Slow traffic on the Ring", screen.Split('\n').Single(l => l.Contains("incidentDetail")));
			Assert.Contains("incidentDetail: Parkgarage Oper", DroidApp.Command("marker " + DroidApp.Marker(screen, "Parkgarage Oper")));
			// Tapping the map itself closes the panel, so no incidentType line is left.
			Assert.DoesNotContain("incidentType", DroidApp.Command("tap map"));

			// Moving the map away from the device's position turns follow-me off; tapping the
			// button turns it on again.
			Assert.Contains("followMe: (my_position_button)", DroidApp.Command("map 47.0707 15.4395"));
			Assert.Contains("followMe: (my_position_button_active)", DroidApp.Command("tap followMe"));
			// With GPS off, leaving for the camera list and coming back to the map reports the
			// missing fix in a toast.
			Assert.Contains("toast: GPS is not active", DroidApp.Commands("gps off", "tap header", "tap menuList 1", "tap header", "tap menuList 0"));
		}

		[Fact]
		public void ReportedEventGoesToTheMapAndTheServer()
		{
			DroidApp.Start();
			StartOnMap();
			// leftCommand opens the event type picker, and back returns to the map with its report
			// button.
			Assert.Contains("selectEventTitle: SELECT EVENT TYPE", DroidApp.Command("tap leftCommand"));
			Assert.Contains("leftCommand: Report event", DroidApp.Command("back"));
			// img2 picks an event type. Moving the map afterwards sets the report's position, and
			// the left button turns into Confirm.
			DroidApp.Commands("tap leftCommand", "tap img2");
			Assert.Contains("leftCommand: (ok_icon_small_green) Confirm", DroidApp.Command("map 48.2050 16.3626"));
			Assert.Contains("dialog \"Thank you!\"", DroidApp.Command("tap leftCommand"));

			// Dismissing the thank-you dialog leaves the map showing the new event with its
			// position and place name.
			var screen = DroidApp.Command("dialog OK");
			Assert.Contains("48.205,16.3626 Vienna, Stephansplatz", screen);
			Assert.Contains("leftCommand: Report event", screen);
		}

		[Fact]
		public async Task RecordingATripNeedsLoginAndSavesItsTrack()
		{
			DroidApp.Start();
			StartOnMap();
			// Without login, the record button shows a dialog whose OK leads to the login screen.
			Assert.Contains("You must login or register in order to record your trips!", DroidApp.Command("tap rightCommand"));
			Assert.Contains("== MainActivity / LoginFragment", DroidApp.Command("dialog OK"));
			var email = await StartTests.Account();
			DroidApp.Commands($"type email {email}", "type password secret1", "tap login");

			DroidApp.Commands("tap rightCommand", "tap popupButton", "gps 48.2090 16.3730", "gps 48.2100 16.3760", "gps 48.2110 16.3790");
			// Markers are read on the UI thread; the icon's resource id picks out the
			// start-of-route marker, which must be present exactly once while recording.
			Assert.Single(Device.RunOnUiThreadAndWait(() => AndroidHost.Map().Markers.Where(m => m.Icon.ResourceId == VelvoVia.Droid.Resource.Drawable.startofmyroute).ToList()));
			var screen = DroidApp.Command("tap rightCommand");
			Assert.Contains("== MainActivity / RouteEditFragment", screen);
			// Stopping stores the route on the server with Monday and Friday on, Saturday off and
			// a start time of 08:00:00, and it writes the track locally.
			Assert.Contains("1 tracks", screen);
			var api = Mvx.Resolve<IRestApi>();
			var route = (await api.GetRoutes()).Single();
			Assert.True(route.Monday && route.Friday && !route.Saturday);
			Assert.Equal("08:00:00", route.StartTime);
			Assert.True((await api.GetRouteCoordinates(route.Id)).Locations.Count >= 2);
			// The track file is named by the server's route id, under sdcard/VelvoVia/Routes in
			// the device folder.
			Assert.True(File.Exists(Path.Combine(Device.Folder, "sdcard", "VelvoVia", "Routes", route.Id + ".gpx")));

			// On the edit screen, rightCommand followed by the Yes dialog deletes the route. A
			// recording with no fixes is then refused as too short, so the server ends up with no
			// routes.
			DroidApp.Commands("tap rightCommand", "dialog Yes");
			Assert.Contains("Recorded route was too short!", RecordTrip());
			Assert.Empty(await api.GetRoutes());
		}

		[Fact]
		public async Task IncidentDetailsTakeOneVote()
		{
			DroidApp.Start();
			var screen = StartOnMap();
			// Without login, voting from the opened incident panel fails, and the server's
			// authentication error appears in a dialog.
			DroidApp.Commands("marker " + DroidApp.Marker(screen, "Praterstern"), "tap incidentPanel");
			Assert.Contains("dialog \"Error\": Authentication credentials were not provided.", DroidApp.Command("tap voteUp"));
			DroidApp.Commands("dialog OK", "tap header");

			screen = StartTests.Login(await StartTests.Account());
			screen = DroidApp.Commands("marker " + DroidApp.Marker(screen, "Praterstern"), "tap incidentPanel");
			Assert.Contains("incidentDescription: Praterstern closed for an event", screen);
			// Once logged in, a single vote is taken and the vote button disappears, so the dump
			// after the tap has no voteUp.
			Assert.DoesNotContain("voteUp", DroidApp.Command("tap voteUp"));
			// Item1 of GetIncidents holds the incidents; the server must report this user's vote
			// on the Praterstern one.
			var praterstern = (await Mvx.Resolve<IRestApi>().GetIncidents(new Common.Coordinate(48.217, 16.389), "AT", "Vienna", true)).Item1.Single(i => i.Description.StartsWith("Praterstern"));
			Assert.True(praterstern.UserHasVoted);
		}

		[Fact]
		public void CameraViewShowsTheLiveImageAndHeading()
		{
			DroidApp.Start();
			StartOnMap();
			// menuList 1 opens the camera list, and cameraList 0 opens its first camera.
			var screen = DroidApp.Commands("tap header", "tap menuList 1", "tap cameraList 0");

			Assert.Contains("== MainActivity / CameraViewFragment", screen);
			Assert.Contains("CameraImageView: (image)", screen);
			// The image view must hold a bitmap drawable, read from the view on the device.
			Assert.IsType<Android.Graphics.Drawables.BitmapDrawable>(DroidApp.Read<object, ImageView>("CameraImageView", v => v.Drawable));
			var markers = Device.RunOnUiThreadAndWait(() => AndroidHost.Map().Markers.ToList());
			// The camera view's map carries exactly two markers, expected at the same latitude.
			Assert.Equal(2, markers.Count);
			Assert.Equal(markers[0].Position.Latitude, markers[1].Position.Latitude);
		}

		[Fact]
		public async Task RouteViewShowsTrackAndIncidentsEditsAndDeletes()
		{
			await LoggedInOnMap();
			RecordTrip("48.2090 16.3730", "48.2100 16.3760");
			// leftCommand on the edit screen saves the route; menuList 3 then opens the route
			// list, and route_list 0 opens the recorded route.
			var screen = DroidApp.Commands("tap leftCommand", "tap header", "tap menuList 3", "tap route_list 0");

			Assert.Contains("== MainActivity / RouteViewFragment", screen);
			Assert.Contains("1 tracks", screen);
			// The route view lists incidents along the route, such as the Ring traffic jam on the
			// server.
			Assert.Contains("Slow traffic on the Ring", screen);
			Assert.Contains("== MainActivity / RouteEditFragment", DroidApp.Command("tap leftCommand"));
			// back leaves the edit screen for the route view, where rightCommand asks to delete.
			Assert.Contains("dialog \"Delete route\"", DroidApp.Commands("back", "tap rightCommand"));
			// Deleting the only route shows the empty-list text and removes both the server route
			// and the local GPX file.
			Assert.Contains("noRoutes:", DroidApp.Command("dialog Yes"));
			Assert.Empty(await Mvx.Resolve<IRestApi>().GetRoutes());
			Assert.Empty(Directory.GetFiles(Path.Combine(Device.Folder, "sdcard", "VelvoVia", "Routes")));
		}

		[Fact]
		public async Task RouteEditSavesNameWeekdaysAndTimes()
		{
			await LoggedInOnMap();
			RecordTrip("48.2090 16.3730", "48.2100 16.3760");
			// settingsToggle shows the schedule. After tapping dayTuesday, the saved route has
			// Tuesday off while Monday stays on.
			DroidApp.Commands("tap settingsToggle", "tap dayTuesday", "tap RouteEditFragmentFromTimeTextView");
			// Setting the start to 17:30 moves the end to an hour later, 18:30.
			var screen = DroidApp.Command("time 17:30");
			Assert.Contains("RouteEditFragmentToTimeTextView: 18:30", screen);
			DroidApp.Commands("tap RouteEditFragmentToTimeTextView", "time 09:00");
			// Setting the end to 09:00, which is before the 17:30 start, pulls the start back to
			// an hour earlier, 08:00.
			Assert.Contains("RouteEditFragmentFromTimeTextView: 08:00", DroidApp.Command("screen"));
			// leftCommand saves the name and schedule to the server.
			DroidApp.Commands("type routeName Work", "tap leftCommand");

			var route = (await Mvx.Resolve<IRestApi>().GetRoutes()).Single();
			Assert.Equal("Work", route.RouteName);
			Assert.Equal("08:00:00", route.StartTime);
			Assert.Equal("09:00:00", route.EndTime);
			Assert.True(route.Monday && !route.Tuesday);
		}
	}
}
