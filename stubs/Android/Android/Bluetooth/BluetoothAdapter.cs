// Stand-in for Mono.Android's Android.Bluetooth.BluetoothAdapter: the in-memory radio's adapter, always switched on.
namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        internal static BluetoothAdapter Instance { get; } = new BluetoothAdapter();

        private readonly LE.BluetoothLeScanner scanner = new LE.BluetoothLeScanner();

        private BluetoothAdapter()
        {
        }

        public bool IsEnabled => true;

        public LE.BluetoothLeScanner BluetoothLeScanner => IsEnabled ? scanner : null;

        public bool Enable() => true;
    }
}
