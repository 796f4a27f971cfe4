/*
 * Refit interface for reverse geocoding: one GET that sends a single latlng string as the query
 * and returns the raw response.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Refit;

namespace VelvoVia.Api
{
	[Headers("Accept: application/json")]
	public interface IGoogleRestApi
	{
		[Headers("Authorization: Token")]
		[Get("/json?latlng={latlng}")]
		Task<HttpResponseMessage> ReverseGeocode(string latlng);
	}
}
