/*
 * Wraps a BLE booster device as a client that owns sub-clients for device configuration, battery,
 * firmware and sensors, plus a settings view model and a single menu entry. StartAsync initialises
 * these sub-clients in a fixed order and reports readiness only when both the battery and sensor
 * clients succeed. BLESensorsClient reads one status byte and one 16-bit strain value per sensor,
 * in the order of the sensor list it takes from the owning client's GetSensorsModels delegate.
 * BLESensorMapper writes a sensor index to a mapping characteristic and waits for a notification
 * or a 30-second timeout. Firmware and connectivity changes are reflected in the view model and in
 * the menu item's notification flag.
 */
using DalroVex;
using DalroVex.Bluetooth;
using Quavatia.Models;
using Quavatia.Models.Devices;
using Quavatia.Models.Devices.BLEClients;
using Quavatia.Models.Sensors.Interfaces;
using Quavatia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Quavatia.Models.Devices.QEClients;

namespace Quavatia
{
    public class BLEQEBoosterClient : AbstractQEClient
    {
        public BLEDeviceConfigClient DeviceConfigClient { get; }
        private QEBatteryClient BatteryClient { get; }
        public BLESensorsClient SensorsClient { get; }
        public StandAloneDeviceInfoViewModel ConfigViewModel { get; set; }

        /// <summary>
        /// The name is stored on ConfigViewModel, so assigning a new ConfigViewModel also changes
        /// where the name is read and written.
        /// </summary>
        public override StorageModelAsync<string> DeviceName
        {
            get => ConfigViewModel.Name;
            set => ConfigViewModel.Name = value;
        }

        public IEnumerable<MenuItemViewModel> MenuItems { get; }
        private MenuItemViewModel ConfigMenuItem { get; }

        public BLEQEBoosterClient(BLEDeviceBase device)
             : base(device)
        {
            // Built first because the menu view and the device config client below both bind to
            // this instance.
            ConfigViewModel = new QEBoosterConfigViewModel(this);
            ConfigMenuItem = new MenuItemViewModel
            {
                Label = Resx.AppResources.About,
                View = new Views.QEBoosterConfigView { BindingContext = ConfigViewModel }
            };
            MenuItems = new List<MenuItemViewModel> { ConfigMenuItem };
            FirmwareClient = new BLEFirmwareClient { Device = device };
            DeviceConfigClient = new BLEDeviceConfigClient { Device = device, ConfigViewModel = ConfigViewModel as QEBoosterConfigViewModel };
            // The battery client always sees a one-item list holding the inherited
            // BatteryViewModel.
            BatteryClient = new QEBatteryClient { Device = device, GetBatteries = () => new List<BatteryViewModel> { BatteryViewModel } };
            // The lambda reads GetSensorsModels at call time, so that property may be assigned
            // after construction but must be set before the sensor client first reads its list.
            SensorsClient = new BLESensorsClient { Device = device, GetSensors = () => GetSensorsModels?.Invoke() };
        }

        /// <summary>
        /// An environment variable, when set, replaces the built-in download address.
        /// </summary>
        public override string FirmwareURL => System.Environment.GetEnvironmentVariable("QUAVATIA_BOOSTER_FIRMWARE_URL") ?? "https://docs.example/download?type=product&id=17618&lang=en";

        public async Task FetchDeviceConfig()
        {
            await DeviceConfigClient.FetchData();
        }

        public override Task ResetAll() => SensorsClient.ResetAll();

        public override Task ReadSensorStatus() => SensorsClient.RequestSensorsStatus();

        /// <summary>
        /// A system configuration change rebuilds the sensor list and its strain measurements,
        /// which sets the byte order expected in later sensor payloads.
        /// </summary>
        protected override Action OnSystemConfigurationChanged() => () => SensorsClient.ReadSensorsList();

        public Func<SensorModelBase, Task<bool>> MapSensor => SensorsClient.MapSensor;

        public Action CancelMapping => SensorsClient.CancelMapping;

        public Func<IEnumerable<SensorModelBase>> GetSensorsModels { get; set; }

        private void OnSensorsMeasurements(object sender, MeasurementArgs args) =>
            MessagingCenter.Send<DeviceClientBase, MeasurementArgs>(this, "OnStrainValuesUpdated", args);

