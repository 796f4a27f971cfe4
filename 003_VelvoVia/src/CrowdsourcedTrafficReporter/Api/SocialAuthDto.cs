/*
 * Sends a social network access token as JSON under access_token.
 */
using Newtonsoft.Json;

namespace VelvoVia.Api {
	public class SocialAuthDto
	{
		[JsonProperty("access_token")]
		public string SocialToken { get; set; }
	}
}
