/*
 * Reads and writes device configuration over a BLE service and copies the results into device-info
 * view models. InitClient resolves the characteristics but requires only the name one. Single
 * values such as name, network ID and model are plain ASCII. When the client is aggregating, a
 * read-all handshake must finish before reading, and per-device values then arrive packed back to
 * back in one read, split into fixed-size chunks in view-model list order. FetchDataAsync fills
 * the first view model with shared fields, then walks the whole list for serial, hardware and
 * firmware versions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DalroVex.Bluetooth;
using Quavatia.ViewModels;
using Xamarin.Essentials;

namespace Quavatia.Models.Devices.BLEClients
{
    class DeviceConfigurationClient : BLEClientBase
    {
        /// <summary>
        /// Byte width of one entry in the packed aggregated reads: 4 for names, 13 for serial
        /// numbers, and 3 for both firmware and hardware versions.
        /// </summary>
        private const int NameByteLength = 4;
        private const int SerialNumberByteLength = 13;
        private const int FirmwareVersionByteLength = 3;

        protected AbstractBTCharacteristic NameCharacteristic;
        protected AbstractBTCharacteristic ModelIDCharacteristic;
        protected AbstractBTCharacteristic NetworkIDCharacteristic;
        protected AbstractBTCharacteristic SerialNumberCharacteristic;
        protected AbstractBTCharacteristic FCodeCharacteristic;
        protected AbstractBTCharacteristic FirmwareVersionCharacteristic;
        protected AbstractBTCharacteristic PCACharacteristic;
        protected AbstractBTCharacteristic PCArevCharacteristic;
        protected AbstractBTCharacteristic FactoryResetCharacteristic;
        protected AbstractBTCharacteristic RebootDeviceCharacteristic;
        protected AbstractBTCharacteristic ReadAllCharacteristic;

        public override Guid ServiceUuid { get; set; } = Guid.Parse("21041400-63f9-4bf6-afa9-95eb6f5210a1");
        public Guid NameCharacteristicUuid => GetGuidFromServiceByIndex(2);
        public Guid ModelIDCharacteristicUuid => GetGuidFromServiceByIndex(3);
        public Guid NetworkIDCharacteristicUuid => GetGuidFromServiceByIndex(4);
        public Guid SerialNumberCharacteristicUuid => GetGuidFromServiceByIndex(5);
        public Guid FCodeCharacteristicUuid => GetGuidFromServiceByIndex(6);
        public Guid FirmwareVersionCharacteristicUuid => GetGuidFromServiceByIndex(7);
        public Guid PCACharacteristicUuid => GetGuidFromServiceByIndex(8);
        public Guid PCBCharacteristicUuid { get; set; }
        public Guid PCArevCharacteristicUuid => GetGuidFromServiceByIndex(10);
        public Guid BootCountCharacteristicUuid { get; set; }
        public Guid FactoryResetCharacteristicUuid => GetGuidFromServiceByIndex(12);
        public Guid CandyCharacteristicUuid => GetGuidFromServiceByIndex(13);
        public Guid RebootDeviceCharacteristicUuid => GetGuidFromServiceByIndex(14);
        public Guid ReadAllCharacteristicUuid => GetGuidFromServiceByIndex(15);
        

        /// <summary>
        /// The first view model receives the fields that are read once for all devices.
        /// </summary>
        public StandAloneDeviceInfoViewModel ConfigViewModel => DeviceConfigViewModels?.FirstOrDefault();
        public Func<IEnumerable<StandAloneDeviceInfoViewModel>> GetDeviceConfigViewModels { get; set; }
        /// <summary>
        /// Invokes the delegate on every access without a null check. GetDeviceConfigViewModels
        /// must therefore be set before any method that uses the list, and each access may yield a
        /// different sequence.
        /// </summary>
        private IEnumerable<StandAloneDeviceInfoViewModel> DeviceConfigViewModels => GetDeviceConfigViewModels();
        /// <summary>
        /// ReadAllCmd is written to start the read-all, and the device reporting ReadAllFinished on
        /// the same characteristic ends the wait.
        /// </summary>
        readonly byte[] ReadAllCmd = new byte[] { 0x00, 0xFF };
        readonly byte[] ReadAllFinished = new byte[] { 0x00, 0xFE };


        public override async Task<bool> InitClient()
        {
            NameCharacteristic = Device?.GetCharacteristic(ServiceUuid, NameCharacteristicUuid);
            ModelIDCharacteristic = Device?.GetCharacteristic(ServiceUuid, ModelIDCharacteristicUuid);
            NetworkIDCharacteristic = Device?.GetCharacteristic(ServiceUuid, NetworkIDCharacteristicUuid);
            SerialNumberCharacteristic = Device?.GetCharacteristic(ServiceUuid, SerialNumberCharacteristicUuid);
            FCodeCharacteristic = Device?.GetCharacteristic(ServiceUuid, FCodeCharacteristicUuid);
            FirmwareVersionCharacteristic = Device?.GetCharacteristic(ServiceUuid, FirmwareVersionCharacteristicUuid);
            PCACharacteristic = Device?.GetCharacteristic(ServiceUuid, PCACharacteristicUuid);
            PCArevCharacteristic = Device?.GetCharacteristic(ServiceUuid, PCArevCharacteristicUuid);
            FactoryResetCharacteristic = Device?.GetCharacteristic(ServiceUuid, FactoryResetCharacteristicUuid);
            RebootDeviceCharacteristic = Device?.GetCharacteristic(ServiceUuid, RebootDeviceCharacteristicUuid);
            ReadAllCharacteristic = Device?.GetCharacteristic(ServiceUuid, ReadAllCharacteristicUuid);

            // Only the name characteristic is required; each method checks the other
            // characteristics it uses.
            if (NameCharacteristic == null)
            {
                return false;
            }

            return await base.InitClient();
        }

        /// <summary>
        /// Returns an empty string when the name characteristic is missing; otherwise the raw bytes
        /// are decoded as ASCII with any padding kept.
        /// </summary>
        public async Task<string> GetName()
        {
            if (NameCharacteristic != null)
            {
                var encoder = Encoding.ASCII;
                var bytes = await NameCharacteristic?.ReadValueAsync();
                return encoder.GetString(bytes);
            }
            return "";
        }

        /// <summary>
        /// Encoding.ASCII replaces every non-ASCII character with '?' before the write.
        /// </summary>
        public async Task<bool> SetName(string name)
        {
            if (NameCharacteristic != null)
            {
                return await NameCharacteristic?.WriteValueAsync(Encoding.ASCII.GetBytes(name));
            }
            return false;
        }

        public async Task<bool> WriteNetworkID(string networkID)
        {
            if (NetworkIDCharacteristic != null)
            {
                return await NetworkIDCharacteristic?.WriteValueAsync(Encoding.ASCII.GetBytes(networkID));
            }
            return false;
        }

        /// <summary>
        /// When the device has no factory-reset characteristic, nothing is written and the result
        /// stays true.
        /// </summary>
        public async Task<bool> DeviceFactoryReset()
        {
            bool result = true;

            if (FactoryResetCharacteristic != null)
            {
                result = await FactoryResetCharacteristic?
                    .WriteValueAsync(new byte[] {0x01});
            }
            return result;
        }

        /// <summary>
        /// Returns an empty list unless the client is aggregating, the handshake finishes and the
        /// name characteristic exists.
        /// </summary>
        public async Task<IList<string>> GetAggregatedNames()
        {
            var output = new List<string>();
            if (IsAggregating && await SendReadAllAndWait())
            {
                if (NameCharacteristic != null)
                {
                    var names = await NameCharacteristic.ReadValueAsync();

                    var reader = BTNotification.GetReader(names);
                    // Splits the blob into 4-byte names until the stream ends; ReadBytes returns
                    // fewer bytes for a short tail instead of throwing. Only byte values 1 to 126
                    // are kept, which drops NUL padding, then whitespace is trimmed, so 41 42 00
                    // 00 yields "AB".
                    while (reader.BaseStream.Position != reader.BaseStream.Length)
                    {
                        var read = reader.ReadBytes(NameByteLength);
                        var name = Encoding.ASCII.GetString(read.Where(x => 0 < x && x < Math.Pow(2, 7) - 1).ToArray()).Trim();
                        output.Add(name);
                    }
                }
            }

            return output;
        }

        public async Task<bool> FetchDataAsync()
        {
            // Without aggregation the handshake is skipped entirely; with it, a failed or
            // timed-out handshake ends the fetch with false.
            if(IsAggregating && !(await SendReadAllAndWait()))
            {
                return false;
            }

            // Network ID, model name and F-code go only to the first view model. A missing
            // characteristic or a null read leaves that field unchanged.
            if (ConfigViewModel == null)
            {
                return false;
            }

            if (NetworkIDCharacteristic != null)
            {
                var bytes = await NetworkIDCharacteristic.ReadValueAsync();
                if (bytes != null)
                {
                    ConfigViewModel.NetworkID = Encoding.ASCII.GetString(bytes);
                }
            }

            if (ModelIDCharacteristic != null)
            {
                var bytes = await ModelIDCharacteristic.ReadValueAsync();
                if (bytes != null)
                {
                    ConfigViewModel.ModelName = Encoding.ASCII.GetString(bytes);
                }
            }

            if(FCodeCharacteristic != null)
            {
                var bytes = await FCodeCharacteristic.ReadValueAsync();
                if (bytes != null)
                {
                    ConfigViewModel.FCode = Encoding.ASCII.GetString(bytes);
                }
            }

            // The shared fields are already stored at this point, so an empty list still counts as
            // success.
            if(DeviceConfigViewModels == null || DeviceConfigViewModels.Count() == 0)
            {
                return true;
            }

            bool fetchOK = true;

            if (SerialNumberCharacteristic != null)
            {
                var serBytes = await SerialNumberCharacteristic.ReadValueAsync();
                var reader = BTNotification.GetReader(serBytes);
                // Each non-null view model takes the next 13 bytes in list order. Null view models
                // are skipped without consuming bytes, while disconnected ones consume their chunk
                // but are not updated, and a short final chunk is ignored.
                foreach(var configViewModel in DeviceConfigViewModels)
                {
                    if(configViewModel == null)
                    {
                        continue;
                    }

                    try
                    {
                        var bytes = reader.ReadBytes(SerialNumberByteLength);
                        if (bytes.Length != SerialNumberByteLength || !configViewModel.IsConnected)
                        {
                            continue;
                        }
                        configViewModel.SerialNumber = Encoding.ASCII.GetString(bytes);
                    }
                    catch(EndOfStreamException)
                    {
                        break;
                    }
                }
            }

            // The hardware version comes from the PCArev characteristic in 3-byte entries
            // formatted as decimal parts, so bytes 1, 4, 0 become "1.4.0". Chunking and skipping
            // follow the serial-number rules.
            if (PCArevCharacteristic != null)
            {
                var hardwareVersionBytes = await PCArevCharacteristic.ReadValueAsync();
                var reader = BTNotification.GetReader(hardwareVersionBytes);
                foreach (var configViewModel in DeviceConfigViewModels)
                {
                    if (configViewModel == null)
                    {
                        continue;
                    }

                    try
                    {
                        var bytes = reader.ReadBytes(FirmwareVersionByteLength);
                        if (bytes.Length != FirmwareVersionByteLength || !configViewModel.IsConnected)
                        {
                            continue;
                        }
                        configViewModel.HardwareVersion = bytes[0] + "." + bytes[1] + "." + bytes[2] ;
                    }
                    catch (EndOfStreamException)
                    {
                        break;
                    }
                }
            }

            // Uses the same 3-byte decoding as the hardware version and stores the result as
            // FirmwareVersion.
            if (FirmwareVersionCharacteristic != null)
            {
                var firmwareVersionBytes = await FirmwareVersionCharacteristic.ReadValueAsync();
                var reader = BTNotification.GetReader(firmwareVersionBytes);
                foreach (var configViewModel in DeviceConfigViewModels)
                {
                    if (configViewModel == null)
                    {
                        continue;
                    }

                    try
                    {
                        var bytes = reader.ReadBytes(FirmwareVersionByteLength);
                        if (bytes.Length != FirmwareVersionByteLength || !configViewModel.IsConnected)
                        {
                            continue;
                        }
                        configViewModel.FirmwareVersion = bytes[0].ToString() + "." + bytes[1].ToString() + "." + bytes[2].ToString();
                    }
                    catch (EndOfStreamException)
                    {
                        break;
                    }
                }
            }

            return fetchOK;
        }

        /// <summary>
        /// Shares one 10-second deadline between two phases: resend ReadAllCmd every 100 ms until a
        /// write succeeds, then poll every 100 ms until the characteristic reads back
        /// ReadAllFinished. The deadline is checked only between attempts, so a slow write or read
        /// can run past it. Returns false if the characteristic is missing or time runs out.
        /// </summary>
        private async Task<bool> SendReadAllAndWait()
        {
            if(ReadAllCharacteristic == null)
            {
                return false;
            }

            var cancellationTokenSource = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(10));
            System.Threading.CancellationToken cancellationToken = cancellationTokenSource.Token;

            while (!cancellationToken.IsCancellationRequested && !(await ReadAllCharacteristic?.WriteValueAsync(ReadAllCmd)))
            {
                await Task.Delay(100);
            }

            while (!cancellationToken.IsCancellationRequested)
            {
                var readAllStatus = await ReadAllCharacteristic?.ReadValueAsync();

                if (readAllStatus.SequenceEqual(ReadAllFinished))
                {
                    return true;
                }

                await Task.Delay(100);
            }

            return false;
        }
    }
}
