/*
 * MvvmCross value converters that bind route and camera-radius data to views. They turn a weekday
 * set into a checkbox state or drawable name, format times, uppercase text, pick a drawable or
 * color for one segment of a three-part radius selector, and map empty strings to visibility.
 * ConverterHelper holds the day-name parsing and time formatting the route converters share.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using VelvoVia.ViewModel;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MvvmCross.Plugins.Color;
using MvvmCross.Plugins.Visibility;

namespace VelvoVia
{
    public class WeekDayRouteValueConverter : MvxValueConverter<HashSet<DayOfWeek>, bool>
    {
        #region implemented abstract members of MvxValueConverter

        /// <summary>
        /// The binding parameter is a day name such as "Friday"; the result is true when that day
        /// is in the route's set.
        /// </summary>
        protected override bool Convert(HashSet<DayOfWeek> value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            var dow = ConverterHelper.DOWFromString((string)parameter);
            return value.Contains(dow);
        }
        #endregion
    }

    public class WeekDayRouteDrawableValueConverter : MvxValueConverter<HashSet<DayOfWeek>, string>
    {
        #region implemented abstract members of MvxValueConverter

        protected override string Convert(HashSet<DayOfWeek> value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            var dow = ConverterHelper.DOWFromString((string)parameter);
            // Returns a drawable resource name: the active checkbox for a selected day, the plain
            // one otherwise.
            return value.Contains(dow) ? "checkbox_active" : "checkbox";
        }

        #endregion
    }

    public class UserRouteTimeIntervalValueConverter : MvxValueConverter<TimeSpan, string>
    {
        #region implemented abstract members of MvxValueConverter

        protected override string Convert(TimeSpan value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            // For example, 7h05m becomes "07:05".
            return ConverterHelper.TimeConvert(value);
        }

        #endregion
    }

    public class UppercaseValueConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            // ToUpper uses the current culture; null passes through as null.
            return (value != null) ? value.ToUpper() : null;
        }
    }

    public class SelectedDrawableAreaValueConverter : MvxValueConverter<CamerasRadius, string>
    {
        protected override string Convert(CamerasRadius value, Type targetType, object parameter, CultureInfo culture)
        {
            Common.Logger.Log(Common.LogLevel.Info, parameter.GetType().Name ?? "");
            // The parameter must be a boxed long giving the segment position: 0 is left, 1 is
            // middle and any other value is right. The segment matching the current radius gets
            // the white drawable and the others green; for Medium, parameter 1 gives
            // "white_rounded_middle" and 0 gives "green_rounded_left".
            if ((long)parameter == 0)
            {
                return value == CamerasRadius.Small ? "white_rounded_left" : "green_rounded_left";
            }
            else if ((long)parameter == 1)
            {
                return value == CamerasRadius.Medium ? "white_rounded_middle" : "green_rounded_middle";
            }

            return value == CamerasRadius.Large ? "white_rounded_right" : "green_rounded_right";
        }
    }

    public class SelectedColorAreaValueConverter : MvxColorValueConverter<CamerasRadius>
    {
        protected override MvvmCross.Platform.UI.MvxColor Convert(CamerasRadius value, object parameter, CultureInfo culture)
        {
            // Uses the same long position parameter as the drawable converter: the segment
            // matching the radius gets BackgroundGreenColor and the others DefaultColor.
            if ((long)parameter == 0)
            {
                return value == CamerasRadius.Small ? CommonStyleGuide.BackgroundGreenColor : CommonStyleGuide.DefaultColor;
            }
            else if ((long)parameter == 1)
            {
                return value == CamerasRadius.Medium ? CommonStyleGuide.BackgroundGreenColor : CommonStyleGuide.DefaultColor;
            }

            return value == CamerasRadius.Large ? CommonStyleGuide.BackgroundGreenColor : CommonStyleGuide.DefaultColor;
        }
    }

    public class StringEmptyVisibilityNegatedConverter : MvxBaseVisibilityValueConverter<string>
    {
        protected override MvvmCross.Platform.UI.MvxVisibility Convert(string value, object parameter, CultureInfo culture)
        {
            // Null or empty text collapses the view and any other text shows it.
            return String.IsNullOrEmpty(value) ? MvvmCross.Platform.UI.MvxVisibility.Collapsed : MvvmCross.Platform.UI.MvxVisibility.Visible;
        }
    }

    public class StringEmptyVisibilityConverter : MvxBaseVisibilityValueConverter<string>
    {
        protected override MvvmCross.Platform.UI.MvxVisibility Convert(string value, object parameter, CultureInfo culture)
        {
            // The inverse of the negated converter: the view is visible only while the text is
            // null or empty.
            return String.IsNullOrEmpty(value) ? MvvmCross.Platform.UI.MvxVisibility.Visible : MvvmCross.Platform.UI.MvxVisibility.Collapsed;
        }
    }

    public static class ConverterHelper
    {
        public static DayOfWeek DOWFromString(string dowstr)
        {
            DayOfWeek dow;
            // Enum.TryParse is case-sensitive here and also accepts numeric strings, so "3" gives
            // Wednesday. Null or unknown names fall back to Monday.
            return (Enum.TryParse<DayOfWeek>(dowstr, out dow)) ? dow : DayOfWeek.Monday;
        }

        public static string TimeConvert(TimeSpan ts)
        {
            // Only the Hours and Minutes components are used, so whole days are dropped: 1 day 2
            // hours gives "02:00".
            return String.Format("{0:D2}:{1:D2}", ts.Hours, ts.Minutes);
        }
    }
}