        /// <summary>
        /// Order matters: the measurement handler is attached before the sensor client starts, and
        /// the device config is fetched before the firmware check compares versions against it.
        /// </summary>
        public override async Task<bool> StartAsync()
        {
            await base.StartAsync();

            SensorsClient.HandledMeasurements += OnSensorsMeasurements;

            await DeviceConfigClient.InitClient();
            await FetchDeviceConfig();
            var battOK = await BatteryClient.InitClient();
            var sensorsOK = await SensorsClient.InitClient();

            await CheckFirmwareUpdate();

            // The non-short-circuit & has no side effect here since both results are already
            // awaited; readiness needs both to be true.
            if (battOK & sensorsOK)
                OnDeviceIsReady?.Invoke(true);

            return battOK & sensorsOK;
        }

        public override async Task StopAsync()
        {
            await BatteryClient.StopClient();
            await SensorsClient.StopClient();
            SensorsClient.HandledMeasurements -= OnSensorsMeasurements;

            await base.StopAsync();
            // Runs after the base stop so the menu flag is recomputed from the connection state
            // that stop leaves.
            UpdateFirmwareNotification();
        }

        protected override void OnConnectionStatusChanged(object sender, EventArgs e)
        {
            base.OnConnectionStatusChanged(sender, e);
            // States other than Connected and Disconnected leave IsConnected unchanged.
            if (Connection.Status == ConnectionStatus.Connected)
            {
                ConfigViewModel.IsConnected = true;
            }
            else if (Connection.Status == ConnectionStatus.Disconnected)
            {
                ConfigViewModel.IsConnected = false;
            }
        }

        protected override async Task<string> CheckFirmwareUpdate()
        {
            ConfigViewModel.IsCheckingFirmwareVersion = true;
            var versionName = await base.CheckFirmwareUpdate();
            // A null version name counts as up to date; otherwise a substring match is used, e.g.
            // "2.1.0 build" against "2.1.0" gives true.
            ConfigViewModel.IsFirmwareUptoDate = versionName == null || versionName.Contains(ConfigViewModel.FirmwareVersion);
            ConfigViewModel.IsCheckingFirmwareVersion = false;
            ConfigViewModel.IsConnectedToInternet = Connectivity.NetworkAccess == NetworkAccess.Internet;
            UpdateFirmwareNotification();
            return versionName;
        }

        protected override void OnInternetConnectionChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // The flag reads Connectivity.NetworkAccess directly rather than the event args.
            UpdateFirmwareNotification();
            base.OnInternetConnectionChanged(sender, e);
            // Only a loss of internet clears the flag here; it is set back to true only by
            // CheckFirmwareUpdate.
            if (e.NetworkAccess != NetworkAccess.Internet)
                ConfigViewModel.IsConnectedToInternet = false;
        }

