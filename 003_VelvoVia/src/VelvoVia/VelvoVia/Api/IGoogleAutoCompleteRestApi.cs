/*
 * Refit interface for a place-autocomplete lookup: one GET that puts the typed input, language,
 * country restriction and key into the query, asks only for geocode-type results, and returns the
 * raw response.
 */
using Refit;
using System.Net.Http;
using System.Threading.Tasks;

namespace VelvoVia.Api
{
    [Headers("Accept: application/json")]
	public interface IGoogleAutoCompleteRestApi
	{
		[Headers("Authorization: Token")]
		[Get("/json?input={input}&language={language}&types=geocode&components=country:{country}&key={key}")]
		Task<HttpResponseMessage> GetLocationPredictions(string input, string language, string country, string key);
	}
}
