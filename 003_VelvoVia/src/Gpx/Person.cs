/*
 * Reads and writes a GPX person element with optional name, email and link children, each
 * delegated to its own type's cast or ToXElement.
 */
using System.Xml.Linq;

namespace Gpx
{
    public class Person : ComplexElement
    {
        public string Name { get; set; }

        public Email Email { get; set; }

        public Link Link { get; set; }

        public static explicit operator Person(XElement element)
        {
            // Absent children become null properties and are omitted again on write, so a
            // read-write round trip keeps the same set of children.
            return element == null
                ? null
                : new Person
                  {
                    Name = (string)element.Element(GpxNs + "name"),
                    Email = (Email)element.Element(GpxNs + "email"),
                    Link = (Link)element.Element(GpxNs + "link"),
                  };
        }

        protected sealed override XElement ToXElement(XName name)
        {
            return new XElement(name, 
                                GetXElementOrNull(GpxNs + "name", Name), 
                                GetXElementOrNull(GpxNs + "email", Email), 
                                GetXElementOrNull(GpxNs + "link", Link));
        }
    }
}
