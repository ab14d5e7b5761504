/*
 * Builds the factory for the S variant of the same sensor set. Every piece comes from
 * QE2008WBuilder except its own network GUI, which wires the aggregator client to an eight-sensor
 * set model and offers only clamping analysis and an About page. Readiness here only toggles the
 * clamping model's IsEnabled, with no app-state push, and the set model gets no AcquireBurst
 * action. QE2008W_S_GPS_Builder reuses this network GUI.
 */
using Syncfusion.XForms.Graphics;
using Syncfusion.XForms.ComboBox;

using DalroVex;

using Quavatia.Views;
using Quavatia.Models.Devices;
using Quavatia.Models;
using Quavatia.ViewModels;
using Quavatia.CustomControls;
using Quavatia.Resx;
using Quavatia.ViewModels.SystemSpecific.QE;
using Quavatia.Views.SystemSpecific.QE.QE2008;
using Quavatia.Util;

namespace Quavatia.Devices
{
    /// <summary>
    /// The network view model passes hasStandalonePopup: false, so these sets offer no standalone
    /// popup in network mode.
    /// </summary>
    class QE2008W_S_Builder
    {
        /// <summary>
        /// Used by Factory below as the filter's ASCII model ID and as the Identifier for the
        /// network and standalone clients.
        /// </summary>
        public static string DeviceModelID = "QE2S";

        /// <summary>
        /// Each read builds a new factory. NetworkGuiConstructor here resolves to this class's own
        /// member, while all other pieces come from QE2008WBuilder.
        /// </summary>
        public static DeviceFactory Factory => new MultiDeviceFactory
        {
            Filter = QE2008WBuilder.Filter(DeviceProfile.Manufacturer.Alrania, DeviceModelID),

            ComDeviceConstructor = QE2008WBuilder.DeviceConstructor,

            NetworkMenuHeaderConstructor = QE2008WBuilder.NetworkMenuHeaderConstructor("QE2008W_S.png"),

            NetworkClientConstructor = QE2008WBuilder.NetworkClientConstructor(DeviceModelID),

            NetworkGuiConstructor = NetworkGuiConstructor,

            NetworkDeviceViewModelConstructor = QE2008WBuilder.NetworkViewModelConstructor(DeviceModelID, "QE2008-W-S Set", hasStandalonePopup: false),

            StandAloneClientConstructor = QE2008WBuilder.StandAloneClientConstructor(DeviceModelID),

            StandAloneMenuHeaderConstructor = QE2008WBuilder.StandAloneMenuHeaderConstructor("QE2008W_S.png"),

            StandAloneGuiConstructor = QE2008WBuilder.StandAloneGuiConstructor,

            StandAloneDeviceViewModelConstructor = QE2008WBuilder.StandAloneViewModelConstructor(DeviceModelID)
        };

        /// <summary>
        /// Builds the S variant's networked GUI. It configures QE defaults, wires the set model to
        /// the client, adds eight sensors, exposes them to the client and creates one clamping
        /// model. A non-BLEQEAggregatorClient makes the cast yield null and the first member access
        /// throw.
        /// </summary>
        public static DeviceFactory.UIConstructor NetworkGuiConstructor => new DeviceFactory.UIConstructor(client =>
        {
            QEParametersModel.ConfigureDefault();
            // Both this variable and the inline casts below refer to the same client, so the set
            // model's actions all target one instance.
            var aggregateClient = client as BLEQEAggregatorClient;

            var qeSetModel = new QE2WSetModel
            {
                Reset = (client as BLEQEAggregatorClient).ResetAll,
                InitMotionClient = (client as BLEQEAggregatorClient).InitMotionClient,
                StopMotionClient = (client as BLEQEAggregatorClient).StopMotionClient,
                ReadAndPlotBurstMeasurements = aggregateClient.ReadAndPlotBurstMeasurements
            };
            // Eight calls before GetSensorsModels is assigned, the same count as the full variant
            // and MaxAmountOfDevices = 8.
            qeSetModel.IncreaseSensorList();
            qeSetModel.IncreaseSensorList();
            qeSetModel.IncreaseSensorList();
            qeSetModel.IncreaseSensorList();
            qeSetModel.IncreaseSensorList();
            qeSetModel.IncreaseSensorList();
            qeSetModel.IncreaseSensorList();
            qeSetModel.IncreaseSensorList();

            // The captured set model is read on each call, so the client sees the live sensor
            // collection.
            aggregateClient.GetSensorsModels = () => qeSetModel.Sensors;

            // false as the third argument distinguishes this variant's clamping setup from
            // QE2008WBuilder, which passes true.
            var clampingModel = ClampingViewModel.QE2008W(qeSetModel, QEStrainUnitsViewModel.Default(), false);
            // Readiness only enables or disables clamping. No app state is pushed or popped,
            // unlike the full variant.
            aggregateClient.OnDeviceIsReady = (isDeviceReady) =>
            {
                clampingModel.IsEnabled = isDeviceReady;
            };
            return new MenuItemStack
            {
                // Main menu definition

                new MenuItemViewModel {Label=AppResources.Applications, Children=new System.Collections.ObjectModel.ObservableCollection<MenuItemViewModel>
                {
                    // Clamping Analysis

                    new MenuItemViewModel
                    {
                        // Same three clamping pages as QE2008WBuilder, bound to this instance's
                        // sub-models.
                        GroupName = AppResources.InjectionMouldingNDieCasting, View = new ApplicationView
                        {
                            Pages = new System.Collections.ObjectModel.ObservableCollection<ApplicationPageViewModel>
                            {
                                new ApplicationPageViewModel
                                {
                                    Name = AppResources.MeasureMenuItem, Icon = CustomIcons.ClampUnit_Close, IconFontFamily = "CustomIcons",
                                    View = new Views.QEMeasurementView { BindingContext = clampingModel.MeasurementVM }
                                },
                                new ApplicationPageViewModel
                                {
                                    Name = AppResources.ChartMenuItem, Icon = CustomIcons.StatsDots, IconFontFamily = "CustomIcons",
                                    View = new ChartWidget { BindingContext = clampingModel.ChartVM }
                                },

                                new ApplicationPageViewModel
                                {
                                    Name = AppResources.SettingsMenuItem, Icon = "\ue8b8", IconFontFamily = "GoogleIconsRound",
                                    View = new SettingsView { BindingContext = clampingModel.Settings }
                                }
                            }
                        },
                        Label = AppResources.ClampingAnalysis,

                        OnSelectionChanged = (value) =>
                        {
                            // The subscription is set up before RefreshStatus, and deselecting
                            // only unsubscribes.
                            if (value)
                            {
                                clampingModel.SubscribeToNotifications();
                                clampingModel.RefreshStatus();
                            }
                            else
                                clampingModel.UnsubscribeFromNotifications();
                        }
                    },

                }},

                // About

                new MenuItemViewModel()
                {
                    Label = AppResources.About,
                    View = new InfoView() {BindingContext = ( client as BLEQEAggregatorClient).SystemInfo
                }}
            };
        });
    }
}
