/*
 * Builds the device factory for the booster model, and defines every constructor itself. Scanning
 * matches advertisements by manufacturer and by the ASCII bytes of the model ID. A matched stem is
 * resolved to a BLE device, wrapped in a BLEQEBoosterClient, and listed with a battery level
 * parsed from the advertisement's first byte. The GUI constructor binds a set model to the
 * client's reset and sensor-mapping methods and derives a clamping view model. It returns a menu
 * with the clamping application followed by the client's own menu items.
 */
using Quavatia.CustomControls;
using Quavatia.ViewModels;
using Quavatia.ViewModels.SystemSpecific.QE;
using Quavatia.Views;
using System.Collections.Generic;
using System.Text;
using Quavatia.Util;

namespace Quavatia.Devices
{
    public static class QEBoosterBuilder
    {
        /// <summary>
        /// Contains a space, so ASCII.GetBytes gives the four bytes 0x51 0x45 0x20 0x42 that Filter
        /// places in the profile.
        /// </summary>
        public static string DeviceModelID = "QE B";

        /// <summary>
        /// Uses the plain DeviceFactory, with one client, GUI, header and view-model constructor,
        /// all taken from this class. Each read builds a new factory.
        /// </summary>
        public static DeviceFactory Factory
        {
            get => new DeviceFactory
            {
                Filter = Filter,
                ComDeviceConstructor = DeviceConstructor,
                ClientConstructor = ClientConstructor,
                GuiConstructor = GuiConstructor,
                DeviceMenuHeaderConstructor = MenuHeaderViewConstructor,
                DeviceVMConstructor = ViewModelConstructor
            };
        }

        /// <summary>
        /// Each read gives a new filter that takes only the scanner's BLEManager and the
        /// manufacturer and model profile. App.DeviceScanner must already be set when this runs.
        /// </summary>
        public static DalroVex.DeviceProfileFilter Filter
        {
            get => new DalroVex.DeviceProfileFilter
                (App.DeviceScanner.BLEManager,
                new DalroVex.DeviceProfile
                {
                    ManufacturerID = DalroVex.DeviceProfile.Manufacturer.Daytum,
                    DeviceModelID = ASCIIEncoding.ASCII.GetBytes(DeviceModelID)
                }
                );
        }

        /// <summary>
        /// Each call creates a fresh DeviceStatusView showing QE_Booster.png.
        /// </summary>
        public static DeviceFactory.MenuHeaderConstructor MenuHeaderViewConstructor
        {
            get => new DeviceFactory.MenuHeaderConstructor(() => new DeviceStatusView
            {
                ImageSource = "QE_Booster.png"
            });
        }

