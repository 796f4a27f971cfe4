/*
 * Builds three static lookup tables keyed by traffic incident type: localized display text from
 * Catalog.GetString, a style-guide colour, and an icon name string. All three tables hold the same
 * seven types, so a type found in one is found in the others. Indexing any table with a type not
 * added here throws KeyNotFoundException.
 */
using VelvoVia.Api;
using MvvmCross.Platform.UI;
using System.Collections.Generic;
using Vernacular;

namespace VelvoVia
{
    public static class TrafficIncidentHelper
    {
        public static Dictionary<TrafficIncidentType, string> TypeDescriptionDictionary;
        public static Dictionary<TrafficIncidentType, MvxColor> TypeColorDictionary;
        public static Dictionary<TrafficIncidentType, string> TypeIconDictionary;

        /// <summary>
        /// Runs once, before the first use of the class, so the localized texts are fetched a
        /// single time and a later catalog language change does not update them.
        /// </summary>
        static TrafficIncidentHelper()
        {
            TypeDescriptionDictionary = new Dictionary<TrafficIncidentType, string>();
            // Dictionary.Add throws ArgumentException on a duplicate key, so each type may be
            // added only once per table.
            TypeDescriptionDictionary.Add(TrafficIncidentType.Accident, Catalog.GetString("Accident"));
            TypeDescriptionDictionary.Add(TrafficIncidentType.Camera, Catalog.GetString("Camera"));
            TypeDescriptionDictionary.Add(TrafficIncidentType.Closed, Catalog.GetString("Closed road"));
            TypeDescriptionDictionary.Add(TrafficIncidentType.Danger, Catalog.GetString("Dangerous"));
            TypeDescriptionDictionary.Add(TrafficIncidentType.Roadworks, Catalog.GetString("Road works"));
            TypeDescriptionDictionary.Add(TrafficIncidentType.TrafficJam, Catalog.GetString("Traffic jam"));
            TypeDescriptionDictionary.Add(TrafficIncidentType.ParkingLot, Catalog.GetString("Parking Lot"));

            TypeColorDictionary = new Dictionary<TrafficIncidentType, MvxColor>();
            // Accident, camera, closed road and traffic jam are red, danger and road works are
            // orange, and parking lots are gray.
            TypeColorDictionary.Add(TrafficIncidentType.Accident, CommonStyleGuide.RedColor);
            TypeColorDictionary.Add(TrafficIncidentType.Camera, CommonStyleGuide.RedColor);
            TypeColorDictionary.Add(TrafficIncidentType.Closed, CommonStyleGuide.RedColor);
            TypeColorDictionary.Add(TrafficIncidentType.Danger, CommonStyleGuide.OrangeColor);
            TypeColorDictionary.Add(TrafficIncidentType.Roadworks, CommonStyleGuide.OrangeColor);
            TypeColorDictionary.Add(TrafficIncidentType.TrafficJam, CommonStyleGuide.RedColor);
            TypeColorDictionary.Add(TrafficIncidentType.ParkingLot, CommonStyleGuide.ParkingLotGrayColor);

            TypeIconDictionary = new Dictionary<TrafficIncidentType, string>();
            // The insertion order differs from the tables above, which has no effect because
            // lookup is by key.
            TypeIconDictionary.Add(TrafficIncidentType.Accident, "event_accident");
            TypeIconDictionary.Add(TrafficIncidentType.TrafficJam, "event_trafficjam");
            TypeIconDictionary.Add(TrafficIncidentType.Closed, "event_closedroad");
            TypeIconDictionary.Add(TrafficIncidentType.Roadworks, "event_roadworks");
            TypeIconDictionary.Add(TrafficIncidentType.Danger, "event_dangerous");
            TypeIconDictionary.Add(TrafficIncidentType.Camera, "camera");
            TypeIconDictionary.Add(TrafficIncidentType.ParkingLot, "parking_icon");
        }

    }
}
