/*
 * Drives a standalone sensor over BLE by composing separate clients for configuration, battery,
 * strain, motion, LEDs and firmware, all bound to the same device. Their data callbacks read the
 * current Sensor, so assigning a sensor makes them re-read their lists. StartAsync starts the base
 * connection, forwards client events as MessagingCenter broadcasts, starts every client through
 * one ClientManager, then fetches configuration and checks firmware. StopAsync stops the clients
 * before the base shuts the device down. Calibration, network join and exit, and firmware update
 * are exposed as actions and methods, with connection and firmware state mirrored into
 * ConfigViewModel.
 */
using DalroVex;
using DalroVex.Bluetooth;
using Quavatia.Devices;
using Quavatia.Models.Devices.BLEClients;
using Quavatia.Models.Sensors.Interfaces;
using Quavatia.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Quavatia.Models.Devices
{
    class QEStandAloneClient : DeviceClientBase, INetworkCapable
    {
        /// <summary>
        /// Owns start and stop of every sub-client, including the temporary one created in
        /// JoinNetwork.
        /// </summary>
        ClientManager ClientManager { get; } = new ClientManager();
        private SensorModelBase _Sensor;

        protected DeviceConfigurationClient DeviceConfigClient { get; }

        protected BatteryClient BatteryClient { get; }

        protected StrainMeasurementClient StrainClient { get; }

        protected MotionMeasurementClient MotionClient { get; }

        protected UIClient UIClient { get; }

        public QEStandAloneClient(BLEDeviceBase device) : base(device)
        {
            // The callback reads ConfigViewModel only when invoked, so it is safe to create this
            // client before ConfigViewModel is assigned below.
            DeviceConfigClient = new DeviceConfigurationClient()
            {
                Device = device,
                GetDeviceConfigViewModels = () => new List<StandAloneDeviceInfoViewModel> { ConfigViewModel }
            };

            ConfigViewModel = new StandAloneDeviceInfoViewModel(this)
            {
                DoFactoryReset = async () => await DeviceConfigClient.DeviceFactoryReset(),
            };

            BatteryClient = new BatteryClient
            {
                Device = device,
                GetBatteries = () =>
                {
                    var result = new List<IBatteryStatus>();
                    // With no sensor, or a sensor that is not IBatteryStatus, the list holds one
                    // null entry.
                    result.Add(Sensor as IBatteryStatus);

                    return result;
                }
            };

            StrainClient = new StrainMeasurementClient()
            {
                Device = device,
                GetMeasurements = () =>
                {
                    // A null list means there is no sensor yet; otherwise the list holds
                    // FirstOrDefault's result, the default value when the sensor has no strain
                    // measurement.
                    if (Sensor == null) return null;

                    var result = new List<MeasurementModel>();
                    result.Add(Sensor.Measurements.FirstOrDefault(meas => meas.Type == MeasurementType.Strain));
                    return result;
                },
            };

            // The three axis callbacks follow the strain pattern, each picking the first
            // measurement of its axis type.
            MotionClient = new MotionMeasurementClient()
            {
                Device = device,
                GetXMeasurements = () =>
                {
                    if (Sensor == null) return null;

                    var result = new List<MeasurementModel>();
                    result.Add(Sensor.Measurements.FirstOrDefault(meas => meas.Type == MeasurementType.XAcceleration));
                    return result;
                },
                GetYMeasurements = () =>
                {
                    if (Sensor == null) return null;

                    var result = new List<MeasurementModel>();
                    result.Add(Sensor.Measurements.FirstOrDefault(meas => meas.Type == MeasurementType.YAcceleration));
                    return result;
                },
                GetZMeasurements = () =>
                {
                    if (Sensor == null) return null;

                    var result = new List<MeasurementModel>();
                    result.Add(Sensor.Measurements.FirstOrDefault(meas => meas.Type == MeasurementType.ZAcceleration));
                    return result;
                },
            };

            UIClient = new UIClient()
            {
                Device = device,
            };

            FirmwareClient = new BLEFirmwareClient()
            {
                Device = device,
            };

            // Motion calibration slots are laid out in blocks of five per axis: Z uses index, Y
            // index+5 and X index+10, so Y index 2 becomes slot 7. Unlisted types fall back to the
            // Z block.
            CalibrationRequestAction = async (MeasurementType type, int index, float value) =>
            {
                try
                {
                    switch (type)
                    {
                        case MeasurementType.Strain:
                            // The strain channel comes from looking up the current device name, so
                            // the name must be one of the builder's known names.
                            await StrainClient.Calibrate(QE2008WBuilder.NameIndexPairs[DeviceName.Value], index, value);
                            break;
                        case MeasurementType.ZAcceleration:
                            await MotionClient.Calibrate(index, value);
                            break;
                        case MeasurementType.YAcceleration:
                            await MotionClient.Calibrate(index + 5, value);
                            break;
                        case MeasurementType.XAcceleration:
                            await MotionClient.Calibrate(index + 10, value);
                            break;
                        default:
                            await MotionClient.Calibrate(index, value);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Calibration failures, including a failed name lookup, are only written to
                    // debug output and never reach the caller.
                    System.Diagnostics.Debug.WriteLine(ex);
                }
            };

            ResetAction = async () => await StrainClient.ResetAll();
        }

        public SensorModelBase Sensor { 
            get => _Sensor; 
            set
            {
                // Assigning the same instance again does nothing, which avoids repeated list
                // reads.
                if (value != _Sensor)
                {
                    _Sensor = value;
                    if (Sensor != null)
                    {
                        // Connecting counts as connected here, whereas OnConnectionStatusChanged
                        // changes the sensor only on Connected or Disconnected.
                        Sensor.Status = (Connection.Status == ConnectionStatus.Connected ||
                            Connection.Status == ConnectionStatus.Connecting) ?
                            SensorStatus.Connected :
                            SensorStatus.Disconnected;
                    }
                    // The lists are re-read even when the new value is null, and the callbacks
                    // then return null lists.
                    StrainClient.ReadMeasurementsList();
                    MotionClient.ReadMeasurementsList();
                    BatteryClient.ReadBatteriesList();
                }
            }
        }
        public StandAloneDeviceInfoViewModel ConfigViewModel { get; set; }

        /// <summary>
        /// The name is stored in the config view model, so both the UI and the strain lookup in
        /// calibration use the same value.
        /// </summary>
        public override StorageModelAsync<string> DeviceName
        {
            get => ConfigViewModel.Name;
            set => ConfigViewModel.Name = value;
        }

        public Action<MeasurementType, int, float> CalibrationRequestAction { get; }

        public Action ResetAction { get; }

        async Task FetchDeviceConfig()
        {
            await DeviceConfigClient.FetchDataAsync();
        }

        public async Task<bool> ChangeLEDColor(Color color, int sensorIndex)
        {
            return await UIClient.ChangeLEDColor(color, sensorIndex);
        }

        public override string FirmwareURL => QE2008WBuilder.FirmwareURL;
        
        /// <summary>
        /// This overrides the base path, so base UpdateFirmware and this class's UpdateFirmware
        /// both use the cache-directory file.
        /// </summary>
        public override string FirmwareCachePath => Path.Combine(FileSystem.CacheDirectory, "Firmware.zip");

        /// <summary>
        /// The generic sender type is DeviceClientBase, so subscribers must subscribe with that
        /// type and these message names to receive the arguments.
        /// </summary>
        private void OnStrainMeasurementsHandled(object sender, MeasurementArgs args) =>
            MessagingCenter.Send(this as DeviceClientBase, "OnStrainValuesUpdated", args);

        private void OnMotionMeasurementsHandled(object sender, MeasurementArgs args) =>
            MessagingCenter.Send(this as DeviceClientBase, "OnMotionValuesUpdated", args);

        private void OnBatteriesStatusHandled(object sender, EventArgs args) =>
            MessagingCenter.Send(this as DeviceClientBase, "OnBatteryStatusesUpdated");

        /// <summary>
        /// The base result is ignored. The base must run first so the device is started before any
        /// client starts.
        /// </summary>
        public override async Task<bool> StartAsync()
        {
            await base.StartAsync();
            StrainClient.HandledMeasurements += OnStrainMeasurementsHandled;
            MotionClient.HandledMeasurements += OnMotionMeasurementsHandled;
            BatteryClient.HandledBatteriesStatus += OnBatteriesStatusHandled;
            // Each start is awaited in turn, so clients start in this fixed order.
            bool configOK = await ClientManager.Start(DeviceConfigClient, disablingEnabled: true);
            bool battOK = await ClientManager.Start(BatteryClient, disablingEnabled: true);
            bool strainOK = await ClientManager.Start(StrainClient, disablingEnabled: true);
            bool motionOK = await ClientManager.Start(MotionClient, disablingEnabled: true);
            bool uiOK = await ClientManager.Start(UIClient, disablingEnabled: true);
            await FetchDeviceConfig();
            await CheckFirmwareUpdate();

            // Non-short-circuit & combines the results: the method reports success only if all
            // five clients started, though every client is still attempted.
            return configOK & battOK & strainOK & motionOK & uiOK;
        }

        public override async Task StopAsync()
        {
            // Clients are stopped while the device is still up; the base then shuts the device
            // down.
            await ClientManager.StopAll();
            await base.StopAsync();
            StrainClient.HandledMeasurements -= OnStrainMeasurementsHandled;
            MotionClient.HandledMeasurements -= OnMotionMeasurementsHandled;
            BatteryClient.HandledBatteriesStatus -= OnBatteriesStatusHandled;
        }

        /// <summary>
        /// Writes the network ID through both the device config and a temporary aggregator client,
        /// then stores the position as the device name.
        /// </summary>
        public async Task<bool> JoinNetwork(string networkID, string position)
        {
            AggregatorConfigClient aggregatorConfigClient = new AggregatorConfigClient()
            {
                Device = Device as BLEDeviceBase,
            };
            // The start result is not checked; a failed start shows up in the write results.
            await ClientManager.Start(aggregatorConfigClient, disablingEnabled: true);

            var netWriteOK = await DeviceConfigClient.WriteNetworkID(networkID);
            // A one-second pause follows each write, so a join takes at least three seconds.
            await Task.Delay(1000);
            var netScanWriteOK = await aggregatorConfigClient.WriteNetworkID(networkID);
            await Task.Delay(1000);
            var nameWriteOK = await DeviceConfigClient.SetName(position);
            await Task.Delay(1000);

            await ClientManager.Stop(aggregatorConfigClient);

            // Every write is attempted, and the method returns true only if all three succeeded.
            return netWriteOK & netScanWriteOK & nameWriteOK;
        }

        public async Task<bool> ExitNetwork()
        {
            // Leaving a network means renaming the device back to the builder's unassigned
            // identifier.
            return await DeviceConfigClient.SetName(QE2008WBuilder.VirginDeviceIdentifier);
        }

        /// <summary>
        /// This is a separate parameterless overload, not an override, so a call through a
        /// DeviceClientBase reference runs the base UpdateFirmware instead.
        /// </summary>
        public async Task<bool> UpdateFirmware()
        {
            CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(30));
            var token = cts.Token;

            // Try to connect, in case of connection failue after 30 sec, cancel 
            while (!token.IsCancellationRequested && !(await base.StartAsync()))
            {
            }
            
            // The 30-second token is checked only between base.StartAsync attempts and is not
            // passed into them, so a single hanging attempt is not cut short.
            if (!token.IsCancellationRequested)
            {
                await FirmwareClient.RunDFU(FirmwareCachePath);
                // Returns true once RunDFU has been awaited, whatever result it reports.
                return true;
            } else
            {
                return false;
            }
        }

        /// <summary>
        /// Wraps the base check with view-model flags so the UI can show progress and the result.
        /// </summary>
        protected override async Task<string> CheckFirmwareUpdate()
        {
            ConfigViewModel.IsCheckingFirmwareVersion = true;

                string versionName = await base.CheckFirmwareUpdate();
                // Null (no firmware client, no internet, or no fetched name) counts as up to date;
                // otherwise a fetched name counts as up to date when it contains the current
                // FirmwareVersion text.
                ConfigViewModel.IsFirmwareUptoDate = (versionName == null || versionName.Contains(ConfigViewModel.FirmwareVersion));
                ConfigViewModel.IsCheckingFirmwareVersion = false;
                ConfigViewModel.IsConnectedToInternet = Connectivity.NetworkAccess == NetworkAccess.Internet;
                return versionName;
        }

        /// <summary>
        /// The base handler is async void, so it returns at its first await and the check continues
        /// in the background.
        /// </summary>
        protected override void OnInternetConnectionChanged(object sender, ConnectivityChangedEventArgs e)
        {
            base.OnInternetConnectionChanged(sender, e);
            // Only the loss of internet is recorded here; the flag is set back to true by the next
            // firmware check.
            if (e.NetworkAccess != NetworkAccess.Internet)
                ConfigViewModel.IsConnectedToInternet = false;
        }

        protected override void OnConnectionStatusChanged(object sender, EventArgs e)
        {
            base.OnConnectionStatusChanged(sender, e);
            // Statuses other than Connected and Disconnected, such as Connecting, leave the view
            // model and sensor unchanged.
            if (Connection.Status == ConnectionStatus.Connected)
            {
                ConfigViewModel.IsConnected = true;
                if (Sensor != null) Sensor.Status = SensorStatus.Connected;
            } 
            else if (Connection.Status == ConnectionStatus.Disconnected)
            {
                ConfigViewModel.IsConnected = false;
                if (Sensor != null) Sensor.Status = SensorStatus.Disconnected;
            }
        }
    }
}
