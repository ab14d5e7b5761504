/*
 * Declares a firmware client that holds a DFU firmware, a loading flag and a progress tracker, and
 * runs DFU asynchronously from a path string.
 */
using System.Threading.Tasks;
using Quavatia.Util;
using Quavatia.ViewModels;

namespace Quavatia.Models
{
    public interface IFirmwareClient
    {
        #region Properties

        bool IsLoadingFirmware { get; set; }

        DFUFirmware Firmware { get; set; }

        ProgressTracker UpdateProgress { get; set; }

        #endregion

        #region Methods

        Task<bool> RunDFU(string firmwarePath);

        #endregion
    }
}
