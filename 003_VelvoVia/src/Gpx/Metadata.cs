using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Globalization;

namespace Gpx
{
    public class Metadata <TExtension> : ComplexElement where TExtension : Extension<TExtension>
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public Person Author { get; set; }

        public Copyright Copyright { get; set; }

        public IEnumerable<Link> Links { get; set; }

        public DateTime Time { get; set; }

        public string Keywords { get; set; }

        public Bounds Bounds { get; set; }

        public TExtension Extensions { get; set; }

        public static explicit operator Metadata<TExtension>(XElement element)
        {
            // Links is a deferred Select over the element, so it is re-read each time it is
            // enumerated. Time is parsed with RoundtripKind, so a value ending in Z yields a UTC
            // DateTime.
            return element == null
                ? null
                : new Metadata<TExtension>
                  {
                      Name = (string)element.Element(GpxNs + "name"),
                      Description = (string)element.Element(GpxNs + "desc"),
                      Author = (Person)element.Element(GpxNs + "author"),
                      Copyright = (Copyright)element.Element(GpxNs + "copyright"),
                      Links = element.Elements(GpxNs + "link").Select(link => (Link)link),
                      Time = (string) element.Element(GpxNs + "time") is string time ? DateTime.Parse(time, CultureInfo.InvariantCulture,
                                            DateTimeStyles.RoundtripKind) : DateTime.Now,
                      Keywords = (string)element.Element(GpxNs + "keywords"),
                      Bounds = (Bounds)element.Element(GpxNs + "bounds"),
                      Extensions = Extension<TExtension>.FromXElement(element.Element(GpxNs + "extensions"))
                  };
        }

        protected sealed override XElement ToXElement(XName name)
        {
            // Children are written in the sequence order the GPX schema declares. Time is written
            // as UTC in the round-trip "O" format ending in Z. Extensions go through the
            // ComplexElement overload, so NoExtension writes nothing.
            return new XElement(name,
                                GetXElementOrNull(GpxNs + "name", Name),
                                GetXElementOrNull(GpxNs + "desc", Description),
                                GetXElementOrNull(GpxNs + "author", Author),
                                GetXElementOrNull(GpxNs + "copyright", Copyright),
                                Links.Select(link => GetXElementOrNull(GpxNs + "link", link)),
                                GetXElementOrNull(GpxNs + "time", Time.ToUniversalTime().ToString("O", CultureInfo.InvariantCulture)),
                                GetXElementOrNull(GpxNs + "keywords", Keywords),
                                GetXElementOrNull(GpxNs + "bounds", Bounds),
                                GetXElementOrNull(GpxNs + "extensions", Extensions));
        }

        public Metadata()
        {
            // An empty Links array keeps ToXElement's Select from hitting null on new instances.
            Links = new Link[] {};
            Time = DateTime.Now;
        }
    }
}
