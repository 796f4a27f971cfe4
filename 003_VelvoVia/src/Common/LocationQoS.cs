namespace Common
{
    /// <summary>
    /// Accuracy and distance thresholds are in meters and time thresholds are in milliseconds. A
    /// location provider reads them to filter and throttle fixes.
    /// </summary>
    public class LocationQoS
    {
        /// <summary>
        /// The desired location accuracy, in meters.
        /// </summary>
        public float DesiredAccuracy { get; set; }
        /// <summary>
        /// Locations with a horizontal accuracy worse than this value will be discarded.
        /// </summary>
        public float WorstAccuracy { get; set; }
        /// <summary>
        /// The minimum distance, in meters, that a new location must be from the previous location in order to be accepted.
        /// </summary>
        public float MinimumDistance { get; set; }
        /// <summary>
        /// The minimum time in milliseconds between location updates from the device to listeners.
        /// </summary>
        public float BroadcastInterval { get; set; }
        /// <summary>
        /// How long are we willing to wait, in milliseconds, for a fix?
        /// </summary>
        public float MaximumAge { get; set; }
        /// <summary>
        /// How long are we willing to wait, in milliseconds, for the first fix?
        /// </summary>
        public float FirstMaximumAge { get; set; }
    }
}
