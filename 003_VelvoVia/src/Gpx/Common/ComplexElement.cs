/*
 * Base for GPX elements that serialize themselves; subclasses supply ToXElement and call
 * GetXElementOrNull for optional children.
 */
using System.Xml.Linq;

namespace Gpx
{
    public abstract class ComplexElement
    {
        protected static readonly XNamespace GpxNs = "http://www.topografix.com/GPX/1/1";

        protected static XNamespace ExtNs = XNamespace.None;
        protected static string Prefix;

        protected abstract XElement ToXElement(XName name);

        protected static XElement GetXElementOrNull(XName name, ComplexElement element)
        {
            return element == null ? null : element.ToXElement(name);
        }

        protected static XElement GetXElementOrNull(XName name, object element)
        {
            // Chosen by compile-time type for values that are not ComplexElement; null returns
            // null, which XElement skips as content, so absent optional children are omitted.
            return element == null ? null : new XElement(name, element);
        }
    }
}
