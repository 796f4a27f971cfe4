/*
 * Carries a single password under the JSON key password.
 */
namespace VelvoVia.Api
{
    using Newtonsoft.Json;

    public class PasswordConfirmationDto
    {
        [JsonProperty("password")]
        public string Password { get; set; }
    }
}
