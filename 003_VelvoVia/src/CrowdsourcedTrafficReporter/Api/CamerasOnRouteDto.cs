/*
 * Carries a route's origin and destination as strings for JSON.
 */
using Newtonsoft.Json;

namespace VelvoVia.Api
{
	public class CamerasOnRouteDto
	{
		[JsonProperty("origin")]
		public string Origin { get; set; }

		[JsonProperty("destination")]
		public string Destination { get; set; }

	}
}
