/*
 * Reads and writes a GPX link: the href attribute as a Uri, with optional text and type children
 * mapped to Text and MimeType.
 */
using System;
using System.Xml.Linq;

namespace Gpx
{
    public class Link : ComplexElement
    {
        public Uri Uri { get; private set; }

        public string Text { get; set; }

        public string MimeType { get; set; }

        public static explicit operator Link(XElement element)
        {
            // href is required: a missing attribute gives a null string, which the Uri constructor
            // rejects.
            return element == null 
                ? null 
                : new Link(new Uri((string)element.Attribute("href")))
                  { 
                    Text = (string)element.Element(GpxNs + "text"),
                    MimeType = (string)element.Element(GpxNs + "type")
                  };
        }

        public Link(Uri uri)
        {
            Uri = uri;
        }

        protected sealed override XElement ToXElement(XName name)
        {
            // Null Text or MimeType produces no child element.
            return new XElement(name,
                                new XAttribute("href", Uri.ToString()),
                                GetXElementOrNull(GpxNs + "text", Text),
                                GetXElementOrNull(GpxNs + "type", MimeType));
        }
    }
}
