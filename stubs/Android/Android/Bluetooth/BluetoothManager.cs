// Stand-in for Mono.Android's Android.Bluetooth.BluetoothManager: the system Bluetooth service, with the one adapter
// of the in-memory radio.
namespace Android.Bluetooth
{
    public sealed class BluetoothManager : Java.Lang.Object
    {
        internal static BluetoothManager Instance { get; } = new BluetoothManager();

        private BluetoothManager()
        {
        }

        public BluetoothAdapter Adapter => BluetoothAdapter.Instance;
    }
}
