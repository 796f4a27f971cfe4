/*
 * Checks how LocationHelper converts an Android fix into the core's Location, and how it bounds a
 * set of points.
 */
using System;
using Common;
using Common.Droid;
using Xunit;

namespace VelvoVia.Tests
{
	/// <summary>Rules of the Android half that run on the device stand-in without a screen.</summary>
	public class DroidTests
	{
		[Fact]
		public void TrackPointsComeFromTheDeviceAndBoundTheRoute()
		{
			var fix = new Android.Locations.Location("fused") { Latitude = 48.2, Longitude = 16.37, Time = 1000, Altitude = 170, Bearing = 90 };
			var point = LocationHelper.ToGpxLocation(fix);
			// Time is in milliseconds since the Unix epoch, so 1000 becomes 00:00:01 UTC on 1
			// January 1970.
			Assert.Equal(new DateTime(1970, 1, 1, 0, 0, 1, DateTimeKind.Utc), point.Timestamp);
			Assert.Equal(170, point.Altitude);
			Assert.Equal(90, point.Course);
			// The fix sets no accuracy, so the converted point has 0.
			Assert.Equal(0, point.HorizontalAccuracy);

			// The bounds are taken per axis. South 48.2 comes from the fix, west 16.30 and north
			// 48.25 from the second point, and east 16.40 from the third.
			var bounds = LocationHelper.GetBoundingBox(new[] { point, new Location { Coordinate = new Coordinate(48.25, 16.30) }, new Location { Coordinate = new Coordinate(48.22, 16.40) } });
			Assert.Equal(48.2, bounds.Southwest.Latitude, 6);
			Assert.Equal(16.30, bounds.Southwest.Longitude, 6);
			Assert.Equal(48.25, bounds.Northeast.Latitude, 6);
			Assert.Equal(16.40, bounds.Northeast.Longitude, 6);
		}
	}
}
