/*
 * Converts between Common.Location fixes and the flat JSON shape of location samples, which are
 * wrapped in a list under a locations key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace VelvoVia.Api
{
	public class LocationsDto
	{
		[JsonProperty("locations")]
		public List<NewLocationDto> Locations { get; set; }
	}

	public class NewLocationDto
	{
		/// <summary>
		/// Requires loc and its Coordinate to be non-null; horizontal accuracy maps to accuracy and
		/// course to degree.
		/// </summary>
		public NewLocationDto(string userId, Common.Location loc)
		{
			UserId = userId;
			Latitude = loc.Coordinate.Latitude;
			Longitude = loc.Coordinate.Longitude;
			Accuracy = loc.HorizontalAccuracy;
			Speed = loc.Speed;
			Altitude = loc.Altitude;
			Course = loc.Course;
		}

		[JsonConstructor]
		public NewLocationDto() { }

		[JsonProperty("longitude")]
		public double Longitude { get; set; }

		[JsonProperty("latitude")]
		public double Latitude { get; set; }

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

		/// <summary>
		/// Rebuilds only coordinate, course, altitude, accuracy and speed; UserId is not carried
		/// back into the Location.
		/// </summary>
		public Common.Location ToLocation()
		{
			return new Common.Location
			{
				Coordinate = new Common.Coordinate(Latitude, Longitude),
				Course = Course,
				Altitude = Altitude,
				HorizontalAccuracy = Accuracy,
				Speed = Speed
			};
		}
	}
}
