/*
 * Reads and writes a device's configuration service over BLE and copies the results into a config
 * view model. InitClient looks up all nine characteristics from the service UUID. It then plugs
 * GetName and SetName into the view model's Name getter and setter, so the UI can read or rename
 * the device on demand. FetchData is a separate, explicit pull that fills the read-only fields. It
 * only does anything after InitClient, because until then every characteristic field is null and
 * each read is skipped.
 */
using DalroVex;
using DalroVex.Bluetooth;
using Quavatia.ViewModels;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Quavatia.Models.Devices.BLEClients
{
    public class BLEDeviceConfigClient : BLEClientBase
    {
        public override Guid ServiceUuid { get; set; } = System.Guid.Parse("add81400-f49e-11e9-802a-5aa538984bd8");

        /// <summary>
        /// Each UUID is the service UUID with characters 6–7 replaced by the two-digit hex index,
        /// so index 4 turns add81400-... into add81404-... and index 9 into add81409-....
        /// </summary>
        public Guid ModelNameUuid { get => GetGuidFromServiceByIndex(1); }
        public Guid SerialNumberUuid { get => GetGuidFromServiceByIndex(2); }
        public Guid FCodeUuid { get => GetGuidFromServiceByIndex(3); }
        public Guid DeviceNameUuid { get => GetGuidFromServiceByIndex(4); }
        public Guid FirmwareVersionUuid { get => GetGuidFromServiceByIndex(5); }
        public Guid HardwareVersionUuid { get => GetGuidFromServiceByIndex(6); }
        public Guid BootCountUuid { get => GetGuidFromServiceByIndex(7); }
        public Guid LowPowerUuid { get => GetGuidFromServiceByIndex(8); }
        public Guid SHDNUuid { get => GetGuidFromServiceByIndex(9); }

        public QEBoosterConfigViewModel ConfigViewModel { get; set; }

        protected AbstractBTCharacteristic ModelNameCharacteristic;
        protected AbstractBTCharacteristic SerialNumberCharacteristic;
        protected AbstractBTCharacteristic FCodeCharacteristic;
        protected AbstractBTCharacteristic DeviceNameCharacteristic;
        protected AbstractBTCharacteristic FirmwareVersionCharacteristic;
        protected AbstractBTCharacteristic HardwareVersionCharacteristic;
        protected AbstractBTCharacteristic BootCountCharacteristic;
        protected AbstractBTCharacteristic LowPowerCharacteristic;
        protected AbstractBTCharacteristic ShutDownCharacteristic;

        /// <summary>
        /// ConfigViewModel must be assigned before this runs, because its Name is dereferenced
        /// without a null check. A missing Device or characteristic leaves the matching field null,
        /// and every later read or write on that field is skipped.
        /// </summary>
        public override async Task<bool> InitClient()
        {
            ModelNameCharacteristic = Device?.GetCharacteristic(ServiceUuid, ModelNameUuid);
            SerialNumberCharacteristic = Device?.GetCharacteristic(ServiceUuid, SerialNumberUuid);
            FCodeCharacteristic = Device?.GetCharacteristic(ServiceUuid, FCodeUuid);
            DeviceNameCharacteristic = Device?.GetCharacteristic(ServiceUuid, DeviceNameUuid);
            FirmwareVersionCharacteristic = Device?.GetCharacteristic(ServiceUuid, FirmwareVersionUuid);
            HardwareVersionCharacteristic = Device?.GetCharacteristic(ServiceUuid, HardwareVersionUuid);
            BootCountCharacteristic = Device?.GetCharacteristic(ServiceUuid, BootCountUuid);
            LowPowerCharacteristic = Device?.GetCharacteristic(ServiceUuid, LowPowerUuid);
            ShutDownCharacteristic = Device?.GetCharacteristic(ServiceUuid, SHDNUuid);

            ConfigViewModel.Name.Setter = SetName;
            ConfigViewModel.Name.Getter = GetName;

            // This client does not override StartNotifications, so the base call just returns true
            // whether or not any characteristic was found.
            return await base.InitClient();
        }
        /// <summary>
        /// Returns null when the characteristic is absent or the read yields null; otherwise the
        /// raw bytes are decoded as ASCII.
        /// </summary>
        public async Task<string> GetName()
        {
            var encoding = Encoding.ASCII;
            var result = DeviceNameCharacteristic == null ? null : await DeviceNameCharacteristic.ReadValueAsync();
            return result == null ? null : encoding.GetString(result);
        }

        public async Task SetName(string name)
        {
            // Encoding.ASCII turns any character outside the ASCII range into '?', so such names
            // reach the device altered; with no characteristic the call does nothing.
            if (DeviceNameCharacteristic != null) await DeviceNameCharacteristic.WriteValueAsync(Encoding.ASCII.GetBytes(name));
        }

        /// <summary>
        /// Fetches data from the device
        /// </summary>
        public async Task FetchData()
        {
            // Reads run one after another, and each is skipped when its characteristic is missing
            // or returns null, which leaves the previous view-model value in place. Device name,
            // boot count, low-power and shutdown are not read here.
            if (ModelNameCharacteristic != null)
            {
                var bytes = await ModelNameCharacteristic.ReadValueAsync();
                if (bytes != null)
                {
                    ConfigViewModel.ModelName = Encoding.ASCII.GetString(bytes);
                }
            }

            if (SerialNumberCharacteristic != null)
            {
                byte[] bytes = await SerialNumberCharacteristic.ReadValueAsync();
                if(bytes != null)
                {
                    ConfigViewModel.SerialNumber = Encoding.ASCII.GetString(bytes);
                }
            }

            if (FCodeCharacteristic != null)
            {
                byte[] bytes = await FCodeCharacteristic.ReadValueAsync();
                if (bytes != null)
                {
                    ConfigViewModel.FCode = Encoding.ASCII.GetString(bytes);
                }
            }

            if (FirmwareVersionCharacteristic != null)
            {
                var bytes = await FirmwareVersionCharacteristic.ReadValueAsync();
                // A version is accepted only as exactly three bytes, one per component, so {2, 10,
                // 0} becomes "2.10.0"; any other length leaves the old value.
                if (bytes != null && bytes.Length == 3) ConfigViewModel.FirmwareVersion = bytes[0] + "." + bytes[1] + "." + bytes[2];
            }

            if (HardwareVersionCharacteristic != null)
            {
                var bytes = await HardwareVersionCharacteristic.ReadValueAsync();
                if (bytes != null && bytes.Length == 3) ConfigViewModel.HardwareVersion = bytes[0] + "." + bytes[1] + "." + bytes[2];
            }
        }
    }
}
