/*
 * Wraps three REST clients (the traffic service, Google reverse geocoding and Google place
 * autocomplete) behind the IRestApi calls, and keeps the one access token they share. The token
 * lives in a field that each client's handler reads through a lambda at request time, so
 * Initialize, a successful Login or LoginSocial, and ForgetAllTokens all affect the next request
 * of every client. Most methods pass a Refit call to GetAsync, SendAsync or CallAsync and hand
 * back what those return. GetIncidents also returns the HTTP status code, GetAppFeatures falls
 * back to None, and UpdateIncident throws instead of returning null. GetCountryForLocation builds
 * on GetDetailsForLocation.
 */
using Common;
using VelvoVia.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace VelvoVia.Api
{
	/// <summary>
	/// The traffic service and Google's geocoding and autocomplete, as the managers call them.
	/// Failed calls answer null (or false).
	/// </summary>
	[MvvmLazySingletonWithInterface]
	public class RestApi : IRestApi
	{
		/// <summary>
		/// Only GetGoogleAutoComplete sends this key; the reverse geocoding call here passes none.
		/// </summary>
		const string GoogleApiKey = "YOUR_GOOGLE_API_KEY";

		readonly VelvoViaRestApiService service;
		readonly GoogleRestApiService geocoding;
		readonly GoogleAutoCompleteRestApiService autoComplete;
		/// <summary>
		/// Never null: Initialize turns a null argument into "", and ForgetAllTokens resets it to
		/// "".
		/// </summary>
		string token = "";

		public RestApi()
		{
			// The lambda reads the field on each request, not when it is created, so later token
			// changes reach all three clients without rebuilding them.
			Func<Task<string>> getTokenAsync = () => Task.FromResult(token);
			service = new VelvoViaRestApiService(getTokenAsync);
			geocoding = new GoogleRestApiService(getTokenAsync);
			autoComplete = new GoogleAutoCompleteRestApiService(getTokenAsync);
		}

		public void Initialize(string accessToken) => token = accessToken ?? "";

		public string GetToken() => token;

		public void ForgetAllTokens() => token = "";

		public Task<bool> SignUp(UserCredentialsDto userCred) => service.SendAsync(api => api.SignUp(userCred));

		public async Task<TokenDto> Login(UserCredentialsDto userCred) => KeepToken(await service.GetAsync<TokenDto>(api => api.LogIn(userCred)));

		public async Task<TokenDto> LoginSocial(SocialAuthDto userCred) => KeepToken(await service.GetAsync<TokenDto>(api => api.LoginSocial(userCred)));

		/// <summary>
		/// A failed login returns null and an empty token is ignored, so in both cases the earlier
		/// token stays in use; the result is returned unchanged either way.
		/// </summary>
		TokenDto KeepToken(TokenDto result)
		{
			if (!string.IsNullOrEmpty(result?.Token))
				token = result.Token;
			return result;
		}

		public Task<bool> ChangePassword(PasswordConfirmationDto password) => service.SendAsync(api => api.ChangePassword(password));

		public Task<bool> RequestPasswordReset(EmailDto email) => service.SendAsync(api => api.RequestPasswordReset(email));

		public Task<UserProfileDto> GetMyProfile() => service.GetAsync<UserProfileDto>(api => api.GetMyProfile());

		public Task<UserProfileDto> UpdateNewsLetterSubscription(NewsLetterSubscriptionDto subscription) => service.GetAsync<UserProfileDto>(api => api.UpdateNewsLetterSubscription(subscription));

		/// <summary>
		/// The endpoint takes the vote as an integer: true is sent as 1 and false as 0.
		/// </summary>
		public Task<bool> VoteForFeature(bool vote) => service.SendAsync(api => api.VoteForFeature(vote ? 1 : 0));

		/// <remarks>The service names each feature by its AppServiceFeatures member.</remarks>
		public async Task<AppServiceFeatures> GetAppFeatures(string countryIso)
		{
			var features = AppServiceFeatures.None;
			AppServiceFeatures feature;
			// await binds tighter than ??, so a failed call is replaced by an empty AppFeatureDto
			// and the method returns None rather than throwing.
			foreach (var code in await service.GetAsync<AppFeatureDto>(api => api.GetCountryFeatures(countryIso)) ?? new AppFeatureDto())
			{
				// A code that names no enum member is skipped. For example, codes A and B that
				// both parse are OR-ed into A | B. Enum.TryParse is case-sensitive here.
				if (Enum.TryParse(code.StringCode, out feature))
					features |= feature;
			}
			return features;
		}

		public async Task<Tuple<List<TrafficIncident>, int>> GetIncidents(Coordinate location, string country, string city, bool loggedIn)
		{
			// Invariant culture keeps "." as the decimal separator, so 48.5 is sent as "48.5" even
			// when the phone's culture would write "48,5".
			string lat = Format(location.Latitude), lon = Format(location.Longitude);
			var result = await service.CallAsync(api => loggedIn ? api.GetIncidents(lat, lon, country, city) : api.GetIncidentsNotLoggedIn(lat, lon, country, city));
			// The raw body from CallAsync is parsed here because the status code is returned with
			// the list; a body of "null" gives a null list.
			return result == null ? null : Tuple.Create(ToIncidents(Newtonsoft.Json.JsonConvert.DeserializeObject<List<IncidentDto>>(result.Item2)), result.Item1);
		}

		public async Task<List<TrafficIncident>> GetIncidents(UserRoute route) => ToIncidents(await service.GetAsync<List<IncidentDto>>(api => api.GetIncidentsOnRoute(route.Id)));

		/// <summary>
		/// A null list (failed call) stays null instead of becoming empty.
		/// </summary>
		static List<TrafficIncident> ToIncidents(List<IncidentDto> dtos) => dtos?.Select(dto => new TrafficIncident(dto)).ToList();

		public Task<List<ParkingLotDto>> GetParkingLots() => service.GetAsync<List<ParkingLotDto>>(api => api.GetParkingLots());

		public Task<List<CameraDto>> GetCamerasOnRoute(string from, string to) => service.GetAsync<List<CameraDto>>(api => api.GetCamerasOnRoute(new CamerasOnRouteDto { Origin = from, Destination = to }));

		public Task<List<CameraDto>> GetAllCameras(string Countrycode) => service.GetAsync<List<CameraDto>>(api => api.GetCameras(Countrycode));

		public Task<List<CameraDto>> GetCameras(Coordinate loc, int dist) => service.GetAsync<List<CameraDto>>(api => api.GetCamerasWith(Format(loc.Latitude), Format(loc.Longitude), dist));

		public async Task<TrafficIncident> AddIncident(Coordinate loc, TrafficIncidentType type, string description, bool loggedIn)
		{
			// Longitude comes before latitude. The float casts round each degree value to about
			// seven significant digits.
			var newIncident = new NewIncidentDto
			{
				Location = new IncidentLocationDto { CoordinateList = new List<float> { (float)loc.Longitude, (float)loc.Latitude }, Type = IncidentLocationType.Point },
				Type = (int)type + 1, // API enums are 1-based
				Description = description
			};
			var created = await service.GetAsync<IncidentDto>(api => loggedIn ? api.NewIncident(newIncident) : api.NewIncidentByAnonymous(newIncident));
			return created == null ? null : new TrafficIncident(created);
		}

		public async Task<TrafficIncident> UpdateIncident(TrafficIncident incident, int vote)
		{
			// IncidentManager.VoteIncident keeps the incident when the vote fails
			var updated = await service.GetAsync<IncidentDto>(api => api.UpdateIncident(incident.Id, vote > 0 ? "up" : "down"));
			// A vote of zero or less sends "down".
			return new TrafficIncident(updated ?? throw new System.Net.Http.HttpRequestException("The vote was not accepted"));
		}

		public Task<List<NewRouteDto>> GetRoutes() => service.GetAsync<List<NewRouteDto>>(api => api.GetRoutes());

		public Task<RouteLocationsDto> GetRouteCoordinates(int routeId) => service.GetAsync<RouteLocationsDto>(api => api.GetRouteCoordinates(routeId));

		public Task<NewRouteDto> StartRecording() => service.GetAsync<NewRouteDto>(api => api.StartNewRoute());

		public Task<bool> SendCoordinate(string userId, Common.Location coordinate) => service.SendAsync(api => api.PostNewLocation(new NewLocationDto(userId, coordinate)));

		/// <summary>
		/// The Select runs inside the call lambda, so a null list throws within CallAsync's try and
		/// the method returns false.
		/// </summary>
		public Task<bool> SendRouteCoordinates(int routeId, string userId, List<Common.Location> coordinates) =>
			service.SendAsync(api => api.SendRouteCoordinates(routeId, new LocationsDto { Locations = coordinates.Select(c => new NewLocationDto(userId, c)).ToList() }));

		/// <summary>
		/// The id is passed both inside the body and as its own argument.
		/// </summary>
		public Task<NewRouteDto> UpdateRoute(NewRouteDto route) => service.GetAsync<NewRouteDto>(api => api.UpdateRoute(route, route.Id));

		public Task<UuidDto> GetUserId() => service.GetAsync<UuidDto>(api => api.GetUserId());

		public Task<bool> DeleteRoute(int routeId) => service.SendAsync(api => api.DeleteRoute(routeId));

		public Task<GoogleMapResultDto> GetDetailsForLocation(Coordinate loc) => geocoding.GetAsync<GoogleMapResultDto>(api => api.ReverseGeocode(new GoogleMapRequestDto(loc).LatLng));

		public async Task<CountryDescriptor> GetCountryForLocation(Coordinate loc)
		{
			// Only the first geocoding result is used; any null along the chain leaves components
			// null.
			var components = (await GetDetailsForLocation(loc))?.Results?.FirstOrDefault()?.Components;
			// Picks the first address component whose Types list contains the given type, or null.
			Func<string, GoogleMapResultsValueDto> component = type => components?.FirstOrDefault(c => c.Types.Contains(type));
			var country = component("country");
			// Without a country component there is no descriptor. City and Street may still be
			// null when "locality" or "route" is missing.
			if (country == null)
				return null;
			return new CountryDescriptor { CountryName = country.Long, CountryCode = country.Short, City = component("locality")?.Long, Street = component("route")?.Long };
		}

		public Task<GoogleAPILocationDto> GetGoogleAutoComplete(string input, string lang, string country) => autoComplete.GetAsync<GoogleAPILocationDto>(api => api.GetLocationPredictions(input, lang, country, GoogleApiKey));

		public Task<bool> UpdatePushNotification(string gcmid, int flags) => service.SendAsync(api => api.PostGcmRegistration(new PushRegistrationDto { Id = gcmid }));

		/// <summary>
		/// Shared by the incident and camera queries, so every coordinate is sent in the same
		/// invariant format.
		/// </summary>
		static string Format(double degrees) => degrees.ToString(CultureInfo.InvariantCulture);
	}
}
