/*
 * Refit interface for the app's backend. Each method maps to one HTTP call and returns the raw
 * HttpResponseMessage, so status checks and deserialization fall to the caller. Request bodies are
 * serialized DTOs, and the Accept header on the interface applies to every method. Methods marked
 * with an Authorization header are the token-bearing calls. Sign-up, login, social login, password
 * reset, feature lookup, anonymous incident listing and posting, parking lots, cameras, UUIDs and
 * new locations are sent without that header.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Refit;

namespace VelvoVia.Api
{
	[Headers("Accept: application/json")]
	public interface IVelvoViaRestApi
	{
		[Post("/profiles/sign_up")]
		Task<HttpResponseMessage> SignUp([Body(BodySerializationMethod.Serialized)]UserCredentialsDto userCred);

		[Post("/profiles/login")]
		Task<HttpResponseMessage> LogIn([Body(BodySerializationMethod.Serialized)]UserCredentialsDto userCred);

		[Post("/profiles/fb/register")]
		Task<HttpResponseMessage> LoginSocial([Body(BodySerializationMethod.Serialized)]SocialAuthDto dto);

		[Headers("Authorization: Token")]
		[Get("/profiles/profile")]
		Task<HttpResponseMessage> GetMyProfile();

		[Headers("Authorization: Token")]
		[Patch("/profiles/profile")]
		Task<HttpResponseMessage> UpdateNewsLetterSubscription([Body(BodySerializationMethod.Serialized)]NewsLetterSubscriptionDto subscription);

		[Headers("Authorization: Token")]
		[Post("/profiles/password_change")]
		Task<HttpResponseMessage> ChangePassword([Body(BodySerializationMethod.Serialized)]PasswordConfirmationDto password);

		[Post("/profiles/password_reset")]
		Task<HttpResponseMessage> RequestPasswordReset([Body(BodySerializationMethod.Serialized)]EmailDto email);


		/// <summary>
		/// The country string is placed directly into the path segment.
		/// </summary>
		[Get("/feature/feature/{country}")]
		Task<HttpResponseMessage> GetCountryFeatures(string country);

		[Headers("Authorization: Token")]
		[Post("/feature/vote/{vote}")]
		Task<HttpResponseMessage> VoteForFeature(int vote);

		/// <summary>
		/// Same route and query as GetIncidents below; the only difference is that this one sends
		/// no Authorization header.
		/// </summary>
		[Get("/event/event/{lat}/{lon}?country={country}&city={city}")]
		Task<HttpResponseMessage> GetIncidentsNotLoggedIn(string lat, string lon, string country, string city);

		[Headers("Authorization: Token")]
		[Get("/event/event/{lat}/{lon}?country={country}&city={city}")]
		Task<HttpResponseMessage> GetIncidents(string lat, string lon, string country, string city);

		[Headers("Authorization: Token")]
		[Get("/route/{routeid}/events/")]
		Task<HttpResponseMessage> GetIncidentsOnRoute(int routeid);

		[Get("/parking-lot/")]
		Task<HttpResponseMessage> GetParkingLots();

		/// <summary>
		/// Posts to the same endpoint as NewIncident below but without the Authorization header.
		/// </summary>
		[Post("/event/event")]
		Task<HttpResponseMessage> NewIncidentByAnonymous([Body(BodySerializationMethod.Serialized)]
                                                         NewIncidentDto newIncident);

		[Post("/event/event")]
		[Headers("Authorization: Token")]
        Task<HttpResponseMessage> NewIncident([Body(BodySerializationMethod.Serialized)]NewIncidentDto newIncident);

		/// <summary>
		/// Both the event id and the direction are strings filled into the path, which ends with a
		/// trailing slash.
		/// </summary>
		[Headers("Authorization: Token")]
		[Post("/event/vote/{eventid}/{direction}/")]
		Task<HttpResponseMessage> UpdateIncident(string eventid, string direction);

		[Post("/trafficcam/on-route")]
		Task<HttpResponseMessage> GetCamerasOnRoute([Body(BodySerializationMethod.Serialized)] CamerasOnRouteDto param);

		[Get("/trafficcam/list/{param}")]
		Task<HttpResponseMessage> GetCameras(string param);

		/// <summary>
		/// The point query is written longitude first, then latitude, even though the parameters
		/// are declared lat, lon. For lat "45.1" and lon "19.8" it becomes point=19.8,45.1.
		/// </summary>
		[Get("/trafficcam/list/?point={lon},{lat}&dist={dist}")]
		Task<HttpResponseMessage> GetCamerasWith(string lat, string lon, int dist);
	
		/// <summary>
		/// Same POST /route/ as StartNewRoute, but this one sends a route DTO as the body.
		/// </summary>
		[Post("/route/")]
		[Headers("Authorization: Token")]
		Task<HttpResponseMessage> AddRoute([Body(BodySerializationMethod.Serialized)]
	                           NewRouteDto route);

		[Get("/route/")]
		[Headers("Authorization: Token")]
		Task<HttpResponseMessage> GetRoutes();

		/// <summary>
		/// Posts to /route/ with no body at all.
		/// </summary>
		[Post("/route/")]
		[Headers("Authorization: Token")]
		Task<HttpResponseMessage> StartNewRoute();

		[Get("/route/{routeId}/locations/")]
		[Headers("Authorization: Token")]
		Task<HttpResponseMessage> GetRouteCoordinates(int routeId);

		/// <summary>
		/// routeId fills the path, and the points go in the serialized LocationsDto body.
		/// </summary>
		[Post("/route/{routeId}/locations/")]
		[Headers("Authorization: Token")]
		Task<HttpResponseMessage> SendRouteCoordinates(int routeId, 
			[Body(BodySerializationMethod.Serialized)]LocationsDto coordinates);

		[Post("/uuids/")]
		Task<HttpResponseMessage> GetUserId();

		/// <summary>
		/// The route DTO is the body, and routeId fills the path separately.
		/// </summary>
		[Put("/route/{routeId}/")]
		[Headers("Authorization: Token")]
		Task<HttpResponseMessage> UpdateRoute(
			[Body(BodySerializationMethod.Serialized)]NewRouteDto route, int routeId);

		[Post("/location/")]
		Task<HttpResponseMessage> PostNewLocation(
            [Body(BodySerializationMethod.Serialized)]
		    NewLocationDto location);

		[Delete("/route/{routeid}/")]
		[Headers("Authorization: Token")]
		Task<HttpResponseMessage> DeleteRoute(int routeid);

        /// <summary>
        /// GCM and APNS registration post the same PushRegistrationDto and differ only by endpoint.
        /// </summary>
        [Post("/device/gcm/")]
        [Headers("Authorization: Token")]
        Task<HttpResponseMessage> PostGcmRegistration([Body(BodySerializationMethod.Serialized)]PushRegistrationDto dto);

        [Post("/device/apns/")]
        [Headers("Authorization: Token")]
        Task<HttpResponseMessage> PostAPNSRegistration([Body(BodySerializationMethod.Serialized)]PushRegistrationDto dto);
	}
}
