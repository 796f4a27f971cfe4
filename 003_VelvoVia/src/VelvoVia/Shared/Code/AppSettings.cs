/*
 * Holds two user settings: a country code that starts as an empty string and a feature-vote flag
 * that starts false.
 */
using VelvoVia.Api;
using MvvmCross.Platform.Plugins;

namespace VelvoVia
{
    public class AppSettings
    {
        public AppSettings()
        {
            CountryCode = "";
            VotedForFeature = false;
        }

        public bool VotedForFeature { get; set; }

        public string CountryCode { get; set; }
    }
}
