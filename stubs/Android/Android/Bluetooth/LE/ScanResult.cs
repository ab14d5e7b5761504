// Stand-in for Mono.Android's Android.Bluetooth.LE.ScanResult: one advertisement heard from a device.
namespace Android.Bluetooth.LE
{
    public sealed class ScanResult : Java.Lang.Object
    {
        internal ScanResult(BluetoothDevice device, ScanRecord scanRecord, int rssi)
        {
            Device = device;
            ScanRecord = scanRecord;
            Rssi = rssi;
        }

        public BluetoothDevice Device { get; }

        public ScanRecord ScanRecord { get; }

        public int Rssi { get; }
    }
}
