/*
 * Scans for devices, either against several filters or against one filter with an optional
 * timeout.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalroVex
{
    public interface IDeviceScanner
    {
        Task ScanAsync(IEnumerable<DeviceFilterBase> filters);
        Task ScanAsyncFor(DeviceFilterBase filter, int? timeout = null);
    }
}
