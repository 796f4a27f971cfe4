/*
 * Pairs a social account uid with its access token for JSON.
 */
using Newtonsoft.Json;

namespace VelvoVia.Api
{
	public class SocialConnectDto
	{
		[JsonProperty("uid")]
		public string Uid { get; set; }
	
		[JsonProperty("access_token")]
		public string AccessToken { get; set; }
	}
}
