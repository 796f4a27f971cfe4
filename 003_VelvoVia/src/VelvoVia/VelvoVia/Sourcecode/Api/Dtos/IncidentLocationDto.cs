/*
 * Holds an incident location as a list of float coordinates plus an IncidentLocationType, mapped
 * from the JSON keys coordinates and type.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace VelvoVia.Api
{
	public class IncidentLocationDto
	{
		public IncidentLocationDto ()
		{
		}

		[JsonProperty ("coordinates")]
		public List<float> CoordinateList { get; set; }

		[JsonProperty ("type")]
		public IncidentLocationType Type { get; set; }
	}
}
