/*
 * Plain data shapes exchanged as JSON: a list of feature code entries, a country and address
 * description, and a reverse-geocoding request and response whose JSON keys are mapped through
 * JsonProperty attributes. The response nests a list of results, each holding address components
 * with a long name, a short name and type tags.
 */
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.UI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace VelvoVia
{
    public class AppSingleFeatureDto
    {
        [JsonProperty(PropertyName = "code")]
        public string StringCode { get; set; }
    }

	/// <summary>
	/// Deriving from the list type lets a JSON array of code objects deserialize straight into this
	/// type.
	/// </summary>
	public class AppFeatureDto : List<AppSingleFeatureDto>
	{
	}

    public class CountryDescriptor
    {
        public CountryDescriptor() {}
        public string CountryName { get; set; }
        public string CountryCode { get; set; }
        public string City { get; set; }
        public string Street { get; set; }
    }

    public class GoogleMapRequestDto
    {
        public GoogleMapRequestDto(Common.Coordinate loc)
        {
            // ToString follows the current culture, so a comma decimal separator is swapped for a
            // dot; latitude 52,37 and longitude 4,89 become "52.37,4.89", leaving the comma only
            // as the pair separator.
            LatLng = string.Format("{0},{1}", loc.Latitude.ToString().Replace (",", "."), loc.Longitude.ToString().Replace(",", "."));
        }
        [JsonProperty(PropertyName = "latlng")]
        public string LatLng { get; set; }
    }

    public class GoogleMapResultsValueDto
    {
        [JsonProperty(PropertyName = "long_name")]
        public string Long { get; set; }
        
        [JsonProperty(PropertyName = "short_name")]
        public string Short { get; set; }

        [JsonProperty(PropertyName = "types")]
        public List<string> Types { get; set; }
    }

    public class GoogleMapResultsDto
    {
        [JsonProperty(PropertyName = "address_components")]
        public List<GoogleMapResultsValueDto> Components { get; set; }

    }

    public class GoogleMapResultDto
    {
        [JsonProperty(PropertyName = "results")]
        public List<GoogleMapResultsDto> Results { get; set; }

    }
}
