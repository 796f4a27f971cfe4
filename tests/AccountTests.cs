/*
 * Account, camera-list and route tests that drive the app through text commands and check the
 * screen text each command returns. OnMap starts the app on a fresh device folder and taps past
 * the first screen. Menu opens the side menu and picks an item by index. Dialog picks the dialog
 * line out of a screen. Tests that need a server account get one from StartTests.Account, sign in
 * through StartTests.Login, and check the result through RestApi or the app's registered services.
 * All of them share the "App" collection, so xUnit runs them one at a time against a single
 * AppFixture server, which matters because DroidApp's state is static.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using VelvoVia.Api;
using Xunit;

namespace VelvoVia.Tests
{
	/// <summary>Jobs 9, 11, 12 and 15 to 20 on the device, through the console's commands.</summary>
	[Collection("App")]
	public class AccountTests
	{
		public AccountTests(AppFixture server)
		{
		}

		/// <summary>
		/// The device commands in before run ahead of the app's launch, so a GPS fix given here is
		/// already in place when the map first asks for a position.
		/// </summary>
		static string OnMap(params string[] before)
		{
			DroidApp.Start(null, before);
			return DroidApp.Command("tap textView1");
		}

		/// <summary>
		/// item is the menuList index. In these tests 1 opens the camera list, 2 route cameras, 3
		/// My Trips, 4 login or profile, and 6 feature voting.
		/// </summary>
		static string Menu(int item) => DroidApp.Commands("tap header", $"tap menuList {item}");

		/// <summary>
		/// Returns null when no line holds a dialog, so the Assert.Contains that follows fails
		/// instead of matching some other text.
		/// </summary>
		static string Dialog(string screen) => screen.Split('\n').LastOrDefault(l => l.Contains("dialog \""));

		[Fact]
		public void CameraListInMilesWithEmptyTextAndLetUsKnow()
		{
			// The fix is a Seattle coordinate, so the camera radius is shown in miles.
			OnMap("gps 47.6097 -122.3422");
			var screen = Menu(1);
			Assert.Contains("radiusSmall: 5 mi", screen);
			Assert.Contains("0) Aurora Ave N at Denny Way", screen);
			Assert.Contains("android.intent.extra.EMAIL=[cameras@traffic-app.example]", DroidApp.Command("tap letUsKnow"));
			Assert.Contains("== MainActivity / CameraViewFragment", DroidApp.Command("tap cameraList 0"));

			// A restart at 0,0 finds no cameras, so the list's empty text shows.
			DroidApp.Start(null, "gps 0 0");
			Assert.Contains("noCameras: THERE ARE NO CAMERAS AVAILABLE IN YOUR COUNTRY", Menu(1));
		}

		[Fact]
		public void RouteCamerasFromAutocompleteOrCurrentLocation()
		{
			OnMap();
			Assert.Contains("popupTitle: CAMERAS ON ROUTE", Menu(2));
			DroidApp.Command("tap popupButton");
			// Typing part of a name fills the autocomplete list, and tapping entry 0 puts that
			// place in the field.
			Assert.Contains("0) Stephansplatz, Vienna, Austria", DroidApp.Command("type fromText step"));
			DroidApp.Commands("tap autoCompleteList 0", "type toText west");
			var screen = DroidApp.Commands("tap autoCompleteList 0", "tap showCameras");
			Assert.Contains("== CamerasResultActivity", screen);
			Assert.Contains("0) Museumsquartier | Images: Stadt Wien | E | (image)", screen);

			DroidApp.Commands("back", "type fromText punt", "tap autoCompleteList 0", "type toText flug", "tap autoCompleteList 0");
			Assert.Contains("noCameras: no cameras found on this route", DroidApp.Command("tap showCameras"));
			// Tapping myLocation overwrites the "x" just typed with the current position's
			// address, which is Stephansplatz on the default device.
			DroidApp.Commands("type fromText x", "tap myLocation");
			Assert.Contains("fromText: [Stephansplatz Vienna Austria]", DroidApp.Command("screen"));
			// The popup that showed on the first visit is absent on the second visit in this run.
			Assert.DoesNotContain("popupTitle", Menu(2));
		}

		[Fact]
		public async Task MyTripsListsTheServersRoutesAndSavesTheSwitches()
		{
			// The route is built on the server through RestApi, with two points, a name and
			// notifications on, before the app starts. The app then has to list it from the
			// server.
			var email = await StartTests.Account();
			var api = new RestApi();
			await api.Login(new UserCredentialsDto { Email = email, Password = "secret1" });
			var route = await api.StartRecording();
			await api.SendRouteCoordinates(route.Id, route.UserId, new List<Common.Location> { new Common.Location { Coordinate = FakeDevice.Stephansplatz }, new Common.Location { Coordinate = new Common.Coordinate(48.21, 16.38) } });
			route.RouteName = "Home";
			route.Status = 2;
			route.EnableNotification = true;
			await api.UpdateRoute(route);

			// A folder of its own, so the userroutes.dat the app writes can be read from disk
			// afterwards under sdcard/VelvoVia.
			var folder = DroidApp.NewFolder();
			DroidApp.Start(folder);
			DroidApp.Command("tap textView1");
			StartTests.Login(email);
			Assert.Contains("0) Home | [x]", Menu(3));
			// Turning the route's switch off is checked twice: the saved file shows NotificationOn
			// false, and syncAll also sets the profile's SynchronizeRoutes.
			Assert.Contains("syncAll: [x]", DroidApp.Commands("tap routeNotification 0", "tap syncAll"));
			Assert.True(Mvx.Resolve<LocalUserManager>().Profile.SynchronizeRoutes);
			Assert.Contains("\"NotificationOn\":false", File.ReadAllText(Path.Combine(folder, "sdcard", "VelvoVia", "userroutes.dat")));
			Assert.Contains("== MainActivity / RouteViewFragment", DroidApp.Command("tap route_list 0"));
		}

		[Fact]
		public async Task LoginChecksEmailAndPasswordAndTakesFacebook()
		{
			var email = await StartTests.Account();
			OnMap();
			// "ann" is not an email address, so the app rejects it with its own dialog before
			// anything reaches the server.
			Assert.Contains("Please enter a valid email address!", Dialog(StartTests.Login("ann")));
			DroidApp.Command("dialog OK");
			// A known email with the wrong password is rejected by the server, and its message is
			// shown in the dialog.
			Assert.Contains("Unable to log in with provided credentials.", Dialog(DroidApp.Commands($"type email {email}", "type password wrong", "tap login")));
			DroidApp.Command("dialog OK");
			Assert.Contains("== MainActivity / MainMapFragment", DroidApp.Commands("type password secret1", "tap login"));
			Assert.Equal(email, Mvx.Resolve<LocalUserManager>().Profile.UserName);

			// A restart logs out. The Facebook button then signs in as a generated user whose name
			// starts with fb-test-.
			OnMap();
			Menu(4);
			DroidApp.Command("tap facebookLogin");
			Assert.StartsWith("fb-test-", Mvx.Resolve<LocalUserManager>().Profile.UserName);
			Assert.Contains("email: fb-test-", Menu(4));
		}

		[Fact]
		public async Task RegisterFromLogin()
		{
			OnMap();
			Menu(4);
			var email = RestApiTests.NewEmail();
			Assert.Contains("== RegisterActivity", DroidApp.Command("tap register"));
			// The mismatching confirmation is caught in the app. After it is corrected, the app
			// returns to login, and a fresh RestApi login proves the account now exists on the
			// server.
			Assert.Contains("The passwords do not match!", Dialog(DroidApp.Commands($"type email {email}", "type password secret1", "type passwordConfirm secret2", "tap register")));
			Assert.Contains("== MainActivity / LoginFragment", DroidApp.Commands("dialog OK", "type passwordConfirm secret1", "tap register"));
			Assert.NotNull(await new RestApi().Login(new UserCredentialsDto { Email = email, Password = "secret1" }));
		}

		[Fact]
		public async Task ForgotPasswordAsksTheServer()
		{
			var email = await StartTests.Account();
			OnMap();
			Menu(4);
			Assert.Contains("== ForgotPasswordActivity", DroidApp.Command("tap forgotPassword"));
			// An unknown address gets the server's refusal. A known address sends the app back to
			// the login screen.
			Assert.Contains("No user with this email address.", Dialog(DroidApp.Commands("type email nobody@example.com", "tap send")));
			Assert.Contains("== MainActivity / LoginFragment", DroidApp.Commands("dialog OK", $"type email {email}", "tap send"));
		}

		[Fact]
		public async Task ChangePasswordOnTheServer()
		{
			var email = await StartTests.Account();
			OnMap();
			StartTests.Login(email);
			Menu(4);
			Assert.Contains("== ChangePasswordActivity", DroidApp.Command("tap changePassword"));
			// Only the second login, with secret2, shows that the change reached the server.
			Assert.Contains("The passwords do not match!", Dialog(DroidApp.Commands("type password secret2", "type passwordConfirm secret3", "tap changePassword")));
			Assert.Contains("== MainActivity / MyProfileFragment", DroidApp.Commands("dialog OK", "type passwordConfirm secret2", "tap changePassword"));
			Assert.NotNull(await new RestApi().Login(new UserCredentialsDto { Email = email, Password = "secret2" }));
		}

		[Fact]
		public async Task ProfileShowsTheUserSavesTheNewsletterAndLogsOut()
		{
			var email = await StartTests.Account();
			OnMap();
			StartTests.Login(email);
			var screen = Menu(4);
			Assert.Contains($"email: {email}", screen);
			Assert.Contains("karma: 0", screen);
			Assert.Contains("newsletter: [x] Newsletter", DroidApp.Command("tap newsletter"));
			// The newsletter switch is checked on the server's copy of the profile, not on the
			// screen.
			Assert.True((await Mvx.Resolve<IRestApi>().GetMyProfile()).NeedsNewsLetter);

			Assert.Contains("== MainActivity / MainMapFragment", DroidApp.Command("tap logout"));
			// Logging out removes the stored account, so the menu's item 4 shows login again.
			Assert.Null(Mvx.Resolve<ISecureAccountStorage>().FindFirstUser());
			Assert.Contains("== MainActivity / LoginFragment", Menu(4));
		}

		[Fact]
		public async Task FeatureVoteIsSentAndRemembered()
		{
			var folder = DroidApp.NewFolder();
			DroidApp.Start(folder);
			DroidApp.Command("tap textView1");
			StartTests.Login(await StartTests.Account());
			Assert.Contains("voteYes: Yes", Menu(6));
			// Voting returns to the map. The Yes button then disappears, and it stays gone after a
			// restart on the same device folder.
			Assert.Contains("== MainActivity / MainMapFragment", DroidApp.Command("tap voteYes"));
			Assert.DoesNotContain("voteYes", Menu(6));
			DroidApp.Start(folder);
			Assert.DoesNotContain("voteYes", Menu(6));
		}
	}
}
