using System;
using Newtonsoft.Json;

namespace VelvoVia.Api
{
	/// <summary>
	/// Camera record from the API. Every field except RefreshInterval binds to the JSON key named
	/// in its attribute.
	/// </summary>
	public class CameraDto
	{
		[JsonProperty("id")]
		public int Id { get; set; }

		[JsonProperty("location")]
		public IncidentLocationDto Location { get; set; }

		/// <summary>
		/// Heading direction in degrees, North = 0, East = 90, South = 180, West = 270
		/// </summary>
		/// <value>The heading direction.</value>
		[JsonProperty("degree")]
		public float HeadingDirection { get; set; }

		/// <summary>
		/// Heading direction as a String (N = North, NE = NorthEast etc.)
		/// </summary>
		/// <value>The heading direction string.</value>
		[JsonProperty("direction")]
		public string HeadingDirectionString { get; set; }

		[JsonProperty("url")]
		public string Url { get; set; }

		[JsonProperty("description")]
		public string Description { get; set; }

		[JsonProperty("city")]
		public string City { get; set; }

		[JsonProperty("disclaimer")]
		public string Disclaimer { get; set; }

		/// <summary>
		/// This has no JsonProperty attribute, so Json.NET binds it by its own name and matches a
		/// "RefreshInterval" key case-insensitively.
		/// </summary>
		public int RefreshInterval { get; set; }
	}
}
