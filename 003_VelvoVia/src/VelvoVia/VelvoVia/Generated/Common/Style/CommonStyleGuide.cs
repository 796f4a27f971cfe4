/*
 * Holds shared map and color styling. MapPointStyle bundles a point's fill color and radius with
 * its stroke color and width. CommonStyleGuide exposes static icon names, route width and color,
 * marker alpha, default zoom and named colors for other code to read directly.
 */
using MvvmCross.Platform.UI;

namespace VelvoVia
{
    /// <summary>
    /// All four fields are readonly and set only in the constructor, so a style never changes once
    /// built and one instance can serve many points.
    /// </summary>
    public class MapPointStyle
    {
        public readonly MvxColor Color;
        public readonly float Radius;
        public readonly MvxColor StrokeColor;
        public readonly float StrokeWidth;

        public MapPointStyle (MvxColor Color, float Radius, MvxColor StrokeColor, float StrokeWidth)
        {
            this.Color = Color;
            this.Radius = Radius;
            this.StrokeColor = StrokeColor;
            this.StrokeWidth = StrokeWidth;
        }
    }

    /// <summary>
    /// These fields are static but not readonly, so an assignment at run time changes the value for
    /// every later reader.
    /// </summary>
    public static class CommonStyleGuide
    {
        public static string HeaderIconHamburger = "pager_white_left";
        public static string HeaderIconBack = "pager_white_left";

        public static float MapRouteWidth = 7.0f;
        public static MvxColor MapRouteColor = new MvxColor(4283058762);

        public static float MapMarkerReducedAlpha = 0.5f;
        public static float MapDefaultZoom = 17.0f;

        public static string MapRouteStartIcon = "startofmyroute";
        public static string MapRouteEndIcon = "endofmyroute";
        public static string MapMyLocationIcon = "my_position";

        public static MvxColor OrangeColor = new MvxColor (4294936395);
        public static MvxColor RedColor = new MvxColor (4292698704);
        public static MvxColor ParkingLotGrayColor = new MvxColor (4284900966);
        public static MvxColor ParkingLotGreenTextColor = new MvxColor (4278255360);
        public static MvxColor BlackColor = new MvxColor (4283058762);
        public static MvxColor DefaultColor = new MvxColor (4294967295);
        public static MvxColor BackgroundGreenColor = new MvxColor (4284673407);
        public static MvxColor FacebookBlueColor = new MvxColor (4282079640);
    }
}
