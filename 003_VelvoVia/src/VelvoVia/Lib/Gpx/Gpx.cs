/*
 * Reads and builds the root of a GPX 1.1 document as a tree of generic element classes, with one
 * type parameter per extension slot so callers choose how each level's extensions are parsed. Read
 * loads the XML and hands it to the explicit XElement operator, which casts each metadata, wpt,
 * rte and trk child through that class's own operator. Write goes the other way: ToXElement builds
 * the gpx root, and each child builds its own subtree through GetXElementOrNull.
 */
namespace Gpx
{
	using System.Collections.Generic;
	using System.Linq;

	using System.IO;
	using System.Xml.Linq;

	public class Gpx<TExtension, TMetadataExtension, TWayPointExtension, TRouteExtension, TRoutePointExtension,
					 TTrackExtension, TTrackSegmentExtension, TTrackPointExtension> : ComplexElement
		where TExtension : Extension<TExtension>
		where TMetadataExtension : Extension<TMetadataExtension>
		where TWayPointExtension : Extension<TWayPointExtension>
		where TRouteExtension : Extension<TRouteExtension>
		where TRoutePointExtension : Extension<TRoutePointExtension>
		where TTrackExtension : Extension<TTrackExtension>
		where TTrackSegmentExtension : Extension<TTrackSegmentExtension>
		where TTrackPointExtension : Extension<TTrackPointExtension>
	{
		/// <summary>
		/// This value is always written as the version attribute, and reading does not check it.
		/// </summary>
		private const string version = "1.1";

		public string Creator { get; private set; }

		public Metadata<TMetadataExtension> Metadata { get; set; }

		public TExtension Extensions { get; set; }

        public IEnumerable<WayPoint<TWayPointExtension>> WayPoints { get; set; }

		public IEnumerable<Route<TRouteExtension, TRoutePointExtension>> Routes { get; set; }

        public IEnumerable<Track<TTrackExtension, TTrackSegmentExtension, TTrackPointExtension>> Tracks { get; set; }

		/// <summary>
		/// Returns null for a null element. The child lists are materialised with ToList, so the
		/// result no longer re-queries the source XML. The root's own name is not checked, so any
		/// loaded element is accepted, and only children named in GpxNs are picked up.
		/// </summary>
		public static explicit operator Gpx<TExtension, TMetadataExtension, TWayPointExtension, TRouteExtension,
											TRoutePointExtension, TTrackExtension, TTrackSegmentExtension,
											TTrackPointExtension>(XElement element)
		{
            if (element != null)
            {
                return new Gpx<TExtension, TMetadataExtension, TWayPointExtension, TRouteExtension,
                               TRoutePointExtension, TTrackExtension, TTrackSegmentExtension, TTrackPointExtension>(
                                  (string) element.Attribute("creator"))
                {
                    Metadata = (Metadata<TMetadataExtension>) element.Element(GpxNs + "metadata"),
                    WayPoints =
                        element.Elements(GpxNs + "wpt")
                               .Select(wpt => (WayPoint<TWayPointExtension>) wpt).ToList(),
                    Routes =
                        element.Elements(GpxNs + "rte")
                               .Select(rt => (Route<TRouteExtension, TRoutePointExtension>) rt).ToList(),
                    Tracks = element.Elements(GpxNs + "trk")
                                    .Select(
                                        trk =>
                                        (Track
                                            <TTrackExtension, TTrackSegmentExtension, TTrackPointExtension>) trk).ToList(),
                    Extensions = Extension<TExtension>.FromXElement(element.Element(GpxNs + "extensions"))
                };
            }

            return null;
		}

		/// <summary>
		/// Starts with empty arrays so that ToXElement can enumerate all three lists on a newly
		/// built document without null checks.
		/// </summary>
		public Gpx(string creator)
		{
			this.Creator = creator;
            this.WayPoints = new WayPoint<TWayPointExtension>[0];
			this.Routes = new Route<TRouteExtension, TRoutePointExtension>[0];
			this.Tracks = new Track<TTrackExtension, TTrackSegmentExtension, TTrackPointExtension>[0];
		}

		/// <summary>
		/// Children follow the GPX 1.1 order: metadata, wpt, rte, trk, extensions. The prefixed
		/// namespace declaration is added only when both ExtNs and Prefix are set. XElement skips
		/// null content and flattens the Select sequences into child elements, so absent parts
		/// simply leave no element.
		/// </summary>
		protected sealed override XElement ToXElement(XName name)
		{
			return
				new XElement(
					name,
					new XAttribute("xmlns", GpxNs),
					(ExtNs != XNamespace.None && Prefix != null) ? new XAttribute(XNamespace.Xmlns + Prefix, ExtNs) : null,
					new XAttribute("version", version),
					new XAttribute("creator", this.Creator),
					GetXElementOrNull(GpxNs + "metadata", this.Metadata),
                    this.WayPoints.Select(wpt => GetXElementOrNull(GpxNs + "wpt", wpt)),
					this.Routes.Select(rt => GetXElementOrNull(GpxNs + "rte", rt)),
					this.Tracks.Select(trk => GetXElementOrNull(GpxNs + "trk", trk)),
					GetXElementOrNull(GpxNs + "extensions", this.Extensions));
		}

		/// <summary>
		/// The whole stream is loaded into an XElement before conversion, so malformed XML throws
		/// from XElement.Load before any GPX object is built.
		/// </summary>
		public static Gpx<TExtension, TMetadataExtension, TWayPointExtension, TRouteExtension, TRoutePointExtension,
						  TTrackExtension, TTrackSegmentExtension, TTrackPointExtension> Read(Stream stream)
		{
			return (Gpx<TExtension, TMetadataExtension, TWayPointExtension, TRouteExtension, TRoutePointExtension,
						TTrackExtension, TTrackSegmentExtension, TTrackPointExtension>)XElement.Load(stream);
		}

		public static Gpx<TExtension, TMetadataExtension, TWayPointExtension, TRouteExtension, TRoutePointExtension,
						  TTrackExtension, TTrackSegmentExtension, TTrackPointExtension> Read(StringReader stringReader)
		{
			return (Gpx<TExtension, TMetadataExtension, TWayPointExtension, TRouteExtension, TRoutePointExtension,
						TTrackExtension, TTrackSegmentExtension, TTrackPointExtension>)XElement.Load(stringReader);
		}

		/// <summary>
		/// The root is named gpx in GpxNs. XElement.Save writes to the stream but leaves it open
		/// for the caller.
		/// </summary>
		public void Write(Stream stream)
		{
			this.ToXElement(GpxNs + "gpx").Save(stream);
		}

		public void Write(StringWriter stringWriter)
		{
			this.ToXElement(GpxNs + "gpx").Save(stringWriter);
		}
	}
}
