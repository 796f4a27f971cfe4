/*
 * Converts Android location fixes into the app's own Location and Coordinate types, then turns
 * those into Google Maps LatLng values and a bounding box covering a set of points.
 */
namespace Common.Droid
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Android.Gms.Maps.Model;


    public static class LocationHelper
    {
        public static Location ToGpxLocation(Android.Locations.Location location)
        {
            var gLocation = new Location
            {
                Timestamp = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(location.Time),
                Coordinate = new Coordinate(location.Latitude, location.Longitude)
            };
            // Each optional reading is copied only when its Has flag is set, so absent readings
            // stay unset instead of becoming zero.
            if (location.HasAltitude)
            {
                gLocation.Altitude = Convert.ToSingle(location.Altitude);
            }
            if (location.HasBearing)
            {
                gLocation.Course = location.Bearing;
            }
            if (location.HasSpeed)
            {
                gLocation.Speed = location.Speed;
            }
            if (location.HasAccuracy)
            {
                gLocation.HorizontalAccuracy = location.Accuracy;
            }
            return gLocation;
        }

        public static LatLng LocationToLatLng(Location item) => new LatLng(item.Coordinate.Latitude, item.Coordinate.Longitude);

        // ReSharper disable once InconsistentNaming
        public static LatLng CoordinateToLatLng(Coordinate item) => new LatLng(item.Latitude, item.Longitude);

        /// <summary>
        /// Projects each location to its coordinate and reuses the coordinate overload.
        /// </summary>
        public static LatLngBounds GetBoundingBox(IEnumerable<Location> points) => GetBoundingBox(from x in points select x.Coordinate);

        public static LatLngBounds GetBoundingBox(IEnumerable<Coordinate> points)
        {
            var builder = new LatLngBounds.Builder();
            foreach (var point in points)
            {
                builder.Include(new LatLng(point.Latitude, point.Longitude));
            }
            // Build needs at least one included point, so an empty sequence makes it throw.
            return builder.Build();
        }
    }
}
