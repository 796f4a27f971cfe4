/*
 * Reports the device's default Java locale through ILocale.
 */
using System;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid;
using VelvoVia;
using Java.Util;

namespace VelvoVia.Droid
{
    [MvvmDroidLazySingletonWithInterface]
    public class Locale : ILocale
    {
        public Locale()
        {
        }

        public string GetCurrent()
        {
            Java.Util.Locale locale = Java.Util.Locale.Default;
            // Java writes locales with underscores, as in en_US; replacing each underscore turns
            // that into en-US.
            return locale.ToString().Replace("_", "-");
        }
    }
}
