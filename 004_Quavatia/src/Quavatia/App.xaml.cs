/*
 * Boots the application: it sets up locale, resources, supported device types, analytics and an
 * IPC command set, then builds the burger-menu main page. Shared services live in static
 * properties created once per process, and the IPC actions, menu items and start-up code all reach
 * them there. The constructor's steps depend on each other: settings must exist before the
 * preferences view is built, and both menu items must exist before the main page is assembled.
 * When the app starts, Bluetooth is initialised and a device scan is queued. The IPC commands form
 * a workflow: scan, list the results by index, connect to an item by that index, and change the
 * length unit.
 */
using Syncfusion.Licensing;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using DalroVex;
using Quavatia.ViewModels;
using System.Collections.ObjectModel;
using Quavatia.Views;
using Device = Xamarin.Forms.Device;
using System.Linq;
using Quavatia.Models.Devices.Builders;
using System.Security.Cryptography.X509Certificates;
using Quavatia.Util;
using Microsoft.AppCenter.Analytics;
using System.Security.Cryptography;
using Quavatia.Devices;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.Extensions;
using Quavatia.CustomControls;
using System.Threading.Channels;
using Quavatia.IPC;
using Quavatia.Styles;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia
{
    [XamlFilePath("App.xaml")]
    public partial class App : Application
    {
        /// <summary>
        /// One client for the whole process, reachable as App.HttpClient, rather than one per
        /// request.
        /// </summary>
        public static HttpClient HttpClient { get; } = new HttpClient();
        public static ViewPort ViewPort { get; } = new ViewPort();
        /// <summary>
        /// Has a private setter because the constructor assigns it after localisation and XAML
        /// loading. It stays null until then, so no static user may read it earlier.
        /// </summary>
        public static AppSettings AppSettings { get; private set; }
        public static Localizer Localizer { get; } = new Localizer();
        public static AppViewModel AppModel { get; } = new AppViewModel();
        public static DeviceScanner DeviceScanner { get; } = new DeviceScanner();
        public static User User { get; } = new User();
        public static AnalyticsManager AnalyticsManager { get; } = new AnalyticsManager();

        /// <summary>
        /// Static properties are set up before instance initialisers run, so DeviceScanner already
        /// exists when this view model receives it. The IPC commands read DisplayItems from this
        /// same instance.
        /// </summary>
        private ScanListViewModel DeviceListModel { get; } = new ScanListViewModel(DeviceScanner);

        private MenuItemViewModel DeviceListMenuItem { get; }
        private MenuItemViewModel AppSettingsMenuItem { get; }

        public App()
        {
            // Registered before InitializeComponent and before any Syncfusion control is built.
            SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
            // Experimental Forms flags are set before any page or brush is created.
            Device.SetFlags(new [] { "Brush_Experimental" });
            // Track must run before VersionTracking.IsFirstLaunchForCurrentVersion is read in
            // OnStart.
            VersionTracking.Track();
            var cultureInfo = Localizer.CurrentNeutralCultureInfo;
            // The locale is applied before XAML loads and before Resx.AppResources strings are
            // read for the menu labels below, so those strings come out in the chosen culture.
            Localizer.SetLocale(cultureInfo);
            InitializeComponent();
            // Writes the resource after InitializeComponent has loaded App.xaml's resources.
            InitializeColors();
            InitializeSupportedDevices();
            InitializeAnalyticsService();
            InitializeIPCBaseStatus();

            // Must come before AppSettingsMenuItem, whose settings list reads
            // AppSettings.UseInches and ShowSignificantFiguresOnly; placed later, those reads
            // would throw on null.
            AppSettings = new AppSettings();

            DeviceListMenuItem = new MenuItemViewModel
            {
                Label = Resx.AppResources.DeviceListMenuItem,
                View = new DeviceListWidget { BindingContext = DeviceListModel }
            };

            AppSettingsMenuItem = new MenuItemViewModel
            {
                Label = Resx.AppResources.PreferencesMenuItem,
                View = new ElasticContentView
                {
                    Content = new SettingsView
                    {
                        BindingContext = new SettingsViewModel
                        {
                            Title = Resx.AppResources.PreferencesMenuItem,
                            BasicSettings = new ObservableCollection<ISettingViewModelBase>
                            {
                                AppSettings.UseInches,
                                AppSettings.ShowSignificantFiguresOnly
                            }
                        }
                    }
                }
            };

            // Both menu items must already exist, because InitMasterPage adds them and clicks
            // DeviceListMenuItem.
            MainPage = InitMasterPage();
            // The handler is attached only after MainPage has been assigned.
            MainPage.SizeChanged += ViewPort.OnMainSizeChanged;
        }

        private void InitializeSupportedDevices()
        {
            // Add factories for all available devices
            DeviceScanner.Factories.Add(QEBoosterBuilder.Factory);
            // Each builder contributes a factory to the scanner's list. All of them are registered
            // in the constructor, before OnStart queues the first scan.
            DeviceScanner.Factories.Add(QE2008WBuilder.Factory);
            DeviceScanner.Factories.Add(QE2008W_S_Builder.Factory);
            DeviceScanner.Factories.Add(QE2008W_D_Builder.Factory);
            DeviceScanner.Factories.Add(QE2008W_A_Builder.Factory);
            DeviceScanner.Factories.Add(QE2008W_S_GPS_Builder.Factory);
            DeviceScanner.Factories.Add(BendingBeamCalibrationBuilder.Factory);
            DeviceScanner.Factories.Add(QE2008WBuilder_Temporal.Factory);

        }

        private void InitializeColors()
        {
            // SyncFusion
            Resources["SfTextInputLayoutHelperTextColor"] = Colors.Accent;
        }

        private void InitializeAnalyticsService()
        {
            // Adds App Center as a backend of the shared AnalyticsManager.
            AnalyticsManager.Analytics.Add(new AppCenterAnalytics());
        }

        private void InitializeIPCBaseStatus()
        {
            // Declares the commands that external clients can call. Each action returns an
            // IPCMessage whose status and Message entries form the reply.
            var ipcBase = new IPCAppStateBase
            {
                Actions = {
                    new IPCAction()
                    {
                        // The reply is StatusOK once StartScanAsync completes, which covers its
                        // one-second delay and the main-thread call to ScanCommand.Execute.
                        Name = "ScanForDevices",
                        Description = "This command will perform a 15 second BLE scan for ALRANIA devices. Once the scan is finished, a list of " +
                                        "found devices can be retrieved performing a 'GetListOfDevices' command.",
                        IntroductionVersion = "1.0",
                        Execute = async (input) =>
                        {
                            await StartScanAsync();
                            return IPCMessage.StatusOK;
                        }
                    },
                    new IPCAction()
                    {
                        Name = "GetListOfDevices",
                        Description = "This command returns the list of found devices after successfully performing a 'ScanForDevices' command.",
                        ReturnFormat = "An indexed list with elements formatted like: <Index> <Device Type>: <Device Name> [-- Network Key: <NetworkKey>]",
                        IntroductionVersion = "1.0",
                        Execute = (input) =>
                        {
                            var resultMessage = new IPCMessage(IPCStatus.OK);
                            // Builds one line per DisplayItems entry, with the entry's position as
                            // its index. Example: "[0] ModelA: Sensor1", plus " -- Network Key: K"
                            // for multi-device models. ConnectTo uses the same positions, so the
                            // indices stay valid only while the list is unchanged.
                            resultMessage.Message.Add("FoundDevices", string.Join("\n", DeviceListModel.DisplayItems.Select((dpi, index) =>
                            {
                                var str = $"[{index}] {dpi.DeviceModel.Model}: {dpi.Name.Value}";
                                if (dpi.DeviceModel is MultiDeviceViewModelBase syncDeviceModel)
                                    str += $" -- Network Key: {syncDeviceModel.GroupKey}";
                                return str;
                            })));
                            return Task.FromResult(resultMessage);
                        }
                    },
                    new IPCAction()
                    {
                        Name = "ConnectTo",
                        Description = "This command executes a connection to the sensor that was indicated by the supplied index. " +
                                        "Perform a 'GetListOfDevices' command in order to get an indexed list of the available " +
                                        "devices in the surroundings.",
                        ReturnFormat = "Is Connected",
                        InputFormat = "Int32",
                        IntroductionVersion = "1.0",
                        Execute = async (input) =>
                         {
                             int index;
                             try
                             {
                                 // Uses Convert.ToInt32, so "3" and 3 both give 3, "abc" throws
                                 // and falls through to BadRequest, and null gives 0.
                                 index = Convert.ToInt32(input);
                             }
                             catch (Exception)
                             {
                                 var errorResult = new IPCMessage(IPCStatus.BadRequest);
                                 errorResult.Message.Add("Error Description", "Input argument is not an integer.");
                                 return errorResult;
                             }

                             // Accepts 0 to Count-1 only. With three devices, -1 and 3 are both
                             // rejected with BadRequest.
                             if (index < 0 || DeviceListModel.DisplayItems.Count <= index)
                             {
                                 var errorResult = new IPCMessage(IPCStatus.BadRequest);
                                 errorResult.Message.Add("Error Description", "Selected index is bigger than the length of the list of found devices.");
                                 return errorResult;
                             }

                             var deviceItem = DeviceListModel.DisplayItems[index];
                             // Activation runs on the UI thread because it drives view-model state
                             // bound to the UI. The action awaits it before reading the state.
                             await Device.InvokeOnMainThreadAsync(async () => await deviceItem.ActivateAsync());

                             var resultMessage = new IPCMessage(IPCStatus.OK);
                             // Reports true only if the item reached ActivityState.Active after
                             // activation.
                             resultMessage.Message.Add("Is Connected", deviceItem.State == ActivityState.Active);
                             return resultMessage;
                         }
                    },
                    new IPCAction()
                    {
                        Name = "SetLengthsInInches",
                        Description = "This command sets whether the lengths unit should be Inches or millimeters. When TRUE is " +
                                        "set, the lengths will be taken in inches. When FALSE is set, in millimeters.",
                        ReturnFormat = "Selected Length Unit",
                        InputFormat = "Boolean",
                        IntroductionVersion = "1.0",
                        Execute = (input) =>
                        {
                            bool setInches;
                            try
                            {
                                // Convert.ToBoolean accepts a boolean, a number (non-zero gives
                                // true) or the strings "true"/"false" in any case. Other strings
                                // throw and produce BadRequest.
                                setInches = Convert.ToBoolean(input);
                            }
                            catch (Exception)
                            {
                                var errorResult = new IPCMessage(IPCStatus.BadRequest);
                                errorResult.Message.Add("Error Description", "Input argument is not a boolean.");
                                return Task.FromResult(errorResult);
                            }
                                
                            // Goes through the same setting object that the preferences view
                            // lists, so an IPC change is the same setting the user sees there.
                            App.AppSettings.UseInches.SettingValue = setInches;


                            var resultMessage = new IPCMessage(IPCStatus.OK);
                            // Reads the value back from the setting rather than echoing the input.
                            resultMessage.Message.Add("Length Unit", App.AppSettings.UseInches.SettingValue ? "Inches" : "Millimeters");
                            return Task.FromResult(resultMessage);

                        }
                    }
                }
            };
            // Registers the whole action set with the IPC controller in one push.
            IPC.Controller.Push(ipcBase);
        }

        private MainPage InitMasterPage()
        {
            var appMenu = new MenuItemStack();

            // The order of AddItem calls sets the menu order: preferences first, then the device
            // list.
            appMenu.AddItem(AppSettingsMenuItem);
            appMenu.AddItem(DeviceListMenuItem);

            var menuView = new BurgerMenuView { AppMenu = appMenu };

            var mainPage = new MainPage
            {
                MenuView = menuView,
                BindingContext = AppModel
            };

            // Binds by property name to AppModel, the page's BindingContext; nameof keeps the
            // names in step with AppViewModel when it is renamed.
            mainPage.SetBinding(Views.MainPage.SetContentActionProperty, nameof(AppViewModel.SetContentAction));
            mainPage.SetBinding(Views.MainPage.SetPopupActionProperty, nameof(AppViewModel.SetAppPopupContentAction));

            menuView.SetBinding(BurgerMenuView.SetMenuHeaderActionProperty, nameof(AppViewModel.PopulateMenuHeaderAction));
            menuView.SetBinding(BurgerMenuView.SetDeviceMenuActionProperty, nameof(AppViewModel.PopulateDeviceMenuAction));
            menuView.SetBinding(BurgerMenuView.NotifyUserActionProperty, nameof(AppViewModel.NotifyUser));

            // Clicked last, once the page and menu are bound to AppModel, to open the device list
            // item at start-up.
            DeviceListMenuItem.OnClick();

            return mainPage;
        }

        protected override async void OnStart()
        {
            // Runs BLE initialisation first. The popup is shown only when Bluetooth is allowed but
            // switched off.
            await EnableBluetooth();

            if (VersionTracking.IsFirstLaunchForCurrentVersion)
            {
            }

            // Not awaited, so OnStart returns while the delayed scan is still pending, and any
            // exception it raises is not observed here.
            StartScanAsync();
        }

        protected override void OnSleep()
        {

        }

        protected override void OnResume()
        {

        }

        private async Task EnableBluetooth()
        {
            await DeviceScanner.BLEManager.Init();

            if (DeviceScanner.BLEManager.IsAllowed && !DeviceScanner.BLEManager.IsEnabled)
                await AppModel.ShowBLEPopup();
        }

        private async Task StartScanAsync()
        {
            // Waits one second before the scan. Both OnStart and the ScanForDevices IPC action go
            // through this delay.
            await Task.Delay(1000);
            // Runs the command on the main thread, because the caller may be an IPC handler on
            // another thread.
            await Device.InvokeOnMainThreadAsync(() => DeviceListModel.ScanCommand.Execute(null));
        }

    }
}
