/*
 * Holds a uuid string read from or written as JSON.
 */
using Newtonsoft.Json;

namespace VelvoVia.Api
{
	public class UuidDto
	{
		[JsonProperty("uuid")]
		public string Id { get; set; }

	}
}
