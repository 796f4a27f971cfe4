/*
 * Carries the newsletter opt-in flag alone, under the JSON key needs_newsletter.
 */
using Newtonsoft.Json;

namespace VelvoVia
{
	public class NewsLetterSubscriptionDto
	{
		[JsonProperty ("needs_newsletter")]
		public bool NeedsNewsLetter { get; set; }
	}
}
