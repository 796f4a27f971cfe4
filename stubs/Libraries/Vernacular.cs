// Stand-in for Vernacular (localization catalog): not served. Texts are returned untranslated,
// as Vernacular does for the default language.
using System;
using System.Globalization;

namespace Vernacular
{
	public static class Catalog
	{
		public static string GetString(string message, string comment = null)
		{
			return message;
		}

		public static string Format(string format, params object[] args)
		{
			return String.Format(CultureInfo.CurrentCulture, format, args);
		}
	}
}
