/*
 * Converts between GPX documents that carry no extension data and the Common Track model. Both
 * Read overloads parse with the generic Gpx reader and pass the result through FromGpx. FromTrack
 * builds a document holding one track with one segment. ToTrack reads back only the first track,
 * joining all of its segments.
 */
using System.IO;
using System.Linq;
using Common;
using Gpx;

namespace VelvoVia
{
    class VelvoViaGpx : Gpx<NoExtension, NoExtension, NoExtension, NoExtension, NoExtension, NoExtension, NoExtension, NoExtension>
    {
        private VelvoViaGpx() : base("VelvoVia")
        {
        }

        /// <summary>
        /// Moves the parsed document's five top-level properties onto a new VelvoViaGpx, so callers
        /// get this type instead of the generic base.
        /// </summary>
        static VelvoViaGpx FromGpx(Gpx<NoExtension, NoExtension, NoExtension, NoExtension, NoExtension, NoExtension, NoExtension, NoExtension> gpx)
        {
            return new VelvoViaGpx
            {
                Metadata = gpx.Metadata,
                WayPoints = gpx.WayPoints,
                Routes = gpx.Routes,
                Tracks = gpx.Tracks,
                Extensions = gpx.Extensions
            };
        }

        public static VelvoViaGpx Read(Stream stream)
        {
            return FromGpx(Gpx<NoExtension, NoExtension, NoExtension, NoExtension, NoExtension, NoExtension, NoExtension, NoExtension>.Read(stream));
        }

        public static VelvoViaGpx Read(StringReader stringReader)
        {
            return FromGpx(Gpx<NoExtension, NoExtension, NoExtension, NoExtension, NoExtension, NoExtension, NoExtension, NoExtension>.Read(stringReader));
        }

        public static VelvoViaGpx FromTrack(Track trackData)
        {
            var metadata = new Metadata<NoExtension>  {Description = "data."};

            // Select is lazy, so trackData.Points is read again each time the segment's
            // TrackPoints are enumerated.
            var trackPoints = trackData.Points.Select(p => new WayPoint<NoExtension>(p.Coordinate.Latitude, p.Coordinate.Longitude)
            {
                Elevation = p.Altitude,
                Timestamp = p.Timestamp,
                Bearing = p.Course,
                Extensions = null
            });

            var track = new Track<NoExtension, NoExtension, NoExtension>
            {
                Extensions = null,
                TrackSegments = new[] {new TrackSegment<NoExtension, NoExtension> {TrackPoints = trackPoints}}
            };

            return new VelvoViaGpx
            {
                Metadata = metadata,
                Tracks = new[] {track}
            };
        }

        /// <summary>
        /// trackId only labels the result and does not select a track; any tracks after the first
        /// are ignored.
        /// </summary>
        public Track ToTrack(int trackId)
        {
            if (!Tracks.Any())
                throw new InvalidDataException("GPX file doesn't contain any tracks.");

            var track = Tracks.First();
            // ReSharper disable once UnusedVariable
            var extensions = track.Extensions;
            // Segments that exist but are all empty pass this check and yield an empty Points
            // list.
            if (!track.TrackSegments.Any())
                throw new InvalidDataException("GPX track doesn't contain any segments.");
            // Segments are concatenated in order, so the boundaries between segments are lost.
            var trackPoints = track.TrackSegments.SelectMany(s => s.TrackPoints);
            // A missing elevation or bearing becomes 0, so a point without data cannot be told
            // apart from a real zero.
            return new Track(trackId)
            {
                Points = trackPoints.Select(p => new Common.Location
                {
                    Coordinate = new Coordinate(p.Location.Latitude, p.Location.Longitude),
                    Altitude = (float)(p.Elevation ?? 0),
                    Course = p.Bearing ?? 0,
                    Timestamp = p.Timestamp
                }).ToList()
            };
        }
    }
}
