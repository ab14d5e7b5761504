/*
 * Runs a fake QE Booster on top of AbstractQEClient. The constructor builds one shared
 * QEBoosterConfigViewModel and hands it to the fake config and firmware clients. It also wires a
 * strain replay client and a battery simulator. StartAsync then brings them up in order: sensor
 * replay, batteries, device info, firmware check and finally the ready signal. Firmware state and
 * internet connectivity feed a notification flag on the About menu item, and that flag is also
 * passed to the app.
 */
using Quavatia.Models.Devices.BLEClients;
using Quavatia.Models.Sensors.Interfaces;
using Quavatia.Resx;
using Quavatia.Util;
using Quavatia.ViewModels;
using Quavatia.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Quavatia.Models.Devices.QEClients;

namespace Quavatia.Models.Devices.FakeDevice
{
    class FakeQEClient : AbstractQEClient
    {
        public FakeStrainClient SensorsClient { get; }
        public FakeQEConfigClient DeviceConfigClient { get; }
        public FakeBatteryClient BatteryClient { get; }
        public StandAloneDeviceInfoViewModel ConfigViewModel { get; set; }
        public override StorageModelAsync<string> DeviceName
        {
            get => ConfigViewModel.Name;
            set => ConfigViewModel.Name = value;
        }
        public IEnumerable<MenuItemViewModel> MenuItems { get; }
        MenuItemViewModel ConfigMenuItem { get; }

        public FakeQEClient(DalroVex.IDevice device) : base(device)
        {
            // GetSensorsModels is set later by the builder. The lambda reads it lazily and yields
            // null while it is still unset.
            SensorsClient = new FakeStrainClient() { GetSensors = () => GetSensorsModels?.Invoke() };

            // This single instance is shared with DeviceConfigClient and FirmwareClient, so values
            // written by FetchData are the ones the firmware check compares.
            ConfigViewModel = new QEBoosterConfigViewModel(this);

            ConfigMenuItem = new MenuItemViewModel()
            {
                Label = AppResources.About
                ,View = new QEBoosterConfigView()
                {
                    BindingContext = ConfigViewModel
                }
            };

            MenuItems = new List<MenuItemViewModel>()
            {
                ConfigMenuItem
            };

            DeviceConfigClient = new FakeQEConfigClient()
            {
                ConfigViewModel = ConfigViewModel as QEBoosterConfigViewModel
            };

            // Only the BatteryViewModel inherited from the base client is simulated.
            BatteryClient = new FakeBatteryClient() { GetBatteries = () => new List<IBatteryStatus>() { BatteryViewModel } };

            FirmwareClient = new FakeFirmwareClient()
            {
                ConfigViewModel = ConfigViewModel as QEBoosterConfigViewModel
            };
        }

        public Func<SensorModelBase, Task<bool>> MapSensor
        {
            // Each call starts a task that completes with true, so every sensor mapping reports
            // success.
            get => (SensorModelBase sensor) => Task.Factory.StartNew(() => true);
        }

        public Action CancelMapping
        {
            get => () => { };
        }

        public Func<List<SensorModelBase>> GetSensorsModels
        {
            get;
            set;
        }

        public override Task ResetAll()
            => SensorsClient.ResetAll();

        private async Task FetchDeviceConfig()
        {
            await DeviceConfigClient.FetchData();
        }

        private void OnMeasurementsHandled(object sender, MeasurementArgs args)
            => MessagingCenter.Send<DeviceClientBase, MeasurementArgs>(this, "OnStrainValuesUpdated", args);

        /// <summary>
        /// The order matters. FetchDeviceConfig sets FirmwareVersion before CheckFirmwareUpdate
        /// compares it, and OnDeviceIsReady(true) fires only after both have run.
        /// </summary>
        public override async Task<bool> StartAsync()
        {
            await base.StartAsync();
            SensorsClient.HandledMeasurements += OnMeasurementsHandled;
            // The arguments are passed to the strain client as given.
            SensorsClient.Start("ClampingQEValues.txt", 200, 1);
            BatteryClient.InitializeClient();
            await FetchDeviceConfig();
            await CheckFirmwareUpdate();
            OnDeviceIsReady?.Invoke(true);
            return true;
        }

        /// <summary>
        /// The stop order mirrors StartAsync, and the measurement handler is detached so a restart
        /// does not subscribe it twice.
        /// </summary>
        public override async Task StopAsync()
        {
            BatteryClient.StopClient();
            SensorsClient.Stop();
            SensorsClient.HandledMeasurements -= OnMeasurementsHandled;
            ConfigViewModel.IsConnected = false;
            await base.StopAsync();
            // The notification is recomputed after base.StopAsync, so it reflects the connection
            // status left by the base stop.
            UpdateFirmwareNotification();
        }

        protected override async Task<string> CheckFirmwareUpdate()
        {
            ConfigViewModel.IsCheckingFirmwareVersion = true;
            string versionName = await base.CheckFirmwareUpdate();
            // Example: if the base returns a version name containing "2.2.0" and FirmwareVersion
            // is "2.2.0", the firmware is marked up to date. A null result also counts as up to
            // date.
            ConfigViewModel.IsFirmwareUptoDate = versionName == null || versionName.Contains(ConfigViewModel.FirmwareVersion);
            // The fake check can still clear the flag afterwards if FirmwareVersion is not
            // "2.2.0".
            await ((FakeFirmwareClient)FirmwareClient).FetchFirmwareAndCheckVersionAsync(FirmwareURL);
            ConfigViewModel.IsCheckingFirmwareVersion = false;
            ConfigViewModel.IsConnectedToInternet = Connectivity.NetworkAccess == NetworkAccess.Internet;
            UpdateFirmwareNotification();
            return versionName;
        }

        /// <summary>
        /// The notification is updated before the base handler runs. IsConnectedToInternet is only
        /// ever cleared here and is set again by CheckFirmwareUpdate.
        /// </summary>
        protected override void OnInternetConnectionChanged(object sender, ConnectivityChangedEventArgs e)
        {
            UpdateFirmwareNotification();
            base.OnInternetConnectionChanged(sender, e);
            if (e.NetworkAccess != NetworkAccess.Internet)
                ConfigViewModel.IsConnectedToInternet = false;
        }

        private void UpdateFirmwareNotification()
        {
            // The badge shows only when the device is connected, the firmware is out of date and
            // the internet is reachable.
            ConfigMenuItem.Notification = Connection.Status == DalroVex.ConnectionStatus.Connected && !ConfigViewModel.IsFirmwareUptoDate && Connectivity.NetworkAccess == NetworkAccess.Internet;
            App.AppModel.NotifyUser(ConfigMenuItem.Notification);
        }
    }
}
