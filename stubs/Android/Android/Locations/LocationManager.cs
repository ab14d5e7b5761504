// Stand-in for Mono.Android's Android.Locations.LocationManager: which location providers are switched on. The
// stand-in phone has its GPS switched on unless GpsSwitchedOn is set off (as in the phone's location settings).
namespace Android.Locations
{
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        internal static LocationManager Instance { get; } = new LocationManager();

        private LocationManager()
        {
        }

        /// <summary>The GPS in the phone's location settings: on, unless the user (or a test) switches it off.</summary>
        public static bool GpsSwitchedOn { get; set; } = true;

        public bool IsProviderEnabled(string provider) => provider == GpsProvider && GpsSwitchedOn;
    }
}
