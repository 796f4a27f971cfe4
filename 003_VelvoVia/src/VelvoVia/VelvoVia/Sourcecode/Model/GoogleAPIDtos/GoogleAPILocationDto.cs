/*
 * Models a location autocomplete response: predictions with a description, split terms and type
 * tags, plus status and error text. The filtering methods keep city and district predictions,
 * reduce each to a display name, and cap lists at MaxCityNumberInListView entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace VelvoVia
{
    public class Term
    {
        [DataMember (Name = "offset")]
        public int Offset;

        [DataMember (Name = "value")]
        public string Value;
    }

    public class LocationTypes
    {
        public LocationTypes ()
        {
        }
    
        public static string Sublocality = "sublocality";
        public static string Locality = "locality";
        public static string SublocalityLevel1 = "sublocality_level_1";
        public static string Political = "political";
        public static string Geocode = "geocode";
    }

    public class GoogleLocationPrediction
    {
        [JsonProperty ("description")]
        public string Description { get; set; }

        [JsonProperty ("terms")]
        public List<Term> Terms;

        [JsonProperty ("types")]
        public List<string> Types;

        public override string ToString ()
        {
            return Description;
        }

        public string GetCountryOnly ()
        {
            // Gives the second term only when there are exactly two, as with "Paris" and "France";
            // any other count returns null.
            return Terms.Count == 2 ? Terms [1].Value : null;
        }

        public bool HasType (string type)
        {
            return Types.Contains (type);
        }

        public string GetCityOnly ()
        {
            // A prediction tagged sublocality_level_1 whose description contains "kerület" after
            // the first character keeps its whole description minus ", Magyarország". Others use
            // the first term, and a prediction with no terms falls back to its description.
            if (Terms.Count > 0) {
                if (Description.IndexOf ("kerület") > 0 && HasType (LocationTypes.SublocalityLevel1)) {
                    return Description.Replace (", Magyarország", "");
                }
                return Terms [0].Value;
            }

            return Description;
        }
    }

    public class GoogleAPILocationDto
    {
        public static int MaxCityNumberInListView = 25;

        [JsonProperty ("predictions")]
        public List<GoogleLocationPrediction> Results { get; set; }

        [JsonProperty ("status")]
        public string Status { get; set; }

        [JsonProperty ("error_message")]
        public string Errors { get; set; }


        public IEnumerable<GoogleLocationPrediction> FilterCityAndDistricts ()
        {
            foreach (GoogleLocationPrediction c in Results) {
                // Keeps predictions tagged locality or sublocality_level_1, yielded lazily, so
                // Results is read only when the caller enumerates.
                if (c.HasType (LocationTypes.Locality) || c.HasType (LocationTypes.SublocalityLevel1))
                    yield return c;
            }
        }

        public IEnumerable<string> GetMaximizedCityResults ()
        {
            // Distinct runs on extracted names, so predictions that reduce to the same name count
            // once before Take caps the list at 25.
            var uniqueCities = FilterCityAndDistricts ().Select (c => c.GetCityOnly ()).Distinct ();
            return uniqueCities.Take (MaxCityNumberInListView);
        }

        public IEnumerable<GoogleLocationPrediction> GetMaximizedResults ()
        {
            return Results.Take (MaxCityNumberInListView);
        }
    }
}
