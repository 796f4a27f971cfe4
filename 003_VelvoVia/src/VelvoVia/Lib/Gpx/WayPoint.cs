/*
 * Converts GPX wpt, rtept and trkpt elements to and from a WayPoint. The caller chooses the
 * element name, so one class serves all three. Latitude and longitude are fixed at construction in
 * a Location, while the remaining fields are optional and settable.
 */
namespace Gpx
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;

	using Common;

	using System.Xml.Linq;

	public class WayPoint<TExtension> : ComplexElement where TExtension : Extension<TExtension>
	{
		private float? bearing;

		public Location Location { get; private set; }

		public double? Elevation { get; set; }

		public DateTime Timestamp { get; set; }

		/// <summary>
		/// The setter passes every non-null value through WrapTo360 as a double and stores the
		/// result as a float. Null is kept as null.
		/// </summary>
		public float? Bearing
		{
			get
			{
				return this.bearing;
			}
			set
			{
				this.bearing = (value != null) ? Convert.ToSingle(((double)value.Value).WrapTo360()) : value;
			}
		}

		public string Name { get; set; }

		public string Comment { get; set; }

		public string Description { get; set; }

		public string Source { get; set; }

		public IEnumerable<Link> Links { get; set; }

		public string SymbolName { get; set; }

		public string Type { get; set; }

		public TExtension Extensions { get; set; }

		/// <summary>
		/// The lat and lon attributes are required, because a missing attribute makes the double
		/// cast throw. The time element is parsed with the invariant culture and RoundtripKind, so
		/// a trailing Z gives a UTC value. With no time element, Timestamp stays default(DateTime).
		/// The magvar element feeds Bearing, so its setter wraps that value too.
		/// </summary>
		public static explicit operator WayPoint<TExtension>(XElement element)
		{
			if (element != null)
			{
				return new WayPoint<TExtension>((double)element.Attribute("lat"), (double)element.Attribute("lon"))
				{
					Elevation = (double?)element.Element(GpxNs + "ele"),
					Timestamp = (string)element.Element(GpxNs + "time") is string time ? DateTime.Parse(time, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) : default(DateTime),
					Bearing = (float?)element.Element(GpxNs + "magvar"),
					Name = (string)element.Element(GpxNs + "name"),
					Comment = (string)element.Element(GpxNs + "cmt"),
					Description = (string)element.Element(GpxNs + "desc"),
					Source = (string)element.Element(GpxNs + "src"),
					Links = element.Elements(GpxNs + "link").Select(link => (Link)link),
					SymbolName = (string)element.Element(GpxNs + "sym"),
					Type = (string)element.Element(GpxNs + "type"),
					Extensions = Extension<TExtension>.FromXElement(element.Element(GpxNs + "extensions")),
				};
			}

			return null;
		}

		/// <summary>
		/// Links starts empty so that ToXElement can enumerate it on a point built in code.
		/// </summary>
		public WayPoint(double latitude, double longitude)
		{
			this.Location = new Location(latitude, longitude);

			this.Links = new Link[0];
		}

		/// <summary>
		/// Timestamp is converted to UTC and formatted with the round-trip O pattern before being
		/// passed on. A value of unspecified kind is treated as local time by ToUniversalTime.
		/// </summary>
		protected sealed override XElement ToXElement(XName name)
		{
			return
				new XElement(
					name,
					new XAttribute("lat", this.Location.Latitude),
					new XAttribute("lon", this.Location.Longitude),
					GetXElementOrNull(GpxNs + "ele", this.Elevation),
					GetXElementOrNull(GpxNs + "time", this.Timestamp.ToUniversalTime().ToString("O", CultureInfo.InvariantCulture)),
					GetXElementOrNull(GpxNs + "magvar", this.Bearing),
					GetXElementOrNull(GpxNs + "name", this.Name),
					GetXElementOrNull(GpxNs + "cmt", this.Comment),
					GetXElementOrNull(GpxNs + "desc", this.Description),
					GetXElementOrNull(GpxNs + "src", this.Source),
					this.Links.Select(link => GetXElementOrNull(GpxNs + "link", link)),
					GetXElementOrNull(GpxNs + "sym", this.SymbolName),
					GetXElementOrNull(GpxNs + "type", this.Type),
					GetXElementOrNull(GpxNs + "extensions", this.Extensions));
		}
	}
}
