/*
 * Supplies the delegates a device factory uses to assemble a fake QE2008-W system.
 * ClientConstructor creates the FakeQE2Client and DeviceConstructor wraps the device stem.
 * GuiConstructor takes that client and builds a sensor set model, then the clamping, bending and
 * CPP view models. It wires all of them to the client's callbacks and returns a menu stack of
 * their views. HeaderConstructor supplies the status header shown above the menu. The view models
 * are shared by the device-ready callback and by the menu selection handlers, so enabling, IPC
 * state and notification subscriptions all act on the same instances.
 */
using System.Collections.Generic;
using DalroVex;
using Quavatia.CustomControls;
using Quavatia.Models.Devices.FakeDevice.QE2008_W;
using Quavatia.ViewModels;
using Quavatia.ViewModels.SystemSpecific.QE;
using Quavatia.ViewModels.SystemSpecific.QE.QE2008;
using Quavatia.Views;
using Quavatia.Views.SystemSpecific.QE.QE2008;
using Quavatia.Util;

namespace Quavatia.Models.Devices.FakeDevice
{
    public static class FakeQE2Builder
    {
        /// <summary>
        /// Every client created by ClientConstructor is stamped with this identifier. The field is
        /// static and writable, and it is read each time a client is built.
        /// </summary>
        public static string DeviceModelID = "QE2 Fake";

