/*
 * Generic base for GPX extension payloads; NoExtension reads and writes nothing.
 */
using System.Xml.Linq;
using System.Runtime.CompilerServices;

namespace Gpx
{
    public abstract class Extension<TExtension> : ComplexElement
    {
        public static TExtension FromXElement(dynamic element)
        {
            // The dynamic cast is bound at run time, so it uses TExtension's explicit conversion
            // from XElement.
            return element == null ? default(TExtension) : (TExtension)element;
        }
    }

    public class NoExtension : Extension<NoExtension>
    {
        public static explicit operator NoExtension(XElement element)
        {
            return null;
        }

        protected override XElement ToXElement(XName name)
        {
            return null;
        }
    }
}
