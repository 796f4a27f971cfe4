/*
 * Wraps one email address under the JSON key email; only the constructor sets it.
 */
using Newtonsoft.Json;

namespace VelvoVia.Api
{
    public class EmailDto
    {
        [JsonProperty ("email")]
        public string Email { get; private set; }

        public EmailDto (string email)
        {
            Email = email;
        }
    }
}
