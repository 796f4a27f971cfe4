/*
 * Models a point on a sphere as latitude and longitude in degrees. The property setters fold every
 * assigned value into range, so the constructors, the operators and GetDestination all return
 * normalized points. DistanceTo, BearingTo and GetDestination use great-circle formulas on a
 * sphere of radius R. The operators and TwoNorm treat the pair as a flat vector in degrees.
 */
using System;

namespace Common
{
    public class Coordinate : IEquatable<Coordinate>
    {
        /// <summary>
        /// Sphere radius that turns angular distance into length and back; DistanceTo returns, and
        /// GetDestination expects, distances in this unit.
        /// </summary>
        public const double R = 6371.009;

        double latitude;
        public double Latitude
        {
            get
            {
                return latitude;
            }

            set
            {
                // Wraps into [0, 360) and then folds over the poles so the stored value lies in
                // [-90, 90]: 300 becomes -60, 100 becomes 80 and 200 becomes -20.
                var v = value.WrapTo360();
                if (v > 270)
                {
                    latitude = v - 360;
                }
                else if (v > 90)
                {
                    latitude = 180 - v;
                }
                else
                {
                    latitude = v;
                }
            }
        }

        double longitude;
        public double Longitude
        {
            get
            {
                return longitude;
            }

            set
            {
                longitude = value.WrapTo180();
            }
        }

        public Coordinate ()
        {
        }

        public Coordinate (double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public bool Equals (Coordinate other)
        {
            // Tolerance is 0.1% of this instance's own values, so the check is not symmetric and a
            // zero latitude or longitude needs an exact match.
            return
                Math.Abs (Latitude - other.Latitude) <= 0.001 * Math.Abs (Latitude) &&
                Math.Abs (Longitude - other.Longitude) <= 0.001 * Math.Abs (Longitude);
        }

        public double TwoNorm ()
        {
            return Math.Sqrt (Latitude * Latitude + Longitude * Longitude);
        }

        public double DistanceTo(Coordinate target)
        {
            var radiansLat = Latitude.ToRadians ();
            var radiansTargetLat = target.Latitude.ToRadians ();
            var deltaLat = (radiansTargetLat - radiansLat) / 2;
            var sinDeltaLat = Math.Sin (deltaLat);
            var sinDeltaLong = Math.Sin ((target.Longitude - Longitude).ToRadians () / 2);
            var a = sinDeltaLat * sinDeltaLat + Math.Cos (radiansLat) * Math.Cos (radiansTargetLat) * sinDeltaLong * sinDeltaLong;
            var c = 2 * Math.Atan2 (Math.Sqrt (a), Math.Sqrt (1 - a));
            return R * c;
        }

        public double BearingTo(Coordinate target)
        {
            var longDelta = (target.Longitude - Longitude).ToRadians ();
            var radiansLat = Latitude.ToRadians ();
            var radiansTargetLat = target.Latitude.ToRadians ();
            var y = Math.Sin (longDelta) * Math.Cos (radiansTargetLat);
            var x = Math.Cos (radiansLat) * Math.Sin (radiansTargetLat) - Math.Sin (radiansLat) * Math.Cos (radiansTargetLat) * Math.Cos (longDelta);
            // Atan2 yields (-180, 180]; adding 360 and taking the remainder maps it to [0, 360),
            // so -90 becomes 270.
            return (Math.Atan2 (y, x).ToDegrees () + 360) % 360;
        }

        public Coordinate GetDestination(double distance, double bearing)
        {
            var radiansLat = Latitude.ToRadians ();
            var radiansLong = Longitude.ToRadians ();
            var radiansBearing = bearing.ToRadians ();
            var d = distance / R;
            var newLat = Math.Asin (Math.Sin (radiansLat) * Math.Cos (d) + Math.Cos (radiansLat) * Math.Sin (d) * Math.Cos (radiansBearing));
            // The new longitude is not wrapped here; the Longitude setter, reached through the
            // constructor, folds it into range.
            var newLong = radiansLong + Math.Atan2 (Math.Sin (radiansBearing) * Math.Sin (d) * Math.Cos (radiansLat), Math.Cos (d) - Math.Sin (radiansLat) * Math.Sin (newLat));
            return new Coordinate (newLat.ToDegrees (), newLong.ToDegrees ());
        }

        public static Coordinate operator +(Coordinate c1, Coordinate c2)
        {
            return new Coordinate (c1.Latitude + c2.Latitude, c1.Longitude + c2.Longitude);
        }

        public static Coordinate operator -(Coordinate c1, Coordinate c2)
        {
            return new Coordinate (c1.Latitude - c2.Latitude, c1.Longitude - c2.Longitude);
        }

        public static Coordinate operator *(double scalar, Coordinate c)
        {
            return new Coordinate (scalar * c.Latitude, scalar * c.Longitude);
        }
    }
}
