/*
 * Holds the ScanResult of a discovered device and derives its key, name, kind and signal strength
 * from it on each access, so replacing the stored result changes all of them at once.
 */
using System;
using Android.Bluetooth.LE;

namespace DalroVex.Droid
{
    public class DeviceStem : IDeviceStem
    {
        #region Properties

        public DeviceStem(ScanResult result) => DiscoveredObj = result;

        /// <summary>
        /// Native discovered device object from ScanCallback
        /// </summary>
        public ScanResult DiscoveredObj { get; protected set; }

        /// <summary>
        /// Address is the Key to the device
        /// </summary>
        public string Key => DiscoveredObj?.Device?.Address;

        /// <summary>
        /// Empty string when there is no scan record or no name; RSSI, by contrast, is null only
        /// when there is no result.
        /// </summary>
        public string Name => DiscoveredObj?.ScanRecord?.DeviceName ?? "";

        public string Kind => DiscoveredObj?.Device?.BluetoothClass.ToString() ?? "";

        public int? RSSI => DiscoveredObj?.Rssi;

        public byte[] AdvertisementInfo { get; set; }

        #endregion

        public void Update(IDeviceStem obj)
        {
            // Both Update overloads replace only the stored scan result, leaving AdvertisementInfo
            // unchanged, and throw ArgumentException for any other implementation of the
            // interface.
            if (obj is not DeviceStem stem)
            {
                throw new ArgumentException("DEVICE STEM UPDATE FAILED: Update object is of wrong type");
            }
            DiscoveredObj = stem.DiscoveredObj;
        }

        public void Update(IDeviceStemUpdate obj)
        {
            if (obj is not DeviceStemUpdate stemUpdate)
            {
                throw new ArgumentException("DEVICE STEM UPDATE FAILED: Update object is of wrong type");
            }
            DiscoveredObj = stemUpdate.DiscoveredObj;
        }
    }
}
