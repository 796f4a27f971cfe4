/*
 * Supplies a Refit client for the autocomplete endpoint on top of the shared REST service base.
 * The client is built lazily from the base's HttpClient and RefitSettings on first use of
 * ApiImpl.Value. The two overrides pull a status or error string out of a JSON response body. They
 * return null instead of throwing, and log why.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Refit;
using ModernHttpClient;
using PCLStorage;
using Common;

namespace VelvoVia.Api
{
	public class GoogleAutoCompleteRestApiService : VelvoVia.Api.CommonRestApiService<IGoogleAutoCompleteRestApi>
	{
		const string apiBaseAddress = "https://maps.googleapis.com/maps/api/place/autocomplete";

		protected override Lazy<IGoogleAutoCompleteRestApi> ApiImpl { get; set; }

		public GoogleAutoCompleteRestApiService (
			Func<Task<string>> getTokenAsync)
			: base (apiBaseAddress, getTokenAsync)
		{
			ApiImpl = new Lazy<IGoogleAutoCompleteRestApi> (() => RestService.For<IGoogleAutoCompleteRestApi> (HttpClient, RefitSettings));
		}

		protected override string ParseApiStatusMessage (string statusMessage, string methodName)
		{
			try {
				JToken successToken;
				// Returns null when the key is absent; malformed or non-object JSON raises
				// JsonException, which is logged as a warning.
				if (JObject.Parse (statusMessage).TryGetValue ("success", out successToken)) {
					return (string)successToken;
				}
			} catch (Newtonsoft.Json.JsonException ex) {
				Logger.Log<DefaultLogFilter> (LogLevel.Warning, String.Format ("Parsing status message from API call '{0}' failed: {1}\n\tMessage: {2}", methodName, ex.Message, statusMessage));
			} catch (Exception ex) {
				Logger.Log<DefaultLogFilter> (LogLevel.Error, String.Format ("Getting status message from API call '{0}' failed: {1}\nStack trace: {2}", methodName, ex.Message, ex.StackTrace));
			}

			return null;
		}

		protected override string ParseApiErrorMessage (string errorMessage, string methodName)
		{
			try {
				JToken errorArray;
				// Blank bodies return null without parsing. Only the first errors entry is
				// returned; an empty or non-indexable value throws into the general handler and
				// gives null.
				if (!String.IsNullOrWhiteSpace (errorMessage) && JObject.Parse (errorMessage).TryGetValue ("errors", out errorArray)) {
					return (string)errorArray [0];
				}
			} catch (Newtonsoft.Json.JsonException ex) {
				Logger.Log<DefaultLogFilter> (LogLevel.Error, String.Format ("Parsing error message from API call '{0}' failed: {1}\n\tMessage: {2}", methodName, ex.Message, errorMessage));
			} catch (Exception ex) {
				Logger.Log<DefaultLogFilter> (LogLevel.Error, String.Format ("Getting error message from API call '{0}' failed: {1}\nStack trace: {2}", methodName, ex.Message, ex.StackTrace));
			}

			return null;
		}
	}
}
