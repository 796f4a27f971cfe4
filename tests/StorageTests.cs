/*
 * Checks that TrackManager writes a recorded track as a GPX file, named by the track id, in the
 * device's Routes folder. A new TrackManager over the same FakeDevice must read it back with
 * position, altitude, course and time intact. The test then checks that deleting removes the file,
 * and that a GPX file with two segments and optional elements left out still loads as one track.
 * Last, it checks that the Gpx type reads a track, takes a name and writes it out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common;
using Xunit;

namespace VelvoVia.Tests
{
	public class StorageTests
	{
		[Fact]
		public async Task RecordedTrackIsSavedAsGpxAndLoadedOnTheNextStart()
		{
			var device = new FakeDevice();
			var start = new DateTime(2026, 3, 2, 8, 15, 0, DateTimeKind.Utc);
			var points = new List<Location>
			{
				new Location { Coordinate = new Coordinate(48.2082, 16.3738), Altitude = 170, Course = 90, Timestamp = start },
				new Location { Coordinate = new Coordinate(48.2100, 16.3800), Altitude = 172, Course = 45, Timestamp = start.AddMinutes(1) },
			};
			// RegisterAsync writes the file; the id given to Track, 7, names it 7.gpx.
			await new TrackManager(new StorageService(device)).RegisterAsync(new Track(points, 7));
			Assert.True(File.Exists(Path.Combine(device.DocumentsFolderPath, "VelvoVia", "Routes", "7.gpx")));

			// A second manager over the same device loads what the first one wrote, as the app
			// would on its next start.
			var manager = new TrackManager(new StorageService(device));
			var loaded = manager.GetTrackWithId(7);

			Assert.NotNull(loaded);
			Assert.Equal(2, loaded.Points.Count);
			// Coordinates are compared to six decimals, since they pass through GPX text.
			Assert.Equal(48.2100, loaded.End.Coordinate.Latitude, 6);
			Assert.Equal(16.3800, loaded.End.Coordinate.Longitude, 6);
			Assert.Equal(172, loaded.End.Altitude);
			Assert.Equal(45, loaded.End.Course);
			// Times are compared in UTC, as the loaded timestamp may come back in local time.
			Assert.Equal(start, loaded.Start.Timestamp.ToUniversalTime());

			await manager.DeleteTrackAsync(loaded);
			Assert.Null(manager.GetTrackWithId(7));
			Assert.Empty(Directory.GetFiles(Path.Combine(device.DocumentsFolderPath, "VelvoVia", "Routes")));

			// a paused recording: two segments; optional time, year, licence and extensions left out
			File.WriteAllText(Path.Combine(device.DocumentsFolderPath, "VelvoVia", "Routes", "8.gpx"), "<gpx xmlns=\"http://www.topografix.com/GPX/1/1\"><metadata><copyright author=\"me\"/><extensions/></metadata>"
				+ "<trk><trkseg><trkpt lat=\"48.2\" lon=\"16.3\"/></trkseg><trkseg><trkpt lat=\"48.3\" lon=\"16.4\"/><trkpt lat=\"48.4\" lon=\"16.5\"/></trkseg></trk></gpx>");
			// The points of both segments are joined into one track: 1 + 2 = 3.
			Assert.Equal(3, new TrackManager(new StorageService(device)).GetTrackWithId(8).Points.Count);
			// A track with no segments still reads; after it is named, the written output contains
			// the name.
			var gpx = Gpx.Gpx<Gpx.NoExtension, Gpx.NoExtension, Gpx.NoExtension, Gpx.NoExtension, Gpx.NoExtension, Gpx.NoExtension, Gpx.NoExtension, Gpx.NoExtension>.Read(new StringReader("<gpx xmlns=\"http://www.topografix.com/GPX/1/1\" creator=\"me\"><trk/></gpx>"));
			gpx.Tracks.Single().Name = "Work";
			var written = new StringWriter();
			gpx.Write(written);
			Assert.Contains("Work", written.ToString());
		}
	}
}
