/*
 * Enums for autocomplete place types, and for querying incidents around the user's location or a
 * map location.
 */
using VelvoVia.Api;
using Refit;
using System.Net.Http;
using Common;

namespace VelvoVia
{
	public enum AutoCompleteType
	{
		locality,
		sublocality,
		postal_code,
		country,
		administrative_area_level1,
		administrative_area_level2,
		administrative_area_level3
	}

	public enum IncidentQueryMode
	{
		UserLocation,
		MapLocation
	}
}
