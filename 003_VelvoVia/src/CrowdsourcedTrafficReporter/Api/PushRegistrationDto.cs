/*
 * Wraps a push registration id for JSON under registration_id.
 */
using Newtonsoft.Json;

namespace VelvoVia.Api
{
	public class PushRegistrationDto
	{
		[JsonProperty("registration_id")]
		public string Id { get; set; }
	}
}
