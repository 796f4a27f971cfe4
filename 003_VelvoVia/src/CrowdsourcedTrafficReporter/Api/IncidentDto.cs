/*
 * Maps an incident's snake_case JSON fields to properties through Newtonsoft attributes. The
 * location reuses the IncidentLocationDto shape also used by cameras and parking lots, and the
 * created, valid-from and valid-to timestamps deserialize into DateTime values.
 */
using System;
using Newtonsoft.Json;

namespace VelvoVia.Api
{
	public class IncidentDto
	{
		public IncidentDto ()
		{
		}

		[JsonProperty("id")]
		public int Id { get; set; }

		[JsonProperty("location")]
		public IncidentLocationDto Location { get; set; }

		[JsonProperty("event_type")]
		public int Type { get; set; }

		[JsonProperty("score")]
		public int Score { get; set; }

		[JsonProperty("created_at")]
		public DateTime Created { get; set; }

		[JsonProperty("valid_to")]
		public DateTime ValidTo { get; set; }

		[JsonProperty("valid_from")]
		public DateTime ValidFrom { get; set; }

		[JsonProperty("reporter")]
		public string Reporter { get; set; }

		[JsonProperty("description")]
		public string Description { get; set; }

		[JsonProperty("voted")]
		public bool UserHasVoted { get; set; }

		[JsonProperty("official")]
		public bool IsOfficial { get; set; }
	}
}
