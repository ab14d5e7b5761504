/*
 * Passes only advertisements whose parsed manufacturer and model bytes match the profile, then
 * copies the parsed info bytes onto the stem.
 */
using System;
using System.Linq;

namespace DalroVex
{
    public class DeviceProfileFilter : DeviceFilterBase
    {
        IBLEManager BleManager { get; }
        DeviceProfile Profile { get; }

        protected override IDeviceStem TryGetStem(object obj)
        {
            var rec = BleManager.ParseAdvertizement(obj);
            if (Profile.ManufacturerID != rec.ManufacturerID) return null;
            // Model bytes must match element by element and in length; a null on either side
            // throws.
            if (!Profile.DeviceModelID.SequenceEqual(rec.DeviceModelID)) return null;
            
            var stem = BleManager.GetDeviceStem(obj);
            stem.AdvertisementInfo = rec.Info;
            return stem;

        }

        public DeviceProfileFilter(IBLEManager bleManager, DeviceProfile profile)
        {
            BleManager = bleManager;
            Profile = profile;
        }
    }
}
