/*
 * Builds the device factory for the QE2D model. It reuses QE2008WBuilder for the filter,
 * connection, headers, clients and view models, and supplies only its own networked GUI. The GUI
 * constructor takes an aggregator client and creates a set model whose reset, motion and
 * burst-reading actions call that client. It grows the set's sensor list, derives a clamping view
 * model, and connects the client's sensor and readiness callbacks to these models. The result is a
 * menu stack with an Applications entry, grouped under die casting, followed by an About entry.
 */
using Quavatia.CustomControls;
using Quavatia.Models;
using Quavatia.ViewModels;
using Quavatia.ViewModels.SystemSpecific.QE;
using Quavatia.Views;
using System.Collections.Generic;
using Quavatia.Util;

namespace Quavatia.Devices
{
    class QE2008W_D_Builder
    {
        /// <summary>
        /// Passed to the shared filter, client and view-model constructors each time Factory is
        /// read. Because it is a writable static, a change only reaches factories built later. Its
        /// ASCII bytes are 0x51 0x45 0x32 0x44.
        /// </summary>
        public static string DeviceModelID = "QE2D";

        /// <summary>
        /// A new MultiDeviceFactory is built on every read. Both the network and stand-alone
        /// headers use QE2008W_D.png.
        /// </summary>
        public static DeviceFactory Factory
        {
            get=> new MultiDeviceFactory
            {
                Filter = QE2008WBuilder.Filter(DalroVex.DeviceProfile.Manufacturer.Daytum, DeviceModelID),
                ComDeviceConstructor = QE2008WBuilder.DeviceConstructor,
                NetworkMenuHeaderConstructor = QE2008WBuilder.NetworkMenuHeaderConstructor("QE2008W_D.png"),
                NetworkClientConstructor = QE2008WBuilder.NetworkClientConstructor(DeviceModelID),
                NetworkGuiConstructor = NetworkGuiConstructor,
                NetworkDeviceViewModelConstructor = QE2008WBuilder.NetworkViewModelConstructor(DeviceModelID, "QE2008-W-D Set", false),
                StandAloneClientConstructor = QE2008WBuilder.StandAloneClientConstructor(DeviceModelID),
                StandAloneMenuHeaderConstructor = QE2008WBuilder.StandAloneMenuHeaderConstructor("QE2008W_D.png"),
                StandAloneGuiConstructor = QE2008WBuilder.StandAloneGuiConstructor,
                StandAloneDeviceViewModelConstructor = QE2008WBuilder.StandAloneViewModelConstructor(DeviceModelID)
            };
        }

        public static DeviceFactory.UIConstructor NetworkGuiConstructor
        {
            get => new DeviceFactory.UIConstructor((client) =>
            {
                // Called at the start of every GUI build, before the set and clamping models
                // exist.
                QEParametersModel.ConfigureDefault();

                //inicializar modelo de datos del dispositivo.
                var qeClient = client as BLEQEAggregatorClient;
                // Requires a BLEQEAggregatorClient. Any other client type makes the as-cast null,
                // and this initializer then throws on qeClient.ResetAll. The delegates are bound
                // to this client instance.
                var qeSetModel = new QE2WSetModel
                {
                    Reset = qeClient.ResetAll,
                    InitMotionClient = qeClient.InitMotionClient,
                    StopMotionClient = qeClient.StopMotionClient,
                    ReadAndPlotBurstMeasurements = qeClient.ReadAndPlotBurstMeasurements
                };

                // Eight calls in a row. They finish before the client's GetSensorsModels is set
                // and before the clamping model is derived from the set.
                qeSetModel.IncreaseSensorList();
                qeSetModel.IncreaseSensorList();
                qeSetModel.IncreaseSensorList();
                qeSetModel.IncreaseSensorList();
                qeSetModel.IncreaseSensorList();
                qeSetModel.IncreaseSensorList();
                qeSetModel.IncreaseSensorList();
                qeSetModel.IncreaseSensorList();

                // Deferred read: each call returns the set model's Sensors as they are at that
                // moment.
                qeClient.GetSensorsModels = () => qeSetModel.Sensors;

                var clampingModel = ClampingViewModel.QE2008W(qeSetModel, QEStrainUnitsViewModel.Default(), false);

                // Replaces, rather than adds to, the client's readiness handler; each report sets
                // whether the clamping view is enabled.
                qeClient.OnDeviceIsReady = delegate (bool isDeviceReady)
                {
                    clampingModel.IsEnabled = isDeviceReady;
                };

                //construir menú del dispositivo.
                var menu = new MenuItemStack();
                var deviceMenuItems = new List<MenuItemViewModel>();
                // A single Applications entry with one clamping-analysis child. Its measure, chart
                // and settings pages all bind to parts of one clamping model.
                deviceMenuItems.Add(new MenuItemViewModel
                {
                    Label = Resx.AppResources.Applications,
                    Children = new System.Collections.ObjectModel.ObservableCollection<MenuItemViewModel>
                    {
                        new MenuItemViewModel
                        {
                            GroupName = Resx.AppResources.DieCasting,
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
                                // Subscription comes before the status refresh when the app is
                                // selected; deselection unsubscribes.
                                if (value)
                                {
                                    clampingModel.SubscribeToNotifications();
                                    clampingModel.RefreshStatus();
                                }
                                else clampingModel.UnsubscribeFromNotifications();
                            }
                        }
                    }
                });

                // About page bound to the aggregator client's SystemInfo.
                deviceMenuItems.Add(new MenuItemViewModel { View = new InfoView { BindingContext = (client as BLEQEAggregatorClient).SystemInfo }, Label = Resx.AppResources.About });

                // Applications is added first, then About.
                foreach (var item in deviceMenuItems) menu.AddItem(item);

                return menu;
            });
        }
    }
}
