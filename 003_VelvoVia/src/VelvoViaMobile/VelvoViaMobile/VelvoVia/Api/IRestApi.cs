/*
 * Declares the app's typed service calls for accounts and profile, per-country feature
 * availability, incidents, parking lots, cameras, recorded routes, location lookups and push
 * registration. Unlike the Refit interfaces beside it, which hand back raw HTTP responses, these
 * members return DTOs, booleans or tuples. Initialize, GetToken and ForgetAllTokens are the
 * synchronous members that set, read and drop the access token.
 */
using Common;
using VelvoVia.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelvoVia.Api
{
	public interface IRestApi
	{
		void Initialize(string accessToken);
		string GetToken();
		void ForgetAllTokens();
		Task<bool> SignUp(UserCredentialsDto userCred);
		Task<TokenDto> Login(UserCredentialsDto userCred);
		Task<TokenDto> LoginSocial(SocialAuthDto userCred);
		Task<bool> ChangePassword(PasswordConfirmationDto password);

		Task<bool> RequestPasswordReset(EmailDto email);
		Task<UserProfileDto> GetMyProfile();
		Task<UserProfileDto> UpdateNewsLetterSubscription(NewsLetterSubscriptionDto subscription);
		Task<bool> VoteForFeature(bool vote);
		/// <summary>
		/// Takes an ISO country code and returns the feature set as combinable AppServiceFeatures
		/// flags.
		/// </summary>
		Task<AppServiceFeatures> GetAppFeatures(string countryIso);

		// entrance w/ no route
		Task<Tuple<List<TrafficIncident>, int>> GetIncidents(Coordinate location, string country, string city, bool loggedIn);

		/// <summary>
		/// Route-based overload: it takes a recorded route instead of a position, country and city.
		/// </summary>
		Task<List<TrafficIncident>> GetIncidents(UserRoute route); 

		Task<List<ParkingLotDto>> GetParkingLots();

		// points ordered from departure
		Task<List<CameraDto>> GetCamerasOnRoute(string from, string to);
		Task<List<CameraDto>> GetAllCameras(string Countrycode);
		Task<List<CameraDto>> GetCameras(Coordinate loc, int dist);

		/// <summary>
		/// The raw API offers separate anonymous and token-authorized endpoints for posting an
		/// incident, and the loggedIn flag is the only parameter here that tells the two cases
		/// apart.
		/// </summary>
		Task<TrafficIncident> AddIncident(Coordinate loc, TrafficIncidentType type, string description, bool loggedIn);
		Task<TrafficIncident> UpdateIncident(TrafficIncident incident, int vote);

		Task<List<NewRouteDto>> GetRoutes();
		Task<RouteLocationsDto> GetRouteCoordinates(int routeId);

		// sending coordinates
		Task<NewRouteDto> StartRecording();
		Task<bool> SendCoordinate(string userId, Common.Location coordinate);
		/// <summary>
		/// Sends a batch of points for one route, unlike SendCoordinate, which sends a single point
		/// keyed by user id.
		/// </summary>
		Task<bool> SendRouteCoordinates(int routeId, string userId, List<Common.Location> coordinates);
		Task<NewRouteDto> UpdateRoute(NewRouteDto route);

		// obtain an UUID from the server
		Task<UuidDto> GetUserId();

		Task<bool> DeleteRoute(int routeId);

		Task<GoogleMapResultDto> GetDetailsForLocation(Coordinate loc);
		Task<CountryDescriptor> GetCountryForLocation(Coordinate loc);
		Task<GoogleAPILocationDto> GetGoogleAutoComplete(string input, string lang, string country);

		/// <summary>
		/// flags is a plain int; PushNotificationFlags defines the bit values.
		/// </summary>
		Task<bool> UpdatePushNotification(string gcmid, int flags);
	}
}
