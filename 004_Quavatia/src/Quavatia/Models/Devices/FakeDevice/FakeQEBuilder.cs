/*
 * Supplies the factory delegates for a fake QE Booster system. ClientConstructor makes a
 * FakeQEClient with a 12-character name limit. GuiConstructor builds a QEBSetModel wired to that
 * client, then a clamping view model over it. It returns a menu stack holding the clamping
 * application followed by the client's own menu items. The client's ready callback only enables or
 * disables the clamping model.
 */
using DalroVex;
using Quavatia.CustomControls;
using Quavatia.Util;
using Quavatia.ViewModels;
using Quavatia.ViewModels.SystemSpecific.QE;
using Quavatia.Views;
using System.Collections.Generic;

namespace Quavatia.Models.Devices.FakeDevice
{
    public static class FakeQEBuilder
    {
        /// <summary>
        /// This identifier is stamped on every client made by ClientConstructor and is read when
        /// each client is created.
        /// </summary>
        public static string DeviceModelID = "QE Fake";

        public static DeviceFactory.UIConstructor GuiConstructor
        {
            get
            {
                return client =>
                {
                    // Default parameters are configured before the models are built, the same way
                    // as in the QE2 builder.
                    QEParametersModel.ConfigureDefault();
                    // The client must be the FakeQEClient made by ClientConstructor. Otherwise the
                    // cast yields null and building the set model throws.
                    FakeQEClient qe = client as FakeQEClient;
                    // Reset, sensor mapping and mapping cancellation are handed to the set model
                    // as delegates bound to this client. In the fake client, mapping always
                    // succeeds and cancelling does nothing.
                    QEBSetModel qeSetModel = new QEBSetModel
                    {
                        Reset = qe.ResetAll
                        ,MapSensor = qe.MapSensor
                        ,CancelMapping = qe.CancelMapping
                    };

                    // The client's sensor replay reads the sensor list through this lambda, so it
                    // picks up the list as it stands whenever it is called.
                    qe.GetSensorsModels = () => qeSetModel.Sensors;

                    // The units model is created once and passed in. Clamping is the only model
                    // here that uses it.
                    QEStrainUnitsViewModel unitsViewModel = QEStrainUnitsViewModel.Default();

                    ClampingViewModel clampingModel = ClampingViewModel.QEBooster(qeSetModel, unitsViewModel);

                    // Only the clamping model follows the ready state. There is no IPC state to
                    // push or pop for this device.
                    qe.OnDeviceIsReady = isDeviceReady => clampingModel.IsEnabled = isDeviceReady;

                    // Menu items
                    List<MenuItemViewModel> menuItems = new List<MenuItemViewModel>()
                    {
                        new MenuItemViewModel()
                        {
                            // The Applications group has a single child, clamping analysis. The
                            // client's own items are appended after it.
                            Label = Resx.AppResources.Applications
                            ,Children = new System.Collections.ObjectModel.ObservableCollection<MenuItemViewModel>{
                                new MenuItemViewModel()
                                {
                                    GroupName = Resx.AppResources.InjectionMouldingNDieCasting
                                    ,Label = Resx.AppResources.ClampingAnalysis
                                    ,View = new ApplicationView()
                                    {
                                        Pages = new System.Collections.ObjectModel.ObservableCollection<ApplicationPageViewModel>()
                                        {
                                            new ApplicationPageViewModel()
                                            {
                                                // Same three pages as the QE2 clamping application:
                                                // measurement, chart and settings. Each binds to its
                                                // own part of clampingModel.
                                                Icon = CustomIcons.ClampUnit_Close
                                                ,IconFontFamily = "CustomIcons"
                                                ,Name = Resx.AppResources.MeasureMenuItem
                                                ,View = new QEMeasurementView()
                                                {
                                                    BindingContext = clampingModel.MeasurementVM
                                                }
                                            }
                                            ,new ApplicationPageViewModel()
                                            {
                                                Icon = CustomIcons.StatsDots
                                                ,IconFontFamily = "CustomIcons"
                                                ,Name = Resx.AppResources.ChartMenuItem
                                                ,View = new ChartWidget()
                                                {
                                                    BindingContext = clampingModel.ChartVM
                                                }
                                            }
                                            ,new ApplicationPageViewModel()
                                            {
                                                Icon = "\uE8B8"
                                                ,IconFontFamily = "GoogleIconsRound"
                                                ,Name = Resx.AppResources.SettingsMenuItem
                                                ,View = new SettingsView()
                                                {
                                                    BindingContext = clampingModel.Settings
                                                }
                                            }
                                        }
                                    }
                                    ,OnSelectionChanged = isSelected =>
                                    {
                                        // The model listens for notifications only while its menu
                                        // item is selected. There is no status refresh and no
                                        // motion-sensor change, unlike the QE2 variant.
                                        if (isSelected)
                                        {
                                            clampingModel.SubscribeToNotifications();
                                        }
                                        else
                                        {
                                            clampingModel.UnsubscribeFromNotifications();
                                        }
                                    }
                                }
                            }
                        }
                    };
                    // Other menu items
                    menuItems.AddRange((client as FakeQEClient).MenuItems);

                    // The stack receives the Applications group first, then the client's
                    // About/config item appended from MenuItems.
                    MenuItemStack menuItemStack = new MenuItemStack();
                    foreach (MenuItemViewModel MIVM in menuItems)
                    {
                        menuItemStack.AddItem(MIVM);
                    }

                    return menuItemStack;
                };
            }
        }

        public static DeviceFactory.DeviceClientConstructor ClientConstructor
        {
            get
            {
                return (device) =>
                {
                    FakeQEClient client = new FakeQEClient(device) { Identifier = DeviceModelID };
                    // The name limit is set after construction. ConfigViewModel is therefore
                    // already the QEBoosterConfigViewModel created in the client's constructor.
                    client.ConfigViewModel.SupportedNameLength = 12;
                    return client;
                };
            }
        }

        public static ComImplConstructor DeviceConstructor
        {
            get
            {
                // The fake device is built from the stem the factory passes in.
                return (stem) => new FakeDevice(stem);
            }
        }

        public static DeviceFactory.MenuHeaderConstructor HeaderConstructor
        {
            get
            {
                // A single-device status view is used as the header, with a QE Booster image.
                return () => new DeviceStatusView()
                {
                    ImageSource = "QE_Booster.png"
                };
            }
        }
    }
}
