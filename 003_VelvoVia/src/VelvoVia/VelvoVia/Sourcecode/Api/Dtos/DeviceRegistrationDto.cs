/*
 * Pairs a device identifier with a registration identifier, serialized as device_id and
 * registration_id.
 */
using Newtonsoft.Json;

namespace VelvoVia.Api
{
	public class DeviceRegistrationDto
	{
		[JsonProperty ("device_id")]
		public string DeviceId { get; set; }

		[JsonProperty ("registration_id")]
		public string RegistrationId { get; set; }
	}
}
