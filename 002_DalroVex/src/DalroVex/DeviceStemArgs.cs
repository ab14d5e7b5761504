/*
 * Event arguments carrying either a discovered stem or an update to one.
 */
using System;

namespace DalroVex
{
    public class DeviceStemArgs : EventArgs
    {
        public IDeviceStem Stem { get; set; }
    }

    public class DeviceStemUpdateArgs : EventArgs
    {
        public IDeviceStemUpdate StemUpdate { get; set; }
    }
}
