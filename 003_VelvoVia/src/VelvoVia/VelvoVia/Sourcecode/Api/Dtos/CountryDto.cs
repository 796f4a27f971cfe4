/*
 * Carries one country code, read from or written to JSON as country_code_iso.
 */
using Newtonsoft.Json;

namespace VelvoVia.Api
{
	public class CountryDto
	{
		public CountryDto ()
		{
		}

		[JsonProperty ("country_code_iso")]
		public string CountryCode { get; set; }
	}
}
