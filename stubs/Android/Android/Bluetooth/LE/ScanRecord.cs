// Stand-in for Mono.Android's Android.Bluetooth.LE.ScanRecord: the parsed advertisement (local name and
// manufacturer-specific data keyed by company id).
namespace Android.Bluetooth.LE
{
    /// <summary>
    /// Real records also carry service UUIDs and raw bytes.
    /// </summary>
    public sealed class ScanRecord : Java.Lang.Object
    {
        internal ScanRecord(string deviceName, Util.SparseArray manufacturerSpecificData)
        {
            DeviceName = deviceName;
            ManufacturerSpecificData = manufacturerSpecificData;
        }

        public string DeviceName { get; }

        public Util.SparseArray ManufacturerSpecificData { get; }
    }
}
