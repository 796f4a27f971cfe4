/*
 * JSON body holding one token string under the key "token".
 */
using Newtonsoft.Json;

namespace VelvoVia.Api
{
	public class TokenDto
	{
		[JsonProperty ("token")]
		public string Token { get; set; }
	}
}
