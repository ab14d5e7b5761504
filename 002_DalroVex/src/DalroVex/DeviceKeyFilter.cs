/*
 * Passes a discovered device only when the manager's stem for it carries the key given at
 * construction.
 */
namespace DalroVex.Bluetooth
{
    public class DeviceKeyFilter : DeviceFilterBase
    {
        IBLEManager BleManager { get; }
        string Key { get; }

        protected override IDeviceStem TryGetStem(object obj)
        {
            var d = BleManager.GetDeviceStem(obj);
            
            // The key comparison is ordinal and case-sensitive.
            if (d != null && d.Key != Key) return null;
            return d;
        }

        public DeviceKeyFilter(IBLEManager bleManager, string key)
        {
            BleManager = bleManager;
            Key = key;
        }
    }
}
