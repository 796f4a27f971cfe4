/*
 * Calls the app's IRestApi against the test server without the UI: account calls and their error
 * alerts, incidents and voting, route recording and deletion, cameras and place search, and
 * location lookups. Each test instance builds a TestApp, whose messenger subscription gathers
 * ErrorAppMessage instances into Alerts, and then resolves IRestApi from the container that
 * TestApp set up. A failed call can thus be checked both by its null or false result and by the
 * alert text. SignUpAndLogin leaves the api holding a token for the calls that need one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common;
using MvvmCross.Platform;
using VelvoVia.Api;
using VelvoVia.Model;
using Xunit;

namespace VelvoVia.Tests
{
	[Collection("App")]
	public class RestApiTests
	{
		static readonly Coordinate Stephansplatz = FakeDevice.Stephansplatz;
		/// <summary>
		/// Field initializers run before the constructor body, so the TestApp has initialised the
		/// container before Mvx.Resolve is called.
		/// </summary>
		readonly TestApp app = new TestApp();
		readonly List<ErrorAppMessage> alerts;
		readonly IRestApi api;

		public RestApiTests(AppFixture server)
		{
			alerts = app.Alerts;
			api = Mvx.Resolve<IRestApi>();
		}

		/// <summary>
		/// A GUID in "N" format gives 32 hex digits without dashes, so each call yields a new
		/// address and a new account.
		/// </summary>
		public static string NewEmail() => Guid.NewGuid().ToString("N") + "@example.com";

		/// <summary>
		/// Both calls must succeed; login stores the token that later calls on the same api carry.
		/// </summary>
		async Task<string> SignUpAndLogin(string password = "secret1")
		{
			var email = NewEmail();
			Assert.True(await api.SignUp(new UserCredentialsDto { Email = email, Password = password, PasswordConfirm = password }));
			Assert.NotNull(await api.Login(new UserCredentialsDto { Email = email, Password = password }));
			return email;
		}

		[Fact]
		public async Task AccountCallsCarryTheTokenAndShowTheServersErrors()
		{
			// Without login the profile comes back null, and the server's message arrives as an
			// alert.
			Assert.Null(await api.GetMyProfile());
			Assert.Contains(alerts, a => a.MessageText == "Authentication credentials were not provided.");

			var email = await SignUpAndLogin();
			Assert.False(string.IsNullOrEmpty(api.GetToken()));
			Assert.Equal(email, (await api.GetMyProfile()).Email);
			Assert.True((await api.UpdateNewsLetterSubscription(new NewsLetterSubscriptionDto { NeedsNewsLetter = true })).NeedsNewsLetter);
			Assert.True(await api.ChangePassword(new PasswordConfirmationDto { Password = "secret2" }));
			Assert.True(await api.RequestPasswordReset(new EmailDto(email)));

			// After the tokens are forgotten, the old password fails, which shows the change took
			// effect; the server's message is then the latest alert.
			api.ForgetAllTokens();
			Assert.Null(await api.Login(new UserCredentialsDto { Email = email, Password = "secret1" }));
			Assert.Equal("Unable to log in with provided credentials.", alerts.Last().MessageText);
			Assert.NotNull(await api.Login(new UserCredentialsDto { Email = email, Password = "secret2" }));
		}

		[Fact]
		public async Task IncidentsAreReportedListedAndVotedOnce()
		{
			var added = await api.AddIncident(Stephansplatz, TrafficIncidentType.Accident, "Stephansplatz", false);
			Assert.Equal(TrafficIncidentType.Accident, added.Type);

			var near = await api.GetIncidents(Stephansplatz, "AT", "Vienna", false);
			// Item2 holds the HTTP status of the incident query: 200 here and 202 for the Graz
			// position.
			Assert.Equal(200, near.Item2);
			Assert.Contains(near.Item1, i => i.Id == added.Id && i.Description == "Stephansplatz");
			Assert.Equal(202, (await api.GetIncidents(new Coordinate(47.0707, 15.4395), "AT", "Graz", false)).Item2);
			Assert.NotEmpty(await api.GetParkingLots());

			await SignUpAndLogin();
			// Voting needs a login. A vote of +1 raises the score by one and marks the incident as
			// voted, and a second vote on it, here -1, throws HttpRequestException.
			var voted = await api.UpdateIncident(added, 1);
			Assert.Equal(added.Score + 1, voted.Score);
			Assert.True(voted.UserHasVoted);
			await Assert.ThrowsAsync<System.Net.Http.HttpRequestException>(() => api.UpdateIncident(added, -1));
		}

		[Fact]
		public async Task RoutesAreRecordedAndDeleted()
		{
			// The user id is fetched before login and reused after it for the route's coordinates.
			var user = (await api.GetUserId()).Id;
			Assert.True(await api.SendCoordinate(user, new Location { Coordinate = Stephansplatz }));

			await SignUpAndLogin();
			var route = await api.StartRecording();
			Assert.True(await api.SendRouteCoordinates(route.Id, user, new List<Location> { new Location { Coordinate = Stephansplatz }, new Location { Coordinate = new Coordinate(48.2100, 16.3800) } }));
			route.RouteName = "Work";
			// The route is marked finished and named through UpdateRoute, and the server echoes
			// the name back.
			route.Status = (int)RecordingStatus.RecordingFinished;
			Assert.Equal("Work", (await api.UpdateRoute(route)).RouteName);
			Assert.Contains(await api.GetRoutes(), r => r.Id == route.Id && r.RouteName == "Work");
			Assert.Equal(2, (await api.GetRouteCoordinates(route.Id)).Locations.Count);
			// An incident added at the route's first point must be listed among the route's
			// incidents.
			await api.AddIncident(Stephansplatz, TrafficIncidentType.Roadworks, "", true);
			Assert.Contains(await api.GetIncidents(new UserRoute(route)), i => i.Type == TrafficIncidentType.Roadworks);

			Assert.True(await api.DeleteRoute(route.Id));
			// A second delete of the same id returns false.
			Assert.False(await api.DeleteRoute(route.Id));
			Assert.DoesNotContain(await api.GetRoutes(), r => r.Id == route.Id);
		}

		[Fact]
		public async Task CamerasAreFoundNearByCountryAndOnARoute()
		{
			var near = await api.GetCameras(Stephansplatz, 5000);
			Assert.NotEmpty(near);
			// Camera URLs point at the loopback address, where the test server answers.
			Assert.StartsWith("http://127.0.0.1", near[0].Url);
			// A radius of 1 finds nothing at the point where 5000 finds cameras.
			Assert.Empty(await api.GetCameras(Stephansplatz, 1));

			var places = await api.GetGoogleAutoComplete("step", "en", "AT");
			// Each search term must give exactly one place, and the two descriptions serve as the
			// route's ends.
			var from = places.Results.Single().Description;
			var to = (await api.GetGoogleAutoComplete("west", "en", "AT")).Results.Single().Description;
			Assert.NotEmpty(await api.GetCamerasOnRoute(from, to));
		}

		[Fact]
		public async Task CountryAndFeaturesOfALocation()
		{
			var country = await api.GetCountryForLocation(Stephansplatz);
			Assert.Equal("AT", country.CountryCode);
			Assert.Equal("Vienna", country.City);
			// Position 0,0 has no country, so the lookup returns null.
			Assert.Null(await api.GetCountryForLocation(new Coordinate(0, 0)));

			// two waits for the first fix both get it
			var locations = Mvx.Resolve<LocationManager>();
			// Both waits for a location must complete within 5000 ms; WaitAll returns false on
			// timeout.
			Assert.True(Task.WaitAll(new Task[] { locations.GetLastKnownLocationAsync(), locations.GetLastKnownLocationAsync() }, 5000));

			// For US, the features include cameras but not parking lots.
			var features = await api.GetAppFeatures("US");
			Assert.True(features.HasFlag(AppServiceFeatures.Cameras));
			Assert.False(features.HasFlag(AppServiceFeatures.ParkingLots));
		}
	}
}
