using System;
using System.Globalization;
using System.Xml.Linq;

namespace Gpx
{
    public class Copyright : ComplexElement
    {
        public string Author { get; private set; }

        public DateTime Year { get; set; }

        public Uri License { get; set; }

        public static explicit operator Copyright(XElement element)
        {
            // A missing year defaults to the current time and a missing license to null. A year
            // such as "2015" is parsed as UTC midnight on 1 January and converted to local time,
            // so ToXElement's ToUniversalTime writes "2015" back.
            return element == null
                ? null
                : new Copyright((string)element.Attribute("author"))
                  {
                      Year = (string)element.Element(GpxNs + "year") is string year ? DateTime.ParseExact(year, "yyyy", null, DateTimeStyles.AssumeUniversal) : DateTime.Now,
                      License = (string)element.Element(GpxNs + "license") is string license ? new Uri(license) : null
                  };
        }

        public Copyright(string author)
        {
            Author = author;
            // Year defaults to now until a caller or the cast sets it.
            Year = DateTime.Now;
        }

        protected sealed override XElement ToXElement(XName name)
        {
            return new XElement(name,
                                new XAttribute("author", Author),
                                GetXElementOrNull(GpxNs + "year", Year.ToUniversalTime().ToString("yyyy")),
                                GetXElementOrNull(GpxNs + "license", License));
        }
    }
}
