/*
 * Holds an email split into id and domain, read from and written to the element's id and domain
 * attributes.
 */
using System.Xml.Linq;

namespace Gpx
{
    public class Email : ComplexElement
    {
        public string Id { get; private set; }

        public string Domain { get; private set; }     

        public static explicit operator Email(XElement element)
        {
            // A null element yields null; missing attributes become null strings.
            return element == null ? null : new Email((string)element.Attribute("id"), (string)element.Attribute("domain"));
        }

        public Email(string id, string domain)
        {
            Id = id;
            Domain = domain;
        }

        protected sealed override XElement ToXElement(XName name)
        {
            return new XElement(name, new XAttribute("id", Id), new XAttribute("domain", Domain));
        }
    }
}
