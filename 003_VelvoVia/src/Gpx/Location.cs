/*
 * Value-type latitude/longitude pair whose setters fold latitude into [-90, 90] and wrap longitude
 * into [-180, 180).
 */
using Common;

namespace Gpx
{
    public struct Location
    {
        public double Latitude
        {
			get
            {
				return latitude;
			}

			set
            {
				var v = value.WrapTo360();
				if (v > 270) {
					latitude = v - 360;
				}
                else if (v > 90) {
					latitude = 180 - v;
				}
                else {
					latitude = v;
				}
			}
        }

        public double Longitude
        {
            get
            {
				return longitude;
			}

			set
            {
				longitude = value.WrapTo180 ();
			}
        }

		double latitude;
		double longitude;

		public Location (double latitude, double longitude)
		{
			// A struct constructor must assign every field before calling its own property
			// setters, hence the zeroing first.
			this.latitude = this.longitude = 0;
			Latitude = latitude;
			Longitude = longitude;
		}
    }
}
