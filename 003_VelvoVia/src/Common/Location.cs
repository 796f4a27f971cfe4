/*
 * Bundles a coordinate with altitude, course, accuracy, speed and timestamp, and compares two
 * fixes field by field within small tolerances.
 */
using System;

namespace Common
{
    public class Location : IEquatable<Location>
	{
        public Coordinate Coordinate { get; set; }

		public float Altitude { get; set; }

		public float Course { get; set; }

		public float HorizontalAccuracy { get; set; }

		public float Speed { get; set; }

		public DateTime Timestamp { get; set; }

        public bool Equals(Location other)
        {
            // Course differences are taken modulo 360, so 0 and 360 count as equal; timestamps
            // must be under 1 ms apart.
            return
                Coordinate.Equals (other.Coordinate) &&
                Math.Abs (Altitude - other.Altitude) < 1e-08 &&
                Math.Abs (Course - other.Course) % 360 < 1e-08 &&
                Math.Abs (HorizontalAccuracy - other.HorizontalAccuracy) < 1e-08 &&
                Math.Abs (Speed - other.Speed) < 1e-08 &&
                Math.Abs ((Timestamp - other.Timestamp).TotalMilliseconds) < 1;
        }
	}
}
