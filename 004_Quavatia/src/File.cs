/*
 * Wraps one Bluetooth LE device that gathers several networked sensors, and builds a set of
 * sub-clients on it: strain, motion, burst, UI, battery, device configuration and aggregator
 * configuration. Every sub-client reads the sensor list through the GetSensorsModels delegate,
 * which is assigned from outside. StartAsync starts the aggregator configuration client first and
 * waits for the other sensors to join. It then starts the remaining clients through the shared
 * ClientManager, fetches device configuration and sets the burst communication mode before marking
 * the network Online. Between StartAsync and StopAsync, client events are relayed through
 * MessagingCenter. Firmware update stops the session and updates outdated standalone sensor
 * clients one at a time, reporting progress on SystemInfo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Quavatia.Resx;
using Xamarin.Essentials;
using Xamarin.Forms;
using Quavatia.Models.Devices.BLEClients;
using Quavatia.Models.Devices.QEClients;

namespace Quavatia
{
    /// <summary>
    /// Serves as both a multi-device and a single-device client; all sub-clients are built once in
    /// the constructor and share the same BLE device.
    /// </summary>
    internal class BLEQEAggregatorClient : AbstractQEClient, Models.Devices.IMultiDeviceClient, Models.Devices.IDeviceClient
    {
        /// <summary>
        /// Records which sub-clients are started or disabled, so the DisableAll/RestartAllDisabled
        /// and Disable/RestartDisabled pairs can suspend and resume clients around motion and burst
        /// operations.
        /// </summary>
        private Models.ClientManager ClientManager { get; } = new Models.ClientManager();

        public Models.Devices.BLEClients.StrainMeasurementClient StrainClient { get; }
        public Models.Devices.BLEClients.MotionMeasurementClient MotionClient { get; }
        public Models.BurstMeasurementClient BurstClient { get; }
        public Models.Devices.BLEClients.UIClient UIClient { get; }
        private AggregatorConfigClient AggregatorConfigClient { get; }
        private Models.Devices.BLEClients.BatteryClient BatteryClient { get; }
        private Models.Devices.BLEClients.DeviceConfigurationClient DeviceConfigClient { get; }

        public ViewModels.SystemSpecific.QE.QE2008.SystemInfoViewModel SystemInfo { get; } // with clients

        /// <summary>
        /// The name lives in SystemInfo, so a value set through DeviceName and one set through
        /// SystemInfo.Name are the same value.
        /// </summary>
        public override Models.StorageModelAsync<string> DeviceName { get => SystemInfo.Name; set => SystemInfo.Name = value; }

        public Models.NetworkConnection NetworkConnection { get; } = new Models.NetworkConnection();

        public BLEQEAggregatorClient(DalroVex.Bluetooth.BLEDeviceBase device)
            : base(device)
        {
            // Created before the sub-clients; DeviceName and the device configuration client's
            // delegate both go through it.
            SystemInfo = new ViewModels.SystemSpecific.QE.QE2008.SystemInfoViewModel(this);

            // Each sensor contributes its first Strain measurement, or null if it has none, so the
            // sequence holds one entry per sensor; with three sensors where the middle one lacks
            // strain, it yields [m1, null, m3].
            StrainClient = new Models.Devices.BLEClients.StrainMeasurementClient
            {
                Device = device,
                GetMeasurements = () =>
                GetSensorsModels().Select(
                    sensor => sensor.Measurements.FirstOrDefault(
                        m => m.Type == Models.MeasurementType.Strain
                    )
                )
            };

            // For every Angle measurement of every sensor, the Angle entry is treated as a
            // MeasurementListModel and the child for the requested axis is taken; a sensor with
            // two Angle measurements contributes two entries to each axis sequence.
            MotionClient = new Models.Devices.BLEClients.MotionMeasurementClient
            {
                Device = device,

                GetXMeasurements = () => GetSensorsModels().SelectMany(
                    sensor => sensor.Measurements.Where(
                        m => m.Type == Models.MeasurementType.Angle
                    ),
                    (sensor, measurement) => (measurement as Models.MeasurementListModel).Children.FirstOrDefault(
                        m => m.Type == Models.MeasurementType.XAcceleration
                    )
                ),

                GetYMeasurements = () => GetSensorsModels().SelectMany(
                    sensor => sensor.Measurements.Where(
                        m => m.Type == Models.MeasurementType.Angle
                    ),
                    (sensor, measurement) => (measurement as Models.MeasurementListModel).Children.FirstOrDefault(
                        m => m.Type == Models.MeasurementType.YAcceleration
                    )
                ),

                GetZMeasurements = () => GetSensorsModels().SelectMany(
                    sensor => sensor.Measurements.Where(
                        m => m.Type == Models.MeasurementType.Angle
                    ),
                    (sensor, measurement) => (measurement as Models.MeasurementListModel).Children.FirstOrDefault(
                        m => m.Type == Models.MeasurementType.ZAcceleration
                    )
                )
            };

            // Like every delegate here, this is a lambda, so GetSensorsModels is read when the
            // client calls it rather than at construction, when it has not yet been assigned.
            AggregatorConfigClient = new AggregatorConfigClient
            {
                Device = device,
                GetSensors = () => GetSensorsModels?.Invoke()
            };

            // SynchronizeSensors is bound to the aggregator configuration instance built just
            // above, so that client must be created first; StopSync reports true once stopping has
            // been awaited.
            BurstClient = new Models.BurstMeasurementClient
            {
                Device = device,
                GetSensors = () => GetSensorsModels(),
                SynchronizeSensors = AggregatorConfigClient.SynchronizeSensors,
                StopSync = async () =>
                {
                    await AggregatorConfigClient.StopSensorsSync();
                    return true;
                }
            };

            // Each sensor is cast with 'as', so a sensor that does not implement
            // ILEDConfigurableSensor appears as a null entry.
            UIClient = new Models.Devices.BLEClients.UIClient
            {
                Device = device,
                GetSensors = () => GetSensorsModels?.Invoke().Select(s => s as Models.Sensors.Interfaces.ILEDConfigurableSensor)
            };

            // Same pattern as the UI client: sensors without IBatteryStatus become null entries.
            BatteryClient = new Models.Devices.BLEClients.BatteryClient
            {
                Device = device,
                GetBatteries = () => (GetSensorsModels?.Invoke()).Select(
                    sensor => sensor as Models.Sensors.Interfaces.IBatteryStatus
                )
            };

            // Reads SystemInfo.DevicesInfo at call time, so it sees whichever collection
            // FetchDeviceConfig assigned last.
            DeviceConfigClient = new Models.Devices.BLEClients.DeviceConfigurationClient
            {
                Device = device,
                GetDeviceConfigViewModels = () => SystemInfo.DevicesInfo
            };

            // Every active client is disabled first so that only the X, Y and Z motion
            // notifications run; StopMotionClient undoes this.
            InitMotionClient = async () =>
            {
                await ClientManager.DisableAll();
                await ClientManager.Start(MotionClient, new List<Guid>
                {
                    MotionClient.XValueCharacteristicUuid,
                    MotionClient.YValueCharacteristicUuid,
                    MotionClient.ZValueCharacteristicUuid,
                }, true);
            };

            // Motion is stopped before the disabled clients are resumed, so the two sets never run
            // together.
            StopMotionClient = async () =>
            {
                await ClientManager.Stop(MotionClient);
                await ClientManager.RestartAllDisabled();
            };

            // If the burst client fails to start, it is stopped again and false is returned. On
            // success, the burst client stays started after acquisition;
            // ReadAndPlotBurstMeasurements is what stops it later.
            AcquireBurst = async (int seconds) =>
            {
                bool ok = await ClientManager.Start(BurstClient, true);
                if (ok)
                    return await BurstClient.BurstAcquisition(Models.MeasurementType.Strain, seconds);
                else
                    await ClientManager.Stop(BurstClient);
                return false;
            };

            // Strain is disabled while burst data is read, and the status switches to Plotting
            // before PopulateModel runs on the thread pool. The burst client is then stopped and
            // strain resumed. The result is true only when both the read and the strain restart
            // succeed; plotting does not affect it.
            ReadAndPlotBurstMeasurements = async (status, timeRef) =>
            {
                await ClientManager.Disable(StrainClient);
                bool readOK = await BurstClient.ReadBurstMeasurements(status);
                status.Update(ViewModels.SystemSpecific.QE.QE2008.BurstStatus.BurstProcessStatus.Plotting);
                await Task.Run(() => BurstClient.PopulateModel(timeRef));
                await ClientManager.Stop(BurstClient);
                bool restartOK = await ClientManager.RestartDisabled(StrainClient);
                return readOK && restartOK;
            };
        }

        /// <summary>
        /// Sensor status needs no separate read here, so an already completed task is returned.
        /// </summary>
        public override Task ReadSensorStatus() => Task.CompletedTask;

        public override Task ResetAll() => StrainClient.ResetAll();

        public Func<Task> InitMotionClient { get; }
        public Func<Task> StopMotionClient { get; }

        public Func<int, Task<bool>> AcquireBurst { get; }
        public Func<ViewModels.SystemSpecific.QE.QE2008.BurstStatus, double?, Task<bool>> ReadAndPlotBurstMeasurements { get; }

        /// <summary>
        /// The returned action calls the list-reading methods of the strain, motion, UI and battery
        /// clients; the burst and configuration clients are not refreshed by it.
        /// </summary>
        protected override Action OnSystemConfigurationChanged() => () =>
        {
            StrainClient.ReadMeasurementsList();
            MotionClient.ReadMeasurementsList();

            UIClient.ReadSensorsList();
            BatteryClient.ReadBatteriesList();
        };

        public int DiscoveredSensorsCount { get; set; }

        public List<Models.Devices.IDeviceClient> StandaloneDevicesClients { get; set; }

        /// <summary>
        /// Counts sensors whose IsReady is true, the master included; WaitForSensorsConnection
        /// subtracts one to get the slaves.
        /// </summary>
        public int ConnectedSensors { get => (GetSensorsModels?.Invoke().Where(sensor => sensor.IsReady).Count()).Value; }

        public override bool CanLoadFirmware => true;
        public override string FirmwareURL => Devices.QE2008WBuilder.FirmwareURL;
        /// <summary>
        /// The download always goes to the same file name in the app cache directory, so each
        /// download uses one fixed path.
        /// </summary>
        public override string FirmwareCachePath => Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, "Firmware.zip");
        public override bool IsLoadingFirmware { get; set; }

        /// <summary>
        /// Must be assigned before StartAsync, since every sub-client and the LED loops read
        /// sensors through it.
        /// </summary>
        public Func<IEnumerable<Models.SensorModelBase>> GetSensorsModels { get; internal set; }

        /// <summary>
        /// MessagingCenter matches subscribers on sender type and message text, so listeners must
        /// subscribe with DeviceClientBase as the sender type and these exact names.
        /// </summary>
        private void OnStrainMeasurementsHandled(object sender, Models.Devices.BLEClients.MeasurementArgs args)
            => MessagingCenter.Send<Models.Devices.DeviceClientBase, Models.Devices.BLEClients.MeasurementArgs>(this, "OnStrainValuesUpdated", args);

        private void OnMotionMeasurementsHandled(object sender, Models.Devices.BLEClients.MeasurementArgs args)
            => MessagingCenter.Send<Models.Devices.DeviceClientBase, Models.Devices.BLEClients.MeasurementArgs>(this, "OnMotionValuesUpdated", args);

        private void OnBatteriesStatusHandled(object sender, EventArgs args)
            => MessagingCenter.Send<Models.Devices.DeviceClientBase>(this, "OnBatteryStatusesUpdated");

        private void OnBurstMeasurementsHandled(object sender, Models.Devices.BLEClients.MeasurementArgs args)
            => MessagingCenter.Send<Models.Devices.DeviceClientBase, Models.Devices.BLEClients.MeasurementArgs>(this, "OnBurstMeasurementsUpdated", args);

        public override async Task<bool> StartAsync()
        {
            await base.StartAsync();

            // Check for firmware updates as soon as the network connection is online
            NetworkConnection.StatusChanged += OnNetworkConnectionStatusChanged;

            // Subscribe to client events for the duration of the session
            StrainClient.HandledMeasurements += OnStrainMeasurementsHandled;
            MotionClient.HandledMeasurements += OnMotionMeasurementsHandled;
            BatteryClient.HandledBatteriesStatus += OnBatteriesStatusHandled;
            BurstClient.HandledMeasurements += OnBurstMeasurementsHandled;
            AggregatorConfigClient.SensorDisconnected += OnSensorDisconnected;

            // Set after the network handler is attached; that handler acts only on Online, so
            // Provisioning triggers nothing.
            NetworkConnection.Status = Models.NetworkConnectionStatus.Provisioning;

            // transfOK can become true only when every earlier client started, and it is part of
            // the returned result.
            bool battOK = false, strainOK = false, uiOK = false, configOK = false, transfOK = false;

            // If this fails, no other client is started and StartAsync returns false.
            bool masterOK = await ClientManager.Start(AggregatorConfigClient);   // This discovers and network-connects the slave sensors

            if (masterOK)
            {
                // Takes at least seven seconds, ending once no new sensor has joined for that
                // long.
                await WaitForSensorsConnection();

                battOK = await ClientManager.Start(BatteryClient, new List<Guid> {
                    BatteryClient.BatteryLevelCharacteristicUuid,       // Read once only
                    BatteryClient.BatteryStatusCharacteristicUuid,         // Keep updated at all times
                }, true);

                strainOK = await ClientManager.Start(StrainClient, new List<Guid> {
                    StrainClient.ValueCharacteristicUuid,               // We need keep these updated at all times
                }, true);

                uiOK = await ClientManager.Start(UIClient);

                configOK = await ClientManager.Start(DeviceConfigClient, new List<Guid> {
                    DeviceConfigClient.FirmwareVersionCharacteristicUuid, // and firmware versions issue update prompts
                    DeviceConfigClient.NameCharacteristicUuid,
                    DeviceConfigClient.SerialNumberCharacteristicUuid,
                    DeviceConfigClient.PCArevCharacteristicUuid,
                }, true);
            }

            if (masterOK && battOK && strainOK && uiOK && configOK)
            {
                // Retrieve configuration from EEPROM and writes to SensorViewModels
                if (configOK)
                    configOK = await FetchDeviceConfig();

                // Set communication speed
                transfOK = await ClientManager.Start(BurstClient, true);
                if (transfOK) transfOK = await BurstClient.SetCommunicationModeSlow();
                await ClientManager.Stop(BurstClient);

                // Online can be set even when transfOK is false; the firmware check then runs
                // through the network handler, while StartAsync still returns false.
                if (configOK)   // At least set the fetched configuration to be 'current'
                {
                    NetworkConnection.Status = Models.NetworkConnectionStatus.Online;
                    OnDeviceIsReady?.Invoke(true);

                    // The foreach casts each sensor to ILEDConfigurableSensor, so every sensor
                    // model is expected to implement it; each one gets its default LED
                    // configuration.
                    foreach (Models.Sensors.Interfaces.ILEDConfigurableSensor sensor in GetSensorsModels?.Invoke())
                        sensor.CurrentLEDConfig = sensor.DefaultLEDConfig;
                }
            }

            return masterOK && battOK && strainOK && uiOK && configOK && transfOK;
        }

        /// <summary>
        /// Clients are stopped before the handlers are removed. Offline is set after the network
        /// handler is detached, so it starts no firmware check, and each sensor's current LED
        /// configuration is cleared.
        /// </summary>
        public override async Task StopAsync()
        {
            await ClientManager.StopAll();

            NetworkConnection.StatusChanged -= OnNetworkConnectionStatusChanged;
            StrainClient.HandledMeasurements -= OnStrainMeasurementsHandled;
            MotionClient.HandledMeasurements -= OnMotionMeasurementsHandled;
            BatteryClient.HandledBatteriesStatus -= OnBatteriesStatusHandled;
            BurstClient.HandledMeasurements -= OnBurstMeasurementsHandled;
            AggregatorConfigClient.SensorDisconnected -= OnSensorDisconnected;

            NetworkConnection.Status = Models.NetworkConnectionStatus.Offline;
            foreach (Models.Sensors.Interfaces.ILEDConfigurableSensor sensor in GetSensorsModels?.Invoke())
                sensor.CurrentLEDConfig = null;

            await base.StopAsync();
        }

        /// <summary>
        /// Scans until no further sensor joins the network within the countdown period.
        /// </summary>
        private async Task WaitForSensorsConnection()
        {
            // Completed by the countdown, which restarts each time a new slave joins; scanning
            // ends only after seven seconds without a join.
            var connectionProcessFinished = new TaskCompletionSource<bool>();

            var countdown = new Util.Countdown()
            {
                CountdownTarget = TimeSpan.FromSeconds(7),
                OnCountdownElapsedAction = () => connectionProcessFinished.TrySetResult(true)
            };

            // Math.Max keeps the baseline at zero when no sensor is ready; with three ready
            // sensors, the baseline is two slaves.
            var connectedSlaveSensors = Math.Max(ConnectedSensors - 1, 0);
            // The counter rises by one per status event even if several sensors joined at once, so
            // later events still see a higher count and keep restarting the countdown. For
            // example, a baseline of 2 followed by a count of 5 restarts the countdown on two
            // successive events.
            EventHandler onSensorConnected = async (sender, args) =>  {
                if (ConnectedSensors - 1 > connectedSlaveSensors)  // Exclude Master
                {
                    connectedSlaveSensors++;       // A new one joined in
                    countdown?.Restart();
                }
            };

            AggregatorConfigClient.HandledStatus += onSensorConnected;
            // Scanning starts before the countdown, so joins that arrive at once are already being
            // counted.
            await AggregatorConfigClient.StartScanning();
            countdown.Start();
            await connectionProcessFinished.Task;
            // The handler is removed only after scanning stops, so joins up to that moment still
            // restart the countdown.
            await AggregatorConfigClient.StopScanning();
            AggregatorConfigClient.HandledStatus -= onSensorConnected;
        }

        private async Task<bool> FetchDeviceConfig()
        {
            // A new collection replaces the old one on each call, so entries never accumulate
            // across repeated fetches.
            SystemInfo.DevicesInfo = new ObservableCollection<ViewModels.StandAloneDeviceInfoViewModel>();
            foreach (var sensorName in await DeviceConfigClient.GetAggregatedNames())
            {
                var standAloneDeviceInfoVM = new ViewModels.StandAloneDeviceInfoViewModel
                    (
                        StandaloneDevicesClients?.FirstOrDefault(sd => sd?.DeviceName?.Value?.Equals(sensorName) == true) as Models.Devices.DeviceClientBase
                    )
                    {
                        Name = new Models.StorageModelAsync<string> { Value = sensorName },
                        IsConnected = !string.IsNullOrEmpty(sensorName),
                    };
                // Added on the main thread because DevicesInfo is read by the view models bound to
                // the UI.
                await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => SystemInfo.DevicesInfo.Add(standAloneDeviceInfoVM));
            }

            bool fetchOK = await DeviceConfigClient.FetchDataAsync();
            // Network ID and model name come from the first device entry, or stay null if the list
            // is empty.
            SystemInfo.NetworkID = SystemInfo.DevicesInfo?.FirstOrDefault()?.NetworkID;
            SystemInfo.ModelName = SystemInfo.DevicesInfo?.FirstOrDefault()?.ModelName;

            return fetchOK;
        }

        private async void OnSensorDisconnected(object sender, EventArgs e)
        {
            // A scan in progress is already counting sensors, and a busy system is left
            // undisturbed, so the handler returns early.
            if (AggregatorConfigClient.IsScanning || SystemInfo.IsBusy)
                return; // Let the aggregator client detect its number of sensors.

            await WaitForSensorsConnection();               // Detect number of sensors (stops scanning after this time)
            await ClientManager.StartNotificationsFromActive(); // Restores notifications (after dropped 'characteristics')
            
            foreach (Models.Sensors.Interfaces.ILEDConfigurableSensor sensor in GetSensorsModels?.Invoke())  // Restores state of sensors LEDs
            {
                // Assigning null before the previous value makes the second assignment a real
                // change, so the sensor's LED state is set again with the same configuration.
                var lastLEDConfig = sensor.CurrentLEDConfig;
                sensor.CurrentLEDConfig = null;
                sensor.CurrentLEDConfig = lastLEDConfig;
            }

            await FetchDeviceConfig();                      // Restores cached updadeVMs
        }

        /// <summary>
        /// Only CONNECTED and DISCONNECTED change SystemInfo.IsConnected; any other status leaves
        /// it as it was.
        /// </summary>
        protected override void OnConnectionStatusChanged(object sender, EventArgs e)
        {
            base.OnConnectionStatusChanged(sender, e);

            if (Connection.Status == DalroVex.ConnectionStatus.CONNECTED)
            {
                SystemInfo.IsConnected = true;
            }
            else if (Connection.Status == DalroVex.ConnectionStatus.DISCONNECTED)
            {
                SystemInfo.IsConnected = false;
            }
        }

        private async void OnNetworkConnectionStatusChanged(object sender, EventArgs e)
        {
            if (NetworkConnection.Status == Models.NetworkConnectionStatus.Online)
                await CheckFirmwareUpdate();
        }

        protected override async Task<string> CheckFirmwareUpdate()
        {
            SystemInfo.IsCheckingFirmwareVersion = true;

            // A null version name means no newer version was found, for example without web
            // access, and counts as up to date for every device.
            string versionName = await base.CheckFirmwareUpdate();

            // Update the system firmware update info (if web access)
            foreach (var device in SystemInfo.DevicesInfo)
                device.IsFirmwareUptoDate = versionName == null || versionName.Contains(device.FirmwareVersion);

            // All over an empty DevicesInfo yields true, so a system with no listed devices
            // reports itself up to date.
            SystemInfo.IsFirmwareUptoDate = SystemInfo.DevicesInfo.All(deviceInfo => deviceInfo.IsFirmwareUptoDate);

            SystemInfo.IsCheckingFirmwareVersion = false;

            SystemInfo.IsConnectedToInternet = Connectivity.NetworkAccess == NetworkAccess.Internet;

            return versionName;
        }

        public override async Task<bool> UpdateFirmware(ViewModels.ProgressTracker progressTracker = null)
        {
            // UpdateFirmware will trigger a disconnection, hence setup "systemDFU" before for the view to follow status
            SystemInfo.SystemDFUProgress = new ViewModels.ProgressTracker();
            SystemInfo.SystemDFUProgress.Update(ViewModels.ProgressTracker.ProgressStatus.Running, AppResources.SystemDFUDisconnecting, 0);
            progressTracker?.Update(ViewModels.ProgressTracker.ProgressStatus.Running, "", 0); // trigger dialog
            await StopAsync();
            // Waits 15 seconds after stopping before any sensor update begins.
            await Task.Delay(TimeSpan.FromSeconds(15));

            // Determine outdated devices
            var outdatedDevicesClients = StandaloneDevicesClients.Where(
                sdc => SystemInfo.DevicesInfo.FirstOrDefault(
                    info => info.Name.Value == sdc.DeviceName.Value
                )?.IsFirmwareUptoDate == false
            );

            // Update them one by one
            SystemInfo.SystemDFUProgress.SegmentCount = outdatedDevicesClients.Count();
            List<string> updateFailedSensors = new List<string>();
            // Progress is 100 * (i + 1) / count, so with four outdated sensors it goes 25, 50, 75,
            // 100; a failed sensor marks its own segment as failed and pauses one second.
            for (int i = 0; i < outdatedDevicesClients.Count(); i++)
            {
                var sensor = outdatedDevicesClients.ElementAt(i);
                SystemInfo.SystemDFUProgress.Update(ViewModels.ProgressTracker.ProgressStatus.Running, AppResources.DFUUpdating + $" {sensor.DeviceName.Value}");

                bool updateOK = await sensor.UpdateFirmware(progressTracker);

                if (!updateOK)
                {
                    SystemInfo.SystemDFUProgress.SegmentsStatus[i] = ViewModels.ProgressTracker.ProgressStatus.Failed;
                    updateFailedSensors.Add(sensor.DeviceName.Value);
                    await Task.Delay(1000);
                }

                SystemInfo.SystemDFUProgress.Update(
                    ViewModels.ProgressTracker.ProgressStatus.Running,
                    AppResources.DFUUpdating + $" {sensor.DeviceName.Value}",
                    100 * (i + 1) / (double)outdatedDevicesClients.Count()
                );
            }

            // With no outdated sensors the loop is skipped, and this Completed branch returns
            // true.
            if (updateFailedSensors.Count == 0)
            {
                // disconnect and wait 10 seconds
                SystemInfo.SystemDFUProgress.Update(ViewModels.ProgressTracker.ProgressStatus.Completed, AppResources.SystemDFUReconnecting, 100);
                await Task.Delay(TimeSpan.FromSeconds(10));
                return true;
            }
            else
            {
                // Failed sensor names are joined with ", " for both the system progress message
                // and the caller's dialog.
                string failedSensors = String.Join(", ", updateFailedSensors);
                SystemInfo.SystemDFUProgress.Update(ViewModels.ProgressTracker.ProgressStatus.Failed, AppResources.SystemDFUFailedSensors + ": " + failedSensors + ". " + AppResources.SystemDFUFailedSensorsCheck);
                // This one is for the dialog that will follow
                progressTracker?.Update(ViewModels.ProgressTracker.ProgressStatus.Failed, AppResources.SystemDFUFailedSensors + ": " + failedSensors);
                return false;
            }
        }
    }
}
