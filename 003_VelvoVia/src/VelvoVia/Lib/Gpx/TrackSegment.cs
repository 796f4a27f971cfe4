/*
 * Converts a GPX trkseg element to and from a TrackSegment, which is a list of trkpt points plus
 * optional extensions. Each trkpt is parsed as a WayPoint with the track-point extension type.
 */
namespace Gpx
{
	using System.Collections.Generic;
	using System.Linq;

	using System.Xml.Linq;

	public class TrackSegment<TExtension, TTrackPointExtension> : ComplexElement
		where TExtension : Extension<TExtension>
		where TTrackPointExtension : Extension<TTrackPointExtension>
	{
		public TExtension Extensions { get; set; }

		public IEnumerable<WayPoint<TTrackPointExtension>> TrackPoints { get; set; }

		/// <summary>
		/// Null input gives null. Points are copied into a list, so an element with no trkpt yields
		/// an empty list rather than null.
		/// </summary>
		public static explicit operator TrackSegment<TExtension, TTrackPointExtension>(XElement element)
		{
		    if (element != null)
		    {
		        return new TrackSegment<TExtension, TTrackPointExtension>
		        {
		            TrackPoints =
		                element.Elements(GpxNs + "trkpt").Select(trkpt => (WayPoint<TTrackPointExtension>)trkpt).ToList(),
		            Extensions = Extension<TExtension>.FromXElement(element.Element(GpxNs + "extensions"))
		        };
		    }

		    return null;
		}

		/// <summary>
		/// Points are written before extensions, which is the GPX 1.1 order for trkseg.
		/// </summary>
		protected sealed override XElement ToXElement(XName name)
		{
			return
				new XElement(
					name,
					this.TrackPoints.Select(trkpt => GetXElementOrNull(GpxNs + "trkpt", trkpt)),
					GetXElementOrNull(GpxNs + "extensions", this.Extensions));
		}

		public TrackSegment()
		{
			this.TrackPoints = new WayPoint<TTrackPointExtension>[0];
		}
	}
}
