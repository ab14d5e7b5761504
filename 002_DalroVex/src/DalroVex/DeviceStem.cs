/*
 * Describes a discovered, unconnected device; its advertisement bytes are settable so filters can
 * attach parsed data.
 */
using System.Net.NetworkInformation;

namespace DalroVex
{
    public interface IDeviceStem
    {
        string Key { get; }
        string Name { get; }
        string Kind { get; }
        byte[] AdvertisementInfo { get; set; }
        int? RSSI { get; }

        void Update(IDeviceStemUpdate obj);
        void Update(IDeviceStem obj);
    }

    public interface IDeviceStemUpdate
    {
        string Key { get; }
    }
}
