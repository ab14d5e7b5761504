// Stand-in for Mono.Android's Android.Bluetooth.BluetoothAdapter: the in-memory radio's adapter, switched on unless
// SwitchedOn is set off (as in the phone's settings); Enable switches it on.
namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        internal static BluetoothAdapter Instance { get; } = new BluetoothAdapter();

        private readonly LE.BluetoothLeScanner scanner = new LE.BluetoothLeScanner();

        private BluetoothAdapter()
        {
        }

        /// <summary>Bluetooth in the phone's settings: on, unless the user (or a test) switches it off.</summary>
        public static bool SwitchedOn { get; set; } = true;

        public bool IsEnabled => SwitchedOn;

        public LE.BluetoothLeScanner BluetoothLeScanner => IsEnabled ? scanner : null;

        public bool Enable() => SwitchedOn = true;
    }
}