        public static DeviceFactory.UIConstructor GuiConstructor
        {
            get => new DeviceFactory.UIConstructor((client) =>
            {
                // Runs first in each GUI build, before the booster set model is created.
                Models.QEParametersModel.ConfigureDefault();

                //inicializar modelo de datos del dispositivo.
                var qeClient = client as BLEQEBoosterClient;
                // The client must be a BLEQEBoosterClient, or the null from the as-cast makes this
                // initializer throw. Reset and the two mapping actions are bound to this client
                // instance.
                var qeSetModel = new Models.QEBSetModel
                {
                    Reset = qeClient.ResetAll,
                    MapSensor = qeClient.MapSensor,
                    CancelMapping = qeClient.CancelMapping
                };

                // Evaluated on each call, so the client reads the set model's current Sensors.
                qeClient.GetSensorsModels = () => qeSetModel.Sensors;

                var strainUnits = QEStrainUnitsViewModel.Default();
                // The clamping model receives the same strain-units instance created just above.
                var clampingModel = ClampingViewModel.QEBooster(qeSetModel, strainUnits);

                // Assignment replaces any earlier handler; each readiness report directly sets
                // whether the clamping view is enabled.
                qeClient.OnDeviceIsReady = (bool isDeviceReady) => clampingModel.IsEnabled = isDeviceReady;

                //construir menú del dispositivo.
                var menu = new MenuItemStack();
                var deviceMenuItems = new List<MenuItemViewModel>();
                // One Applications entry holding the clamping-analysis app, with measure, chart
                // and settings pages over one clamping model.
                deviceMenuItems.Add(new MenuItemViewModel
                {
                    Label = Resx.AppResources.Applications,
                    Children = new System.Collections.ObjectModel.ObservableCollection<MenuItemViewModel>
                    {
                        new MenuItemViewModel
                        {
                            GroupName = Resx.AppResources.InjectionMouldingNDieCasting,
                            Label = Resx.AppResources.ClampingAnalysis,
                            View = new ApplicationView
                            {
                                Pages = new System.Collections.ObjectModel.ObservableCollection<ApplicationPageViewModel>
                                {
                                    new ApplicationPageViewModel {
                                        Icon = CustomIcons.ClampUnit_Close,
                                        IconFontFamily = "CustomIcons",
                                        Name = Resx.AppResources.MeasureMenuItem,
                                        View = new QEMeasurementView { BindingContext = clampingModel.MeasurementVM } },
                                    new ApplicationPageViewModel {
                                        Icon = CustomIcons.StatsDots,
                                        IconFontFamily = "CustomIcons",
                                        Name = Resx.AppResources.ChartMenuItem,
                                        View = new ChartWidget { BindingContext = clampingModel.ChartVM } },
                                    new ApplicationPageViewModel {
                                        Icon = "\uE8B8",
                                        IconFontFamily = "GoogleIconsRound",
                                        Name = Resx.AppResources.SettingsMenuItem,
                                        View = new SettingsView { BindingContext = clampingModel.Settings } }
                                }
                            },
                            OnSelectionChanged = delegate (bool value)
                            {
                                // Notification subscription follows the app's selection state; no
                                // status refresh is made on selection.
                                if (value) clampingModel.SubscribeToNotifications();
                                else clampingModel.UnsubscribeFromNotifications();
                            }
                        }
                    }
                });

                // The builder's own items go into the stack first.
                foreach (var item in deviceMenuItems) menu.AddItem(item);
                // The client's MenuItems are appended after Applications. This cast also needs a
                // BLEQEBoosterClient, or the loop throws on null.
                foreach (var item in (client as BLEQEBoosterClient).MenuItems) menu.AddItem(item);

                return menu;
            });
        }

        public static DeviceFactory.DeviceClientConstructor ClientConstructor
        {
            get => new DeviceFactory.DeviceClientConstructor((device) =>
            {
                // The device is cast with as, so a device of another type reaches the client
                // constructor as null.
                var client = new BLEQEBoosterClient(device as DalroVex.Bluetooth.BLEDeviceBase);
                // Identifier takes the value DeviceModelID has at the moment the client is
                // created. The config view model's SupportedNameLength is set to 12.
                client.Identifier = DeviceModelID;
                client.ConfigViewModel.SupportedNameLength = 12;
                return client;
            });
        }

        public static DalroVex.ComImplConstructor DeviceConstructor
        {
            get => new DalroVex.ComImplConstructor((stem) =>
            {
                // Resolves the scanned stem to a device through the shared BLEManager.
                return App.DeviceScanner.BLEManager.GetBleDevice(stem);
            });
        }

        public static DeviceFactory.VMConstructor ViewModelConstructor
        {
            // Each list view model carries the model ID and an AdditionalInfo parsed from the same
            // stem's advertisement.
            get => new DeviceFactory.VMConstructor(args=> new DeviceViewModel(args, DeviceModelID)
            {
                AdditionalInfo = new DalroVex.AdvertisementInfo(args.Stem)
                {
                    ParseBinaryInfo = delegate (byte[] binary)
                    {
                        // Each parse returns a new dictionary holding one entry under the key
                        // "BatteryLevel".
                        var dict = new Dictionary<string, object>();
                        // Only the first payload byte is read, as the battery level: a byte of
                        // 0x4B gives BatteryLevel 75. An empty array throws
                        // IndexOutOfRangeException, and the charge state is always set to
                        // Discharging.
                        dict.Add("BatteryLevel", new BatteryViewModel() { BatteryLevel = binary[0], BatteryChargeState = Quavatia.Models.Sensors.Interfaces.StatusEnum.Discharging });
                        return dict;
                    }
                }
            });
        }
    }
}
