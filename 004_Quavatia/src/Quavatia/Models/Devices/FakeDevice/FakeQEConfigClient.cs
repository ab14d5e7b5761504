/*
 * Fills the shared QEBoosterConfigViewModel with fixed device details. It also redirects the view
 * model's name storage to a local in-memory value that starts at "QE System".
 */
using Quavatia.Util;
using Quavatia.ViewModels;
using System.Threading.Tasks;

namespace Quavatia.Models.Devices.FakeDevice
{
    class FakeQEConfigClient
    {
        public QEBoosterConfigViewModel ConfigViewModel { get; set; }
        readonly StorageModelSync<string> DeviceName = new StorageModelSync<string>("QE System", null);
        public Task FetchData()
        {
            // configure device name  to use setter and getter
            ConfigViewModel.Name.Setter = SetName;
            ConfigViewModel.Name.Getter = GetName;
            // Set device infos
            ConfigViewModel.ModelName = "QE B";
            ConfigViewModel.FCode = "F078828";
            ConfigViewModel.SerialNumber = "TEST";
            ConfigViewModel.HardwareVersion = "1.0.1";
            // The reported version depends on the flag's current value, so a device already marked
            // up to date reports "2.2.0" and any other reports "2.1.0".
            ConfigViewModel.FirmwareVersion = ConfigViewModel.IsFirmwareUptoDate ? "2.2.0" : "2.1.0";
            ConfigViewModel.IsConnected = true;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Name reads and writes go through the local DeviceName store, so a renamed device keeps
        /// its name only while this object lives.
        /// </summary>
        private async Task<string> GetName()
        {
            return await Task.FromResult(DeviceName.Value);
        }

        private Task SetName(string arg)
        {
            DeviceName.Value = arg;
            return Task.CompletedTask;
        }
    }
}
