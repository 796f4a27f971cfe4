/*
 * Converts a GPX trk element to and from a Track, which mirrors Route but holds trkseg segments
 * instead of points. Each segment is parsed by TrackSegment's own explicit operator, with the
 * segment and point extension types passed down.
 */
namespace Gpx
{
	using System.Collections.Generic;
	using System.Linq;

	using System.Xml.Linq;

	public class Track<TExtension, TTrackSegmentExtension, TTrackPointExtension> : ComplexElement
		where TExtension : Extension<TExtension>
		where TTrackSegmentExtension : Extension<TTrackSegmentExtension>
		where TTrackPointExtension : Extension<TTrackPointExtension>
	{
		public string Name { get; set; }

		public string Comment { get; set; }

		public string Description { get; set; }

		public string Source { get; set; }

		public IEnumerable<Link> Links { get; set; }

		public uint? Number { get; set; }

		public string Type { get; set; }

		public TExtension Extensions { get; set; }

		public IEnumerable<TrackSegment<TTrackSegmentExtension, TTrackPointExtension>> TrackSegments { get; set; }

		/// <summary>
		/// Returns null for a null element. Absent optional children give null properties. Links is
		/// left as a deferred query, while TrackSegments is copied into a list at conversion time.
		/// </summary>
		public static explicit operator Track<TExtension, TTrackSegmentExtension, TTrackPointExtension>(XElement element)
		{
			if (element != null)
			{
				return new Track<TExtension, TTrackSegmentExtension, TTrackPointExtension>
				{
					Name = (string)element.Element(GpxNs + "name"),
					Comment = (string)element.Element(GpxNs + "cmt"),
					Description = (string)element.Element(GpxNs + "desc"),
					Source = (string)element.Element(GpxNs + "src"),
					Links = element.Elements(GpxNs + "link").Select(link => (Link)link),
					Number = (uint?)element.Element(GpxNs + "number"),
					Type = (string)element.Element(GpxNs + "type"),
					Extensions = Extension<TExtension>.FromXElement(element.Element(GpxNs + "extensions")),
					TrackSegments = element.Elements(GpxNs + "trkseg").Select(trkseg => (TrackSegment<TTrackSegmentExtension, TTrackPointExtension>)trkseg).ToList()
				};
			}

			return null;
		}

		/// <summary>
		/// Segments are written last, after extensions, matching the GPX 1.1 order for trk. An
		/// empty TrackSegments yields a trk with no trkseg children.
		/// </summary>
		protected sealed override XElement ToXElement(XName name)
		{
			return
				new XElement(
					name,
					GetXElementOrNull(GpxNs + "name", this.Name),
					GetXElementOrNull(GpxNs + "cmt", this.Comment),
					GetXElementOrNull(GpxNs + "desc", this.Description),
					GetXElementOrNull(GpxNs + "src", this.Source),
					this.Links.Select(link => GetXElementOrNull(GpxNs + "link", link)),
					GetXElementOrNull(GpxNs + "number", this.Number),
					GetXElementOrNull(GpxNs + "type", this.Type),
					GetXElementOrNull(GpxNs + "extensions", this.Extensions),
					this.TrackSegments.Select(trkseg => GetXElementOrNull(GpxNs + "trkseg", trkseg)));
		}

		/// <summary>
		/// Links and TrackSegments start as empty arrays, so a track made in code can be written
		/// straight away.
		/// </summary>
		public Track()
		{
			this.Links = new Link[0];
			this.TrackSegments = new TrackSegment<TTrackSegmentExtension, TTrackPointExtension>[0];
		}
	}
}
