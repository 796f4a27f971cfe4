/*
 * Refit client for the geocoding service on the shared REST base, whose CallAsync logs and shows
 * the texts parsed here. The proxy is built lazily, on first use, from the base's HttpClient and
 * settings. Status and error are each read from one field of the JSON body.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Refit;

namespace VelvoVia.Api
{
	public class GoogleRestApiService : VelvoVia.Api.CommonRestApiService<IGoogleRestApi>
	{
		const string apiBaseAddress = "https://maps.googleapis.com/maps/api/geocode";

		protected override Lazy<IGoogleRestApi> ApiImpl { get; set; }

		public GoogleRestApiService (Func<Task<string>> getTokenAsync)
			: base (apiBaseAddress, getTokenAsync)
		{
			ApiImpl = new Lazy<IGoogleRestApi> (() => RestService.For<IGoogleRestApi> (HttpClient, RefitSettings));
		}

		protected override string ParseApiStatusMessage (string statusMessage, string methodName)
		{
			return Field (statusMessage, "status");
		}

		protected override string ParseApiErrorMessage (string errorMessage, string methodName)
		{
			return Field (errorMessage, "error_message");
		}

		static string Field (string json, string name)
		{
			try {
				// A missing field gives null, as does a body that does not parse as a JSON object,
				// which throws JsonException.
				return (string)JObject.Parse (json) [name];
			} catch (JsonException) {
				return null;
			}
		}
	}
}
