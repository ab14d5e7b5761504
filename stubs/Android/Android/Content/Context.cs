// Stand-in for Mono.Android's Android.Content.Context: the system services by name (the Bluetooth manager of the
// in-memory radio, the location manager).
namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string BluetoothService = "bluetooth";
        public const string LocationService = "location";

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case BluetoothService:
                    return Bluetooth.BluetoothManager.Instance;
                case LocationService:
                    return Locations.LocationManager.Instance;
                // Every other name gives null here, even one Android provides.
                default:
                    return null;
            }
        }
    }
}
