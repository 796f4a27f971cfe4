using System.Collections.Generic;
using Common;
using Newtonsoft.Json;

namespace VelvoVia.Api
{
	/// <summary>
	/// Route locations.
	/// </summary>
	public class RouteLocationsDto
	{
		[JsonProperty("locations")]
		public List<RouteLocationDto> Locations { get; set; }
	}

	/// <summary>
	/// Route location. Differs from NewLocationDto since location is 
	/// in a different root node + coordinates is array instead of separate lat/lon
	/// fields.
	/// </summary>
	public class RouteLocationDto
	{
		[JsonProperty("location")]
		public IncidentLocationDto Location { get; set; }

		[JsonProperty("unique_user")]
		public string UserId { get; set; }

		[JsonProperty("elevation")]
		public float Altitude { get; set; }

		[JsonProperty("degree")]
		public float Course { get; set; }

		[JsonProperty("accuracy")]
		public float Accuracy { get; set; }

		[JsonProperty("speed")]
		public float Speed { get; set; }

		[JsonConstructor]
		public RouteLocationDto() { }

		public Location ToLocation()
		{
			return new Location
			{
				Coordinate = new Coordinate(Location.CoordinateList[1], Location.CoordinateList[0]),
				Course = Course,
				Altitude = Altitude,
				HorizontalAccuracy = Accuracy,
				Speed = Speed
			};
		}
	}
}
