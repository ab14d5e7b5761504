/*
 * Keeps the connection, analytics and firmware-update bookkeeping shared by every device client
 * around one IDevice. StartAsync subscribes to connection-status events before the device starts,
 * so status changes made during startup reach the handler. It then registers for
 * network-connectivity changes. StopAsync undoes these steps in roughly reverse order. Firmware
 * work goes through the optional FirmwareClient: subclasses assign it and override the URL, cache
 * path and handlers, and a regained internet connection while the device is connected triggers a
 * firmware check.
 */
using Microsoft.AppCenter.Crashes;
using DalroVex;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Quavatia.ViewModels;
using Microsoft.AppCenter.Analytics;

namespace Quavatia.Models.Devices
{
    public class DeviceClientBase : IDeviceClient
    {
        public virtual StorageModelAsync<string> DeviceName { get; set; } = new StorageModelAsync<string>();

        public virtual BatteryViewModel BatteryViewModel { get; } = new BatteryViewModel();

        /// <summary>
        /// Null means the device has no firmware support, and CanLoadFirmware and IsLoadingFirmware
        /// both read it that way.
        /// </summary>
        public IFirmwareClient FirmwareClient { get; set; } = null;

        public DeviceClientBase(IDevice device)
        {
            Device = device;
        }

        public IDevice Device { get; }
        public Connection Connection => Device.Connection;
        public string Identifier { get; set; }

        public virtual bool IsLoadingFirmware 
        { 
            // With no firmware client this reports false, and the setter below drops the value.
            get => FirmwareClient != null ? FirmwareClient.IsLoadingFirmware : false;
            set
            {
                if (FirmwareClient!= null)FirmwareClient.IsLoadingFirmware = value; 
            }
        }

        public virtual async Task<bool> StartAsync()
        {
            // Subscribed before StartUpAsync because a device may change its status inside
            // startup, as FakeDevice does synchronously.
            Connection.StatusChanged += OnConnectionStatusChanged;

            await Device.StartUpAsync();
            App.AnalyticsManager.DeviceConnected(Identifier);
            App.AnalyticsManager.StartTracking(App.AnalyticsManager.DeviceTrackedProperties);
            

            Connectivity.ConnectivityChanged += OnInternetConnectionChanged;
            // Returns true whenever the startup steps complete, and exceptions propagate to the
            // caller.
            return true;
        }

        public virtual Task StopAsync()
        {
            App.AnalyticsManager.StopTracking(App.AnalyticsManager.DeviceTrackedProperties);
            App.AnalyticsManager.DeviceTrackedProperties.Clear();
            Connectivity.ConnectivityChanged -= OnInternetConnectionChanged;

            Device.ShutDown();
            Connection.StatusChanged -= OnConnectionStatusChanged;

            return Task.CompletedTask;
        }

        protected virtual void OnConnectionStatusChanged(object sender, EventArgs e)
        {

        }

        public virtual string FirmwareURL => "";

        public virtual string FirmwareCachePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Firmware/firmware.zip");

        public virtual bool CanLoadFirmware => FirmwareClient != null;

        /// <summary>
        /// Returns null without fetching when there is no firmware client or no internet, so
        /// callers treat null as "nothing learned".
        /// </summary>
        protected virtual async Task<string> CheckFirmwareUpdate()
        {
            if (!CanLoadFirmware || Connectivity.NetworkAccess != NetworkAccess.Internet)
                return null;

            return await BLEFirmwareClient.FetchFirmwareAsync(FirmwareURL, FirmwareCachePath);
        }

        /// <summary>
        /// This is async void, so callers do not wait for the check and its exceptions are not
        /// returned to them; it runs only while the device is Connected and internet is available.
        /// </summary>
        protected virtual async void OnInternetConnectionChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (Connection.Status == ConnectionStatus.Connected && e.NetworkAccess == NetworkAccess.Internet)
                await CheckFirmwareUpdate();
        }

        /// <summary>
        /// Requires FirmwareClient to be set (see CanLoadFirmware), and the package must already be
        /// at FirmwareCachePath.
        /// </summary>
        public virtual async Task<bool> UpdateFirmware(ProgressTracker progressTracker = null)
        {
            FirmwareClient.UpdateProgress = progressTracker;
            return await FirmwareClient.RunDFU(FirmwareCachePath);
        }
    }
}
