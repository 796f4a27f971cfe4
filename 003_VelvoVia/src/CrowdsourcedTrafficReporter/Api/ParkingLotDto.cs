/*
 * Describes a parking lot from JSON: id, shared location shape, development and area names, lot
 * count.
 */
using Newtonsoft.Json;

namespace VelvoVia.Api
{
	public class ParkingLotDto
	{
		[JsonProperty("id")]
		public int Id { get; set; }
	
		[JsonProperty("location")]
		public IncidentLocationDto Location { get; set; }

		[JsonProperty("development")]
		public string Development { get; set; }

		[JsonProperty("lots")]
		public int Lots { get; set; }

		[JsonProperty("area")]
		public string Area { get; set; }
	}
}
