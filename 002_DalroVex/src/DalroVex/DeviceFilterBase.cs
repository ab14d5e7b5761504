/*
 * Base for scan filters: the subclass turns each raw discovery object into a stem, and
 * DiscoveredDevice fires only for non-null stems.
 */
using System;

namespace DalroVex
{
    public abstract class DeviceFilterBase
    {
        public event EventHandler<DeviceStemArgs> DiscoveredDevice;

        protected abstract IDeviceStem TryGetStem(object obj);

        public void OnDiscoveredDevice(object deviceInfo)
        {
            var d = TryGetStem(deviceInfo);
            if (d!=null)
                DiscoveredDevice?.Invoke(this, new DeviceStemArgs() { Stem = d });
        }
    }
}
