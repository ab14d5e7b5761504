/*
 * Information view model for a device that is not part of a larger system. It holds identity
 * strings such as the network ID, serial number, model name and versions, and two confirmation
 * dialogs: one for a factory reset and one for removal from the network. A show command opens each
 * dialog through the app popup action. Pressing Yes runs the operation and then runs the dialog's
 * curtain-touch command whatever the result. On success it shows a result popup whose action
 * awaits Client.StopAsync. Command availability is re-checked whenever IsConnected changes.
 * Hardware and firmware versions are reported to analytics as user properties labelled with the
 * model name.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Quavatia.Models.Devices;
using Quavatia.Resx;
using Quavatia.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Quavatia.ViewModels
{
    public class StandAloneDeviceInfoViewModel : InfoViewModelBase
    {
        public StandAloneDeviceInfoViewModel(DeviceClientBase client) : base(client)
        {
            // The can-execute check returns false, so this command stays unavailable.
            // ChangeCanExecute in OnPropertyChanged re-evaluates it and gets false again.
            ShowFactoryResetPopupCommand = new Command(() =>
                App.AppModel.SetAppPopupContentAction?.Invoke(new DialogPopupContent { BindingContext = FactoryResetDialogPopup }, null, false),
                () => false);

            // This command is available only while connected, and the OnPropertyChanged override
            // refreshes that state.
            ShowRemoveFromNetworkDialogCommand = new Command(() =>
                App.AppModel.SetAppPopupContentAction?.Invoke(new DialogPopupContent { BindingContext = NetResetDialogPopup }, null, false),
                () => IsConnected);

            FactoryResetDialogPopup = new DialogPopupViewModel
            {
                TitleText = AppResources.Alert,
                MessageText = AppResources.FactoryResetWarning,
                MessageTextAlignment = TextAlignment.Center,
                YesText = AppResources.Yes,
                CancelText = AppResources.Cancel,
                YesCommand = new Command(async () =>
                {
                    // DoFactoryReset is called without a null check, so it must be assigned before
                    // the user can press Yes.
                    var success = await DoFactoryReset();
                    // This takes the same path as a tap outside the dialog, and it runs even when
                    // the reset failed.
                    FactoryResetDialogPopup.CurtainTouchedCommand.Execute(null);
                    // Only a successful operation shows the result popup, which has a header but
                    // no buttons and can be dismissed by touching the curtain.
                    if (success)
                        App.AppModel.SetAppPopupContentAction?.Invoke(new DialogPopupContent
                        {
                            BindingContext = new DialogPopupViewModel
                            {
                                CancelOnCurtainTouch = true,
                                IsHeaderVisible = true,
                                TitleText = AppResources.FactoryResetSuccessful
                            }
                        },
                        async () => await Client.StopAsync(), false);
                }),
                CancelOnCurtainTouch = true
            };
            
            NetResetDialogPopup = new DialogPopupViewModel
            {
                TitleText = AppResources.Alert,
                MessageText = AppResources.RemoveFromNetworkWarning,
                MessageTextAlignment = TextAlignment.Center,
                YesText = AppResources.Yes,
                CancelText = AppResources.Cancel,
                YesCommand = new Command(async () =>
                {
                    // This uses the constructor's client parameter. A client that is not
                    // INetworkCapable yields a completed false, so no success popup appears.
                    var success = await ((client as INetworkCapable)?.ExitNetwork() ?? Task.FromResult(false));
                    NetResetDialogPopup.CurtainTouchedCommand.Execute(null);
                    if (success)
                        App.AppModel.SetAppPopupContentAction?.Invoke(new DialogPopupContent
                        {
                            BindingContext = new DialogPopupViewModel
                            {
                                CancelOnCurtainTouch = true,
                                IsHeaderVisible = true,
                                TitleText = AppResources.RemoveFromNetworkSuccessful
                            }
                        },
                        async () => await Client.StopAsync(), false);
                }),
                CancelOnCurtainTouch = true
            };

            // The property label is built when the tracker fires, so a model "X" gives "X Hardware
            // Version " with the trailing space, and the current ModelName is used.
            App.AnalyticsManager.AddPropertyTracker(App.AnalyticsManager.DeviceTrackedProperties, this, nameof(HardwareVersion), () => App.AnalyticsManager.SetUserProperty(ModelName + " Hardware Version ", HardwareVersion));
            App.AnalyticsManager.AddPropertyTracker(App.AnalyticsManager.DeviceTrackedProperties, this, nameof(FirmwareVersion), () => App.AnalyticsManager.SetUserProperty(ModelName + " Firmware Version ", FirmwareVersion));
        }

        /// <summary>
        /// The owner supplies this. The returned bool decides whether the success popup is shown.
        /// </summary>
        public Func<Task<bool>> DoFactoryReset { get; set; }
        public Command ShowFactoryResetPopupCommand { get; }
        public DialogPopupViewModel FactoryResetDialogPopup { get; }

        public Command ShowRemoveFromNetworkDialogCommand { get; }
        public DialogPopupViewModel NetResetDialogPopup { get; }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Both show commands get their can-execute state re-evaluated when the connection
            // state changes.
            if (propertyName.Equals(nameof(IsConnected)))
            {
                ShowFactoryResetPopupCommand?.ChangeCanExecute();
                ShowRemoveFromNetworkDialogCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Holds the pending name text between the rename request and the user's confirmation.
        /// </summary>
        private string _NameNewValue;
        public string NameNewValue
        {
            get { return _NameNewValue; }
            set
            {
                if (value != _NameNewValue)
                {
                    _NameNewValue = value;
                    OnPropertyChanged();
                }
            }
        }

        private int _SupportedNameLength;
        public int SupportedNameLength
        {
            get
            {
                return _SupportedNameLength;
            }
            set
            {
                if (value != _SupportedNameLength)
                {
                    _SupportedNameLength = value;
                    OnPropertyChanged();
                }
            }
        }

        private string _NetworkID;
        public string NetworkID
        {
            get => _NetworkID;
            set
            {
                if (value != _NetworkID)
                {
                    _NetworkID = value;
                    OnPropertyChanged();
                }
            }
        }

        private string _SerialNumber;
        public string SerialNumber
        {
            get => _SerialNumber;
            set
            {
                if (value != _SerialNumber)
                {
                    _SerialNumber = value;
                    OnPropertyChanged();
                }
            }
        }

        private string _FCode;
        public string FCode
        {
            get => _FCode;
            set
            {
                if (value != _FCode)
                {
                    _FCode = value;
                    OnPropertyChanged();
                }
            }
        }

        private string _ModelName;
        public string ModelName
        {
            get => _ModelName;
            set
            {
                if (value != _ModelName)
                {
                    _ModelName = value;
                    OnPropertyChanged();
                }
            }
        }


        private string _FirmwareVersion = "";
        public string FirmwareVersion
        {
            get => _FirmwareVersion;
            set
            {
                if (value != _FirmwareVersion)
                {
                    _FirmwareVersion = value;
                    OnPropertyChanged();
                }
            }
        }

        private string _HardwareVersion;
        public string HardwareVersion
        {
            get => _HardwareVersion;
            set
            {
                if (value != _HardwareVersion)
                {
                    _HardwareVersion = value;
                    OnPropertyChanged();
                }
            }
        }
    }
}
