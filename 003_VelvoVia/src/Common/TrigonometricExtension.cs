/*
 * Degree/radian conversion and angle normalization used by the coordinate setters.
 */
using System;

namespace Common
{
    public static class TrigonometricExtension
    {
        public static double ToRadians (this double degrees)
        {
            return degrees * Math.PI / 180;
        }

        public static double ToDegrees (this double radians)
        {
            return radians * 180 / Math.PI;
        }

        public static double WrapTo360(this double degrees)
        {
            // C# % keeps the dividend's sign, so adding 360 first maps -90 to 270; 450 becomes 90.
            return (degrees % 360 + 360) % 360;
        }

        public static double WrapTo180(this double degrees)
        {
            var wrapTo360 = degrees.WrapTo360 ();
            // Result lies in [-180, 180): 190 becomes -170 and 180 becomes -180.
            return wrapTo360 < 180 ? wrapTo360 : wrapTo360 - 360;
        }

        public static double Reverse (this double degrees)
        {
            return (degrees.WrapTo360 () + 180) % 360;
        }
    }
}
