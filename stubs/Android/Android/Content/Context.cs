// Stand-in for Mono.Android's Android.Content.Context: the system services by name (the Bluetooth manager of the
// in-memory radio).
namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string BluetoothService = "bluetooth";

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case BluetoothService:
                    return Bluetooth.BluetoothManager.Instance;
                default:
                    return null;
            }
        }
    }
}
