/*
 * Base view model for a device info screen; it owns a DeviceClientBase and offers
 * FlashFirmwareCommand. The command is enabled only while CanExecuteFirmware holds. The
 * IsConnected, IsBusy and IsConnectedToInternet setters refresh that state, and
 * IsConnectedToInternet also picks the status text shown through FirmwareUpdateResult. A flash
 * marks the screen and the client as busy, runs the client's update and reports the outcome to
 * analytics. It then either reconnects the device or stops the client.
 */
using Quavatia.Models.Devices;
using Quavatia.Models;
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using Quavatia.Util;
using DalroVex.Bluetooth;

namespace Quavatia.ViewModels
{
    public class InfoViewModelBase : ViewModelBase
    {
        public InfoViewModelBase(DeviceClientBase client)
        {
            Client = client;

            // While flashing, the app menu is disabled and the client is flagged as loading; both
            // are cleared afterwards whatever the result.
            FlashFirmwareCommand = new Command(async () =>
            {
                IsBusy = true;
                App.AppModel.MenuIsEnabled = false;

                Client.IsLoadingFirmware = true;
                await Client.UpdateFirmware(FirmwareUpdateResult);
                Client.IsLoadingFirmware = false;
                App.AnalyticsManager.APIResult("DFU " + client.Identifier, FirmwareUpdateResult.Status == ProgressTracker.ProgressStatus.Completed );

                // After a completed update the command waits 500 ms and finds the device again by
                // scanning for its key. It then restarts the client and resets the status to up to
                // date. Any other result stops the client.
                if (FirmwareUpdateResult.Status == ProgressTracker.ProgressStatus.Completed)
                {
                    await Task.Delay(500);
                    await App.DeviceScanner.BLEManager.ScanAsyncFor(new DeviceKeyFilter(App.DeviceScanner.BLEManager, Client.Device.Stem.Key));
                    await Client.StartAsync();
                    FirmwareUpdateResult.Update(ProgressTracker.ProgressStatus.Standby, DFUConstants.DFUMessages[DFUConstants.DFUStatus.FWUptoDate]);
                }
                else
                    await Client.StopAsync();

                App.AppModel.MenuIsEnabled = true;

                IsBusy = false;
            }, () => CanExecuteFirmware);
        }
        protected DeviceClientBase Client { get; }

        public Command FlashFirmwareCommand { get; set; }

        /// <summary>
        /// Every condition must hold: connected, a client able to load firmware, not busy, online,
        /// firmware not current and no version check running.
        /// </summary>
        protected bool CanExecuteFirmware => (IsConnected && Client?.CanLoadFirmware == true && IsBusy == false && IsConnectedToInternet == true && IsFirmwareUptoDate == false && IsCheckingFirmwareVersion == false);

        /// <summary>
        /// Plain auto-property, like IsFirmwareUptoDate: setting it raises no notification and does
        /// not re-query the command.
        /// </summary>
        public bool IsCheckingFirmwareVersion { get; set; }

        StorageModelAsync<string> _Name;
        public StorageModelAsync<string> Name
        {
            get => _Name;
            set
            {
                if (value != _Name)
                {
                    _Name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }
        bool isConnected;
        public bool IsConnected
        {
            get { return isConnected; }
            set
            {
                if (value != isConnected)
                {
                    isConnected = value;
                    OnPropertyChanged(nameof(IsConnected));
                    // The can-execute refresh is posted to the main thread, so it runs there
                    // whichever thread sets the flag.
                    Device.BeginInvokeOnMainThread(() => FlashFirmwareCommand.ChangeCanExecute());
                }
            }
        }

        bool _IsBusy = false;
        public bool IsBusy
        {
            get => _IsBusy;
            // Protected setter, so only this class and its subclasses mark the screen busy.
            protected set
            {
                if (value != _IsBusy)
                {
                    _IsBusy = value;
                    OnPropertyChanged(nameof(IsBusy));
                    Device.BeginInvokeOnMainThread(() => FlashFirmwareCommand.ChangeCanExecute());
                }
            }
        }

        ProgressTracker _FirmwareUpdateResult = new ProgressTracker();
        public ProgressTracker FirmwareUpdateResult
        {
            get => _FirmwareUpdateResult;
            set
            {
                if (value != _FirmwareUpdateResult)
                {
                    _FirmwareUpdateResult = value;
                    OnPropertyChanged(nameof(FirmwareUpdateResult));
                }
            }
        }

        bool _IsConnectedToInternet;
        public bool IsConnectedToInternet
        {
            get => _IsConnectedToInternet;
            // Has no equality check or change notification; every assignment re-evaluates the
            // status message and the command.
            set
            {
                _IsConnectedToInternet = value;
                UpdateDFUInfoMessage();
            }
        }
        public bool IsFirmwareUptoDate { get; set; }

        /// <summary>
        /// Picks the status message in priority order: up to date while connected, then no
        /// internet, then new firmware available while connected. A disconnected, online device
        /// that is not up to date leaves the message unchanged. The method returns early when there
        /// is no client or the client cannot load firmware.
        /// </summary>
        void UpdateDFUInfoMessage()
        {
            if (Client?.CanLoadFirmware != true)
                return;

            FlashFirmwareCommand.ChangeCanExecute();
            if (IsFirmwareUptoDate && IsConnected)
                FirmwareUpdateResult.Update(ProgressTracker.ProgressStatus.Standby, DFUConstants.DFUMessages[DFUConstants.DFUStatus.FWUptoDate]);
            else if (IsConnectedToInternet == false)
                FirmwareUpdateResult.Update(ProgressTracker.ProgressStatus.Standby, DFUConstants.DFUMessages[DFUConstants.DFUStatus.NoWifi]);
            else if (IsConnected)
                FirmwareUpdateResult.Update(ProgressTracker.ProgressStatus.Standby, DFUConstants.DFUMessages[DFUConstants.DFUStatus.NewFWAvailable]);
        }
    }
}
