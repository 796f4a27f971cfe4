/*
 * Holds a GPX bounding box as south-west and north-east corners and converts it to and from an
 * element carrying minlat, minlon, maxlat and maxlon attributes.
 */
using System.Xml.Linq;

namespace Gpx
{
    public class Bounds : ComplexElement
    {
        public Location SwCorner { get; set; }

        public Location NeCorner { get; set; }

        public static explicit operator Bounds(XElement element)
        {
            // A null element yields null bounds; each attribute is cast to double, which fails
            // when one is missing, and the corner setters wrap the values into range.
            return element == null 
                ? null 
                : new Bounds 
                  { 
                    SwCorner = new Location 
                      { 
                        Latitude = (double) element.Attribute("minlat"), 
                        Longitude = (double) element.Attribute("minlon")
                      },
                    NeCorner = new Location
                      {
                        Latitude = (double) element.Attribute("maxlat"),
                        Longitude = (double) element.Attribute("maxlon")
                      }
                 };
        }

        protected sealed override XElement ToXElement (XName name)
        {
            return new XElement(name, 
                new XAttribute("minlat", SwCorner.Latitude),
                new XAttribute("minlon", SwCorner.Longitude),
                new XAttribute("maxlat", NeCorner.Latitude),
                new XAttribute("maxlon", NeCorner.Longitude));
        }
    }
}