        private void UpdateFirmwareNotification()
        {
            // Raised only when all three hold: the device is connected, the firmware is not up to
            // date, and internet access is available.
            ConfigMenuItem.Notification =
                Connection.Status == ConnectionStatus.Connected &&
                !ConfigViewModel.IsFirmwareUptoDate &&
                Connectivity.NetworkAccess == NetworkAccess.Internet;
            App.AppModel.NotifyUser(ConfigMenuItem.Notification);
        }
    }

    /// <summary>
    /// Drives one mapping exchange at a time over a single characteristic, using MapTCS as the
    /// pending result.
    /// </summary>
    public class BLESensorMapper
    {
        private static readonly byte CLEAR_STATE = 0xFD;
        private static readonly byte IDLE_STATE = 0xFE;
        private static readonly byte ABORT_STATE = 0xFF ;
        
        
        private AbstractBTCharacteristic _Characteristic = null;
        public AbstractBTCharacteristic Characteristic
        {
            get => _Characteristic;
            set
            {
                // The handler is detached from the old characteristic before the swap, so at most
                // one characteristic feeds HandleMappingCompleted.
                if (Characteristic != null)
                    Characteristic.Notification -= HandleMappingCompleted;
                _Characteristic = value;
                if (Characteristic != null)
                    Characteristic.Notification += HandleMappingCompleted;
            }
        }

        /// <summary>
        /// The returned task completes with false after 30 seconds unless a notification sets the
        /// result first; TrySetResult makes whichever comes second a no-op.
        /// </summary>
        private static TaskCompletionSource<bool> InitTCS()
        {
            var tcs = new TaskCompletionSource<bool>();
            var timeout = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(30));
            timeout.Token.Register(() => tcs.TrySetResult(false), false);
            return tcs;
        }

        TaskCompletionSource<bool> MapTCS { get; set; } = null;

        /// <summary>
        /// Returns false at once without a characteristic; otherwise it aborts any pending mapping,
        /// writes the sensor index, and awaits either the device reply or the timeout.
        /// </summary>
        public async Task<bool> MapSensor(byte sensorID)
        {
            if (Characteristic == null)
                return false;

            // CancelPendingMapping is async void and not awaited, so its abort write is only
            // started before the new index is sent.
            CancelPendingMapping();
            MapTCS = InitTCS();
            await Characteristic?.WriteValueAsync(new byte[] { sensorID });
            var success = await MapTCS.Task;
            // Cleared so a later CancelPendingMapping sends no abort once this exchange has
            // finished.
            MapTCS = null;
            return success;
        }

        protected void HandleMappingCompleted(object sender, BTNotification notification)
        {
            // Only the first byte decides the result: IDLE_STATE means success, any other value
            // means failure; an empty payload is ignored and the wait continues until the timeout.
            if (notification.Bytes.Length >= 1)
                MapTCS?.TrySetResult(notification.Bytes[0] == IDLE_STATE);
        }

        public async void CancelPendingMapping()
        {
            // An abort is written only while a mapping is awaited.
            if (MapTCS != null && Characteristic != null)
                await Characteristic.WriteValueAsync(new byte[] { ABORT_STATE });            
        }

        public async void EraseAll()
        {
            if (Characteristic != null)
                await Characteristic?.WriteValueAsync(new byte[] { CLEAR_STATE });
        }
    }

    public class BLESensorsClient : BLEClientBase
    {
        public override Guid ServiceUuid { get; set; } = Guid.Parse("ffd91400-8dc7-48a0-8292-328e3829acd7");
        public Guid SensorSerivceUuid { get; set; } = Guid.Parse("ffd91400-8dc7-48a0-8292-328e3829acd7");
        public Guid SensorValueCharacteristicUuid => GetGuidFromServiceByIndex(1);
        public Guid SensorStatusCharacteristicUuid => GetGuidFromServiceByIndex(2);
        public Guid SensorResetCharacteristicUuid => GetGuidFromServiceByIndex(3);
        public Guid MappingCharacteristicUuid => GetGuidFromServiceByIndex(4);

        protected AbstractBTCharacteristic ValueCharacteristic;
        protected AbstractBTCharacteristic StatusCharacteristic;
        protected AbstractBTCharacteristic ResetCharacteristic;
        protected AbstractBTCharacteristic MappingCharacteristic;

        protected BLESensorMapper Mapper { get; } = new BLESensorMapper();
        public Func<IEnumerable<SensorModelBase>> GetSensors { get; set; } = null;
        IEnumerable<SensorModelBase> Sensors = null;
        IEnumerable<MeasurementModel> StrainMeasurements = null;

        public void ReadSensorsList()
        {
            Sensors = GetSensors?.Invoke();
            // One entry per sensor, in sensor order: that sensor's first strain measurement, or
            // null if it has none.
            StrainMeasurements = Sensors.Select(sensor => sensor.Measurements.FirstOrDefault(meas => meas.Type == MeasurementType.Strain));
        }

        public async Task<bool> MapSensor(SensorModelBase sensor)
        {
            // The sensor's position in the list is sent as the mapping byte, e.g. the third sensor
            // is sent as 2.
            return await Mapper.MapSensor((byte)Sensors.IndexOf(sensor));
        }

        public Action CancelMapping => Mapper.CancelPendingMapping;

        public override async Task<bool> InitClient()
        {
            ValueCharacteristic = Device?.GetCharacteristic(ServiceUuid, SensorValueCharacteristicUuid);
            StatusCharacteristic = Device?.GetCharacteristic(ServiceUuid, SensorStatusCharacteristicUuid);
            ResetCharacteristic = Device?.GetCharacteristic(ServiceUuid, SensorResetCharacteristicUuid);
            MappingCharacteristic = Device?.GetCharacteristic(ServiceUuid, MappingCharacteristicUuid);

            // The sensor list is read before the characteristic check, so it is available even
            // when initialisation fails.
            ReadSensorsList();

            // The reset characteristic is optional; value, status and mapping are required.
            if (ValueCharacteristic == null || StatusCharacteristic == null || MappingCharacteristic == null)
                return false;

            // Initial status is read once before status notifications are subscribed.
            var status = await StatusCharacteristic?.ReadValueAsync();
            if (status != null)
                ProcStatus(status);

            ValueCharacteristic.Notification += HandleMeasurements;
            StatusCharacteristic.Notification += HandleSensorStatus;
            Mapper.Characteristic = MappingCharacteristic;

            return await base.InitClient();
        }

        public override async Task StopClient()
        {
            if (ValueCharacteristic != null)
                ValueCharacteristic.Notification -= HandleMeasurements;

            if (StatusCharacteristic != null)
                StatusCharacteristic.Notification -= HandleSensorStatus;

            // Setting the mapper's characteristic to null also detaches its notification handler.
            if (MappingCharacteristic != null)
                Mapper.Characteristic = null;

            await base.StopClient();
        }

        public override async Task<bool> StartNotifications()
        {
            var startOK = await base.StartNotifications();
            var valueOK = await ValueCharacteristic.StartNotification();
            var statusOK = await StatusCharacteristic.StartNotification();
            var mappingOK = await MappingCharacteristic.StartNotification();
            // The non-short-circuit & means all three characteristics are started even if one
            // fails; the result is true only if all succeed.
            return startOK & valueOK & statusOK & mappingOK;
        }

        public override async Task StopNotifications()
        {
            await base.StopNotifications();
            if (ValueCharacteristic != null)
                await ValueCharacteristic.StopNotification();
            if (StatusCharacteristic != null)
                await StatusCharacteristic.StopNotification();
            if (MappingCharacteristic != null)
                await MappingCharacteristic.StopNotification();
        }

        /// <summary>
        /// Each strain measurement consumes one 16-bit value in sensor order; a payload shorter
        /// than the list stops at the first missing value, e.g. six bytes for four sensors updates
        /// the first three.
        /// </summary>
        protected void HandleMeasurements(object sender, BTNotification notification)
        {
            if (Sensors == null)
                return;
            var reader = BTNotification.GetReader(notification.Bytes);
            foreach (var strainMeasurement in StrainMeasurements)
                try
                {
                    ReadValue(strainMeasurement, reader);
                }
                catch (System.IO.EndOfStreamException)
                {
                    break;
                }
            // Raised after every payload, including one that ran out early.
            HandledMeasurements?.Invoke(this, new MeasurementArgs(MeasurementType.Strain));
        }

        public event EventHandler<MeasurementArgs> HandledMeasurements;

        protected void HandleSensorStatus(object sender, BTNotification notification)
        {
            ProcStatus(notification.Bytes);
        }

        /// <summary>
        /// Each sensor consumes one status byte in list order; e.g. bytes {0, 4} with three sensors
        /// set Connected, then Disconnected, and leave the third unchanged.
        /// </summary>
        private void ProcStatus(byte[] bytes)
        {
            if (Sensors == null)
                return;
            var reader = BTNotification.GetReader(bytes);
            foreach (var sensor in Sensors)
                try
                {
                    ReadStatus(sensor, reader);
                }
                catch (System.IO.EndOfStreamException)
                {
                    // Only end-of-stream is caught; an unknown status code's ArgumentException
                    // propagates to the caller.
                    break;
                }
        }


        public async Task ResetAll()
        {
            // Writes the value 1 to the reset characteristic; nothing happens when it was not
            // found.
            if (ResetCharacteristic != null)
                await ResetCharacteristic?.WriteValueAsync(new byte[] { 1 });
        }

        public async Task RequestSensorsStatus()
        {
            if (StatusCharacteristic != null)
            {
                var bytes = await StatusCharacteristic?.ReadValueAsync();
                ProcStatus(bytes);
            }
        }

        protected void ReadStatus(SensorModelBase sensor, System.IO.BinaryReader reader)
        {
            var code = reader.ReadByte();

            switch (code)
            {
                case 0:
                    sensor.Status = SensorStatus.Connected;
                    break;

                case 1:
                    sensor.Status = SensorStatus.LowBatt;
                    break;

                case 2:
                    sensor.Status = SensorStatus.Damaged;
                    break;

                case 3:
                    sensor.Status = SensorStatus.DamagedAndLowBatt;
                    break;

                case 4:
                    sensor.Status = SensorStatus.Disconnected;
                    break;

                default:
                    throw new ArgumentException("Unknown sensor status");
            }
        }

        /// <summary>
        /// A null reader or measurement reads nothing, so it consumes no bytes from the payload.
        /// </summary>
        public void ReadValue(MeasurementModel measurement, System.IO.BinaryReader reader)
        {
            if (reader != null && measurement != null)
            {
                var b = reader.ReadInt16();
                // Resolution is fixed at 1.0 and the raw signed 16-bit value is stored as Ticks.
                measurement.Resolution = 1.0;
                measurement.Ticks = b;
            }
        }
    }
}
