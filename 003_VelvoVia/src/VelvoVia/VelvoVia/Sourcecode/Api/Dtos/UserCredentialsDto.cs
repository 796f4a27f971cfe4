/*
 * Carries an email, a password and its repeat sent as password_repeat, plus a newsletter opt-in
 * flag sent as needs_newsletter.
 */
using Newtonsoft.Json;

namespace VelvoVia.Api
{
    public class UserCredentialsDto
    {
        [JsonProperty("email")]
        public string Email { get; set; }
        [JsonProperty("password")]
        public string Password { get; set; }
        [JsonProperty("password_repeat")]
        public string PasswordConfirm { get; set; }
        [JsonProperty("needs_newsletter")]
        public bool NeedsNewsLetter { get; set; }
    }
}
