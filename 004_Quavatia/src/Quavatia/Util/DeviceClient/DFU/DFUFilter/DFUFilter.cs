/*
 * Accepts only Bluetooth devices whose stem, as resolved by the BLE manager, has the name
 * "DfuTarg".
 */
using DalroVex;
using DalroVex.Bluetooth;


namespace Quavatia.Util
{
    public class DFUFilter : DeviceFilterBase
    {
        public DFUFilter(IBLEManager bleManager, 
                         DeviceProfile profile)
        {
            BleManager = bleManager;
            Profile = profile;
        }

        IBLEManager BleManager { get; }
        DeviceProfile Profile { get; }

        protected override IDeviceStem TryGetStem(object obj)
        {
            IDeviceStem stem = BleManager.GetDeviceStem(obj);

            // Rejects objects the manager can't resolve and every other name; the comparison is
            // ordinal and case-sensitive.
            if (stem == null || stem.Name != "DfuTarg")
                return null;

                if (stem != null)
                    return stem;
                else
                    return null;
        }
    }
}
