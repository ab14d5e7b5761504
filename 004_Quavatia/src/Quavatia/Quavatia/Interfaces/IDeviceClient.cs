/*
 * Declares a device client with its connection, device, an asynchronously stored name, a
 * firmware-loading flag, and asynchronous start, stop and firmware update operations.
 */
using System.Threading.Tasks;
using Quavatia.ViewModels;
using DalroVex;

namespace Quavatia.Models.Devices
{
    public interface IDeviceClient
    {
        #region Properties

        Connection Connection { get; }

        IDevice Device { get; }

        StorageModelAsync<string> DeviceName { get; set; }

        bool IsLoadingFirmware { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// The progress tracker is optional and defaults to null, so callers may update without
        /// tracking.
        /// </summary>
        Task<bool> UpdateFirmware(ProgressTracker progressTracker = null);

        Task<bool> StartAsync();

        Task StopAsync();

        #endregion


    }
}
