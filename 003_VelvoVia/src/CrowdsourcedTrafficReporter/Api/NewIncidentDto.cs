/*
 * JSON shape of a new incident: location, numeric event type and description under the attribute
 * names.
 */
using Newtonsoft.Json;

namespace VelvoVia.Api
{
	public class NewIncidentDto
	{
		public NewIncidentDto ()
		{
		}

		[JsonProperty("location")]
		public IncidentLocationDto Location { get; set; }

		[JsonProperty("event_type")]
		public int Type { get; set; }

		[JsonProperty("description")]
		public string Description { get; set; }
	}
}
