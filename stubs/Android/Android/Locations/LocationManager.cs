// Stand-in for Mono.Android's Android.Locations.LocationManager: which location providers are switched on. The
// stand-in phone has its GPS switched on.
namespace Android.Locations
{
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        internal static LocationManager Instance { get; } = new LocationManager();

        private LocationManager()
        {
        }

        public bool IsProviderEnabled(string provider) => provider == GpsProvider;
    }
}
