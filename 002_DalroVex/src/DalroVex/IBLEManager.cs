/*
 * Bluetooth manager that adds permission and enable checks to scanning and turns advertisements
 * into profiles, stems and devices.
 */
using System.Threading.Tasks;

namespace DalroVex
{
    public interface IBLEManager : IDeviceScanner
    {
        Task Init();
        bool IsAllowed { get; }
        bool IsEnabled { get; }
        Task<bool> Enable();
        DeviceProfile ParseAdvertizement(object advertisement);
        IDeviceStem  GetDeviceStem(object advertisement);
        IDevice GetBleDevice(IDeviceStem stem);

    }
}