        /// <summary>
        /// Each call of the returned delegate builds a new, independent set of models and views for
        /// the client it receives.
        /// </summary>
        public static DeviceFactory.UIConstructor GuiConstructor
        {
            get
            {
                return client =>
                {
                    // Runs before any view model is created, so every model below is built after
                    // the default parameters are configured.
                    QEParametersModel.ConfigureDefault();

                    // The factory must pass the client made by ClientConstructor. With any other
                    // type the cast yields null and the next member access throws.
                    FakeQE2Client qe2Client = client as FakeQE2Client;
                    // The set model receives its actions as delegates bound to this client, so
                    // reset, motion start and stop, and burst acquisition are all handled by the
                    // fake client.
                    QE2WSetModel qeSetModel = new QE2WSetModel
                    {
                        Reset = qe2Client.ResetAll
                        ,InitMotionClient = qe2Client.InitMotionClient
                        ,StopMotionClient = qe2Client.StopMotionClient
                        ,AcquireBurst = qe2Client.AcquireBurst
                        ,ReadAndPlotBurstMeasurements = qe2Client.ReadAndPlotBurstMeasurements
                    };
                    // IncreaseSensorList is called eight times in a row before the sensor list is
                    // shared with the client.
                    qeSetModel.IncreaseSensorList();
                    qeSetModel.IncreaseSensorList();
                    qeSetModel.IncreaseSensorList();
                    qeSetModel.IncreaseSensorList();
                    qeSetModel.IncreaseSensorList();
                    qeSetModel.IncreaseSensorList();
                    qeSetModel.IncreaseSensorList();
                    qeSetModel.IncreaseSensorList();

                    // The lambda reads qeSetModel.Sensors each time it is invoked, so the client
                    // always sees the current list and never a copy taken here.
                    qe2Client.GetSensorsModels = () => qeSetModel.Sensors;
                        
                    // The clamping, bending and CPP models all wrap the same qeSetModel, so they
                    // work over one shared sensor list.
                    ClampingViewModel clampingModel = ClampingViewModel.QE2008W(qeSetModel, QEStrainUnitsViewModel.Default(), true);
                    BendingViewModel bendingModel = new BendingViewModel(qeSetModel);
                    CPPViewModel cppModel = new CPPViewModel(qeSetModel);
                    // The app state holds the client together with the clamping model. It is
                    // pushed to and popped from the IPC controller as the device becomes ready or
                    // stops being ready.
                    IPC.QE2008WAppState appState = new IPC.QE2008WAppState(client, clampingModel);

                    // The client invokes this with true once it is ready and with false otherwise.
                    // All three applications are enabled or disabled together.
                    qe2Client.OnDeviceIsReady = isDeviceReady =>
                    {
                        clampingModel.IsEnabled = isDeviceReady;
                        bendingModel.IsEnabled = isDeviceReady;
                        cppModel.IsEnabled = isDeviceReady;
                        // Push and Pop are paired on the same appState instance, so every
                        // ready/not-ready cycle adds and then removes one entry.
                        if (isDeviceReady) IPC.Controller.Push(appState); else IPC.Controller.Pop(appState);
                    };

                    // Menu items
                    List<MenuItemViewModel> menuItems = new List<MenuItemViewModel>()
                    {
                        new MenuItemViewModel()
                        {
                            // The top menu level is an Applications group with three children
                            // (clamping, bending, CPP), followed by an About item bound to the
                            // client's SystemInfo.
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
                                                // The clamping item has three pages: measurement,
                                                // chart and settings. Each page binds to a different
                                                // part of clampingModel.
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
                                        // Selecting and deselecting a menu item are paired, so
                                        // each application listens for notifications only while
                                        // its item is selected.
                                        if (isSelected)
                                        {
                                            // The clamping application sets MotionSensors to 2
                                            // before subscribing and refreshing. The bending
                                            // application sets 4, so the value follows whichever
                                            // item was selected last.
                                            qe2Client.MotionSensors = 2;
                                            clampingModel.SubscribeToNotifications();
                                            // The status is refreshed right after subscribing, so
                                            // the view shows the current state without waiting for
                                            // the next notification.
                                            clampingModel.RefreshStatus();
                                        }
                                        else
                                        {
                                            clampingModel.UnsubscribeFromNotifications();
                                        }
                                    }
                                }
                                ,new MenuItemViewModel()
                                {
                                    GroupName = Resx.AppResources.InjectionMouldingNDieCasting
                                    ,Label = Resx.AppResources.Bending
                                    ,View = new ApplicationView()
                                    {
                                        Pages = new System.Collections.ObjectModel.ObservableCollection<ApplicationPageViewModel>()
                                        {
                                            new ApplicationPageViewModel()
                                            {
                                                // Bending has two pages. Its settings page binds to
                                                // the static BendingViewModel.Settings, not to the
                                                // bendingModel instance.
                                                Icon = CustomIcons.Bending
                                                ,IconFontFamily = "CustomIcons"
                                                ,Name = Resx.AppResources.Bending
                                                ,View = new BendingView()
                                                {
                                                    BindingContext = bendingModel
                                                }
                                            }
                                            ,new ApplicationPageViewModel()
                                            {
                                                Icon = "\uE8B8"
                                                ,IconFontFamily = "GoogleIconsRound"
                                                ,Name = Resx.AppResources.SettingsMenuItem
                                                ,View = new SettingsView()
                                                {
                                                    BindingContext = BendingViewModel.Settings
                                                }
                                            }
                                        }
                                    }
                                    ,OnSelectionChanged = isSelected =>
                                    {
                                        if (isSelected)
                                        {
                                            // The client's motion-sensor count is overwritten
                                            // here. Switching from clamping to bending changes it
                                            // from 2 to 4.
                                            qe2Client.MotionSensors = 4;
                                            bendingModel.SubscribeToNotifications();
                                            bendingModel.RefreshStatus();
                                        }
                                        else
                                        {
                                            bendingModel.UnsubscribeFromNotifications();
                                        }
                                    }
                                }
                                ,new MenuItemViewModel()
                                {
                                    GroupName = Resx.AppResources.InjectionMouldingNDieCasting
                                    ,Label = Resx.AppResources.CPP
                                    ,View = new ApplicationView()
                                    {
                                        Pages = new System.Collections.ObjectModel.ObservableCollection<ApplicationPageViewModel>()
                                        {
                                            new ApplicationPageViewModel()
                                            {
                                                Icon = CustomIcons.StatsDots
                                                ,IconFontFamily = "CustomIcons"
                                                ,Name = Resx.AppResources.ChartMenuItem
                                                ,View = new ChartWidget()
                                                {
                                                    BindingContext = cppModel
                                                }
                                            }
                                            ,new ApplicationPageViewModel()
                                            {
                                                Icon = "\uE8B8"
                                                ,IconFontFamily = "GoogleIconsRound"
                                                ,Name = Resx.AppResources.SettingsMenuItem
                                                ,View = new SettingsView()
                                                {
                                                    BindingContext = cppModel.Settings
                                                }
                                            }
                                        }
                                    }
                                    ,OnSelectionChanged = isSelected =>
                                    {
                                        if (isSelected)
                                        {
                                            // On selection, the CPP item opens the model's warning
                                            // dialog as page popup content before subscribing.
                                            // Unlike clamping and bending, it does not refresh its
                                            // status.
                                            App.AppModel.SetPagePopupContentAction(new DialogPopupContent() { BindingContext = cppModel.WarningDialog }, null, false);
                                            cppModel.SubscribeToNotifications();
                                        }
                                        else
                                        {
                                            // Hiding the warning dialog on deselection keeps the
                                            // popup from lingering over another application.
                                            cppModel.WarningDialog.IsVisible = false;
                                            cppModel.UnsubscribeFromNotifications();
                                        }
                                    }
                                }
                            }
                        }
                        ,new MenuItemViewModel() { View = new InfoView() { BindingContext = (client as FakeQE2Client).SystemInfo }, Label = Resx.AppResources.About }
                    };

                    // Items are added in list order, so the Applications group comes before About.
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
                // The device handed in by the factory is passed straight to the client, and the
                // client's Identifier is set to DeviceModelID.
                return (device) => new FakeQE2Client(device) { Identifier = DeviceModelID };
            }
        }

        public static ComImplConstructor DeviceConstructor
        {
            get
            {
                // The fake device is built from the stem the factory passes in. Both fake builders
                // use this same device type.
                return (stem) => new FakeDevice(stem);
            }
        }

        public static DeviceFactory.MenuHeaderConstructor HeaderConstructor
        {
            get
            {
                // A multi-device status view is used as the header, with a QE2008-W image.
                return () => new MultiDeviceStatusView()
                {
                    ImageSource = "QE2008W.png"
                };
            }
        }
    }
}
