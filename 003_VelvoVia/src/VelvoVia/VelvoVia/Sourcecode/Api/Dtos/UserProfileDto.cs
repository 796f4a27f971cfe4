/*
 * Maps a user profile from JSON: email, uuid, the integer counts under reported, karma and voted,
 * and the needs_newsletter flag. The C# names differ from the keys.
 */
using Newtonsoft.Json;

namespace VelvoVia.Api
{
    public class UserProfileDto
    {
        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("uuid")]
        public string Uuid { get; set; }

        [JsonProperty("reported")]
        public int NumberOfEventsReported { get; set; }

        [JsonProperty("karma")]
        public int Karma { get; set; }

        [JsonProperty("voted")]
        public int TimesVoted { get; set; }

        [JsonProperty("needs_newsletter")]
        public bool NeedsNewsLetter { get; set; }
    }
}
