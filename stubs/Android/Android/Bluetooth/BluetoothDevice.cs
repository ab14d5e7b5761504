// Stand-in for Mono.Android's Android.Bluetooth.BluetoothDevice: a remote device of the in-memory radio, known by its
// address; ConnectGatt opens a GATT connection to the peripheral registered at that address.
namespace Android.Bluetooth
{
    public sealed class BluetoothDevice : Java.Lang.Object
    {
        // LE peripherals report no Classic class: "uncategorized" (0x1F00).
        private const int Uncategorized = 0x1F00;

        internal BluetoothDevice(string address) => Address = address;

        public string Address { get; }

        public BluetoothClass BluetoothClass => new BluetoothClass(Uncategorized);

        public BluetoothGatt ConnectGatt(Content.Context context, bool autoConnect, BluetoothGattCallback callback, BluetoothTransports transport)
        {
            if (callback == null)
            {
                return null;
            }
            var gatt = new BluetoothGatt(this, callback);
            gatt.Connect();
            return gatt;
        }

        public override bool Equals(object obj) => obj is BluetoothDevice other && other.Address == Address;

        public override int GetHashCode() => Address?.GetHashCode() ?? 0;

        public override string ToString() => Address;
    }
}
