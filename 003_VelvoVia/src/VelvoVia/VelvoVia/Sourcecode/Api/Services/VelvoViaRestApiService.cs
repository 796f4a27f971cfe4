/*
 * Binds CommonRestApiService to the IVelvoViaRestApi Refit interface at a fixed base address and
 * passes the token callback to the base. It overrides two parsers that pull readable text from API
 * bodies: the status parser reads the success field and the error parser reads the first entry of
 * errors. Both parsers catch exceptions, log them and return null.
 */
using System;
using System.Threading.Tasks;
using Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Refit;

namespace VelvoVia.Api
{
    public class VelvoViaRestApiService : CommonRestApiService<IVelvoViaRestApi>
    {
        private const string apiBaseAddress = "https://traffic-service.example/api/1/";

        protected override Lazy<IVelvoViaRestApi> ApiImpl { get; set; }

        public VelvoViaRestApiService(Func<Task<string>> getTokenAsync) :
            base(getTokenAsync: getTokenAsync, apiBaseAddress: apiBaseAddress)
        {
            // Lazy defers building the Refit proxy until first use, at which point it reads the
            // HttpClient and RefitSettings provided by the base class.
            ApiImpl = new Lazy<IVelvoViaRestApi>(() => RestService.For<IVelvoViaRestApi>(HttpClient, RefitSettings));
        }

        protected override string ParseApiStatusMessage(string statusMessage, string methodName)
        {
            try {
                JToken success;
                var jObject = JObject.Parse(statusMessage);
                bool hasWord = jObject.TryGetValue("success", out success);
                // Returns the success value as text, so {"success":"Saved"} gives "Saved". A body
                // without success, or one that fails to parse, gives null.
                if (hasWord) {
                    return (string)success;
                }
            }
            catch (JsonException e) {
                Logger.Log<DefaultLogFilter>(LogLevel.Warning, $"Parsing status message from API call '{methodName}' failed: {e.Message}\n\tMessage: {statusMessage}");
            }
            catch(Exception e) {
                Logger.Log<DefaultLogFilter>(LogLevel.Error, $"Getting status message from API call '{methodName}' failed: {e.Message}\nStack trace: {e.StackTrace}");
            }
            return null;
        }

        protected override string ParseApiErrorMessage(string errorMessage, string methodName)
        {
            try {
                JToken errors;
                // Empty or whitespace bodies skip parsing and return null without logging.
                if (!string.IsNullOrWhiteSpace(errorMessage)) {
                    var jObject = JObject.Parse(errorMessage);
                    bool hasWord = jObject.TryGetValue("errors", out errors);
                    if (hasWord) {
                        // Takes only the first error, so {"errors":["Bad email","Too short"]}
                        // yields "Bad email".
                        return (string)errors[0];
                    }
                }
            }
            catch (JsonException e) {
                Logger.Log<DefaultLogFilter>(LogLevel.Error, $"Parsing error message from API call '{methodName}' failed: {e.Message}\n\tMessage: {errorMessage}");
            }
            catch (Exception e) {
                Logger.Log<DefaultLogFilter>(LogLevel.Error, $"Getting error message from API call '{methodName}' failed: {e.Message}\nStack trace: {e.StackTrace}");
            }
            return null;
        }
    }
}
