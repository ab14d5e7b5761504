/*
 * Assembles device factories for one family of BLE sensor sets. Each factory pairs a scan filter
 * on manufacturer and ASCII model ID with constructors for the BLE device, the client, the menu
 * header, the GUI and the device view model, in a networked and a standalone variant. The second
 * class supplies these pieces as static members, and the first reuses all of them with another
 * manufacturer value and model ID. In networked mode the GUI builds an eight-sensor set model,
 * gives the aggregator client a callback that reads those sensors, and ties clamping, bending and
 * CPP views to the client's readiness callback. Standalone mode wraps one virtual sensor with
 * calibration and configuration views.
 */
using System.Linq;
using System.Text;
using System.Collections.Generic;

using Xamarin.Forms;
using Syncfusion.XForms.Graphics;
using Syncfusion.XForms.ComboBox;

using DalroVex;
using DalroVex.Bluetooth;

using Quavatia.Util;
using Quavatia.IPC;
using Quavatia.Views;
using Quavatia.Models;
using Quavatia.Models.Devices;
using Quavatia.ViewModels;
using Quavatia.CustomControls;
using Quavatia.ViewModels.SystemSpecific.QE;
using Quavatia.Resx;
using Quavatia.Models.Devices.Scanning;
using Quavatia.ViewModels.SystemSpecific.QE.QE2008;
using Quavatia.Views.SystemSpecific.QE.QE2008;
using Quavatia.Models.Sensors.Interfaces;

namespace Quavatia.Devices
{
    /// <summary>
    /// Builds the same factory shape as QE2008WBuilder and reuses each of its constructors. Only
    /// the manufacturer value and the model ID differ, and that model ID also flows into the
    /// network client, network view model, standalone client and standalone view model.
    /// </summary>
    class QE2008WBuilder_Temporal
    {
        /// <summary>
        /// This one string is the ASCII model ID matched by the scan filter and the Identifier
        /// stamped on both kinds of client. It is also the model ID handed to both view model
        /// constructors, so changing it changes all of them together.
        /// </summary>
        public static string DeviceModelID = "QEW+";

        /// <summary>
        /// Expression-bodied, so each read of Factory builds a fresh MultiDeviceFactory with new
        /// constructor delegates rather than returning a shared instance.
        /// </summary>
        public static DeviceFactory Factory => new MultiDeviceFactory
        {
            Filter = QE2008WBuilder.Filter(DeviceProfile.Manufacturer.BelvoVo, DeviceModelID),

            ComDeviceConstructor = QE2008WBuilder.DeviceConstructor,

            NetworkMenuHeaderConstructor = QE2008WBuilder.NetworkMenuHeaderConstructor("QE2008W.png"),

            NetworkClientConstructor = QE2008WBuilder.NetworkClientConstructor(DeviceModelID),

            NetworkGuiConstructor = QE2008WBuilder.NetworkGuiConstructor,

            NetworkDeviceViewModelConstructor =
                QE2008WBuilder.NetworkViewModelConstructor(DeviceModelID, "QE2008-W Set", hasStandalonePopup: true),

            StandAloneClientConstructor = QE2008WBuilder.StandAloneClientConstructor(DeviceModelID),

            StandAloneMenuHeaderConstructor = QE2008WBuilder.StandAloneMenuHeaderConstructor("QE2008W.png"),

            StandAloneGuiConstructor = QE2008WBuilder.StandAloneGuiConstructor,

            StandAloneDeviceViewModelConstructor = QE2008WBuilder.StandAloneViewModelConstructor(DeviceModelID)
        };
    }

    class QE2008WBuilder
    {
        /// <summary>
        /// Used by Factory below as the filter's ASCII model ID and as the Identifier given to
        /// clients and view models.
        /// </summary>
        public static string DeviceModelID = "QE2W";

        /// <summary>
        /// A device whose advertised stem Name equals this value is treated as not belonging to a
        /// network: NetworkViewModelConstructor clears its name and makes it read-only.
        /// NameIndexPairs maps it to 255, outside the 0–7 slot range.
        /// </summary>
        public static string VirginDeviceIdentifier = "9.9";

        /// <summary>
        /// Maps eight slot names to indices 0–7 as (first digit − 1) × 2 + (second digit − 1). For
        /// example, "3.2" gives 2 × 2 + 1 = 5. The eight entries match the eight IncreaseSensorList
        /// calls and MaxAmountOfDevices = 8 used below.
        /// </summary>
        public static Dictionary<string, int> NameIndexPairs = new Dictionary<string, int>
        {
            { "1.1", 0 },
            { "1.2", 1 },
            { "2.1", 2 },
            { "2.2", 3 },
            { "3.1", 4 },
            { "3.2", 5 },
            { "4.1", 6 },
            { "4.2", 7 },
            { VirginDeviceIdentifier, 255 }
        };

        /// <summary>
        /// Read once, when the type is first initialised. The environment variable wins when it is
        /// set, and the literal is used only when it is absent, so changing the variable later has
        /// no effect on this field.
        /// </summary>
        public static string FirmwareURL = System.Environment.GetEnvironmentVariable("QUAVATIA_FIRMWARE_URL") ?? "https://docs.vendor.example/download?type=product&id=20666&lang=en";

        #region NETWORK
        /// <summary>
        /// Each read builds a new factory. All constructors come from this class's own static
        /// members, so the network and standalone paths share the model ID "QE2W" and the same
        /// header image.
        /// </summary>
        public static DeviceFactory Factory => new MultiDeviceFactory
        {
            Filter = Filter(DeviceProfile.Manufacturer.Alrania, DeviceModelID),

            ComDeviceConstructor = DeviceConstructor,

            NetworkMenuHeaderConstructor = NetworkMenuHeaderConstructor("QE2008W.png"),

            NetworkClientConstructor = NetworkClientConstructor(DeviceModelID),

            NetworkGuiConstructor = NetworkGuiConstructor,

            NetworkDeviceViewModelConstructor = NetworkViewModelConstructor(DeviceModelID, "QE2008-W Set", hasStandalonePopup: true),

            StandAloneClientConstructor = StandAloneClientConstructor(DeviceModelID),

            StandAloneMenuHeaderConstructor = StandAloneMenuHeaderConstructor("QE2008W.png"),

            StandAloneGuiConstructor = StandAloneGuiConstructor,

            StandAloneDeviceViewModelConstructor = StandAloneViewModelConstructor(DeviceModelID)
        };

        /// <summary>
        /// Matches scanned BLE devices on manufacturer plus the model ID as raw ASCII bytes. For
        /// example, "QE2W" becomes the four bytes of its characters, one byte per character. The
        /// sibling builders call this with their own IDs.
        /// </summary>
        public static DeviceProfileFilter Filter(DeviceProfile.Manufacturer manId, string deviceID) =>
            new DeviceProfileFilter(App.DeviceScanner.BLEManager, new DeviceProfile
            {
                ManufacturerID = manId,
                DeviceModelID = Encoding.ASCII.GetBytes(deviceID)
            });

        /// <summary>
        /// Resolves a scanned stem to its BLE device through the shared scanner's BLE manager. All
        /// three builders share this constructor.
        /// </summary>
        public static ComImplConstructor DeviceConstructor => new ComImplConstructor(stem =>
        {
            return App.DeviceScanner.BLEManager.GetBleDevice(stem);
        });
        /// <summary>
        /// Returns a factory delegate, so every header request creates a new MultiDeviceStatusView
        /// carrying the given image.
        /// </summary>
        public static DeviceFactory.MenuHeaderConstructor NetworkMenuHeaderConstructor(string imageSource) =>
           new DeviceFactory.MenuHeaderConstructor(() => new MultiDeviceStatusView
           {
               ImageSource = imageSource
           });

        /// <summary>
        /// Builds the networked GUI in a fixed order. It sets the QE parameter defaults, wires the
        /// set model to the aggregator client's actions, and grows it to eight sensors. Only then
        /// does it expose those sensors to the client, create the three application view models
        /// over the same set model, and register the readiness callback before returning the menu.
        /// </summary>
        public static DeviceFactory.UIConstructor NetworkGuiConstructor => new DeviceFactory.UIConstructor(client =>
        {
            // Init QE parameters view model
            QEParametersModel.ConfigureDefault();

            // The as-cast yields null when the client is any other type, and the member accesses
            // just below would then throw NullReferenceException.
            var aggregateClient = client as BLEQEAggregatorClient;

            // Method groups bind to this particular aggregateClient instance, so the set model's
            // reset, motion, burst and plotting actions always act on the client that built this
            // GUI.
            var qeSetModel = new QE2WSetModel
            {
                Reset = aggregateClient.ResetAll,
                InitMotionClient = aggregateClient.InitMotionClient,
                StopMotionClient = aggregateClient.StopMotionClient,
                AcquireBurst = aggregateClient.AcquireBurst,
                ReadAndPlotBurstMeasurements = aggregateClient.ReadAndPlotBurstMeasurements
            };
            // These eight identical calls sit before GetSensorsModels is assigned, so the client
            // never sees a partially grown list. The count lines up with the eight slot indices in
            // NameIndexPairs and MaxAmountOfDevices = 8.
            qeSetModel.IncreaseSensorList();
            qeSetModel.IncreaseSensorList();
            qeSetModel.IncreaseSensorList();
            qeSetModel.IncreaseSensorList();
            qeSetModel.IncreaseSensorList();
            qeSetModel.IncreaseSensorList();
            qeSetModel.IncreaseSensorList();
            qeSetModel.IncreaseSensorList();

            // The lambda captures qeSetModel and reads Sensors on each call, so the client always
            // gets the set model's current collection rather than a copy taken here.
            aggregateClient.GetSensorsModels = () => qeSetModel.Sensors;

            // Passes true as the third argument, whereas QE2008W_S_Builder passes false for its
            // variant; both use the default strain units.
            var clampingModel = ClampingViewModel.QE2008W(qeSetModel, QEStrainUnitsViewModel.Default(), true);
            var bendingModel = new BendingViewModel(qeSetModel);
            var cppModel = new CPPViewModel(qeSetModel);

            // The app state is built around the client and the clamping model, and the readiness
            // callback below pushes and pops it.
            var appState = new QE2008WAppState(client, clampingModel);

            // On readiness all three application models become enabled before the app state is
            // pushed. On loss of readiness they are disabled and the same appState instance is
            // popped, so push and pop stay paired on one object.
            aggregateClient.OnDeviceIsReady = (isDeviceReady) =>
            {
                clampingModel.IsEnabled = isDeviceReady;
                bendingModel.IsEnabled = isDeviceReady;
                cppModel.IsEnabled = isDeviceReady;
                if (isDeviceReady) Controller.Push(appState); else Controller.Pop(appState);
            };
            return new MenuItemStack
            {
                // Main menu definition

                new MenuItemViewModel {Label=AppResources.Applications, Children=new System.Collections.ObjectModel.ObservableCollection<MenuItemViewModel>
                {
                    // Clamping Analysis

                    new MenuItemViewModel
                    {
                        // Clamping analysis offers three pages: measurement, chart and settings.
                        // Each is bound to a different sub-model of clampingModel.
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
                            // The subscription is set up before RefreshStatus runs. Deselecting
                            // only unsubscribes and does not refresh.
                            if (value)
                            {
                                clampingModel.SubscribeToNotifications();
                                clampingModel.RefreshStatus();
                            }
                            else
                                clampingModel.UnsubscribeFromNotifications();
                        }
                    },

                    // Bending

                    new MenuItemViewModel
                    {
                        GroupName = AppResources.InjectionMouldingNDieCasting,

                        View = new ApplicationView
                        {
                            Pages = new System.Collections.ObjectModel.ObservableCollection<ApplicationPageViewModel>
                            {
                                new ApplicationPageViewModel
                                {
                                    // The settings page below binds to the static
                                    // BendingViewModel.Settings, not to a member of bendingModel,
                                    // so every bending view shares one settings object.
                                    Name = AppResources.Bending, Icon = CustomIcons.Bending, IconFontFamily = "CustomIcons",
                                    View = new BendingView(){ BindingContext = bendingModel }
                                },
                                new ApplicationPageViewModel
                                {
                                    Name = AppResources.SettingsMenuItem, Icon = "\ue8b8", IconFontFamily = "GoogleIconsRound",
                                    View = new SettingsView { BindingContext = BendingViewModel.Settings }
                                }
                            }
                        },
                        Label = AppResources.Bending,

                        OnSelectionChanged = (value) =>
                        {
                            // Same pattern as clamping: subscribe, then refresh on selection, and
                            // unsubscribe on deselection.
                            if (value)
                            {
                                bendingModel.SubscribeToNotifications();
                                bendingModel.RefreshStatus();
                            }
                            else
                                bendingModel.UnsubscribeFromNotifications();
                        }
                    },


                    // CPP (counter pressure)

                    new MenuItemViewModel
                    {
                        GroupName = AppResources.InjectionMouldingNDieCasting,
                        View = new ApplicationView
                        {
                            Pages = new System.Collections.ObjectModel.ObservableCollection<ApplicationPageViewModel>
                            {
                                new ApplicationPageViewModel{ Name = AppResources.ChartMenuItem, View = new ChartWidget{BindingContext = cppModel}, Icon = CustomIcons.StatsDots, IconFontFamily = "CustomIcons"},

                                new ApplicationPageViewModel
                                {
                                    Name = AppResources.SettingsMenuItem, Icon = "\ue8b8", IconFontFamily = "GoogleIconsRound",
                                    View = new SettingsView { BindingContext = cppModel.Settings }
                                }
                            }
                        },
                        Label = AppResources.CPP,

                        OnSelectionChanged = (isSelected) =>
                        {
                            // Unlike the other two applications, selecting CPP installs a popup
                            // bound to its warning dialog and subscribes without a status refresh.
                            // Deselecting hides that dialog before unsubscribing.
                            if (isSelected)
                            {
                                // The popup content is recreated on every selection, with a new
                                // DialogPopupContent bound to the same WarningDialog each time.
                                App.AppModel.SetPagePopupContentAction(new DialogPopupContent{ BindingContext = cppModel.WarningDialog }, null, false);
                                cppModel.SubscribeToNotifications();

                            }
                            else
                            {
                                // The dialog is hidden first, so the warning does not stay visible
                                // after the user leaves CPP.
                                cppModel.WarningDialog.IsVisible = false;
                                cppModel.UnsubscribeFromNotifications();
                            }
                        }
                    }

                }},

                // About

                new MenuItemViewModel()
                {
                    Label = AppResources.About,
                    View = new InfoView() {BindingContext = ( client as BLEQEAggregatorClient).SystemInfo
                }}
            };
        });

        /// <summary>
        /// A device that is not a BLEDeviceBase reaches the client constructor as null. The
        /// Identifier set here is the model ID given by the calling builder.
        /// </summary>
        public static DeviceFactory.DeviceClientConstructor NetworkClientConstructor(string modelID) =>
            new DeviceFactory.DeviceClientConstructor(device =>
            {
                return new BLEQEAggregatorClient(device as BLEDeviceBase){Identifier = modelID };
            });

        /// <summary>
        /// Builds the network device view model. A stem named VirginDeviceIdentifier is marked as
        /// not in a network. A set holds at most 8 devices. hasStandalonePopup decides whether a
        /// standalone UI is offered, and QE2008W_S_Builder passes false.
        /// </summary>
        public static DeviceFactory.VMConstructor NetworkViewModelConstructor(string modelID, string setName, bool hasStandalonePopup) =>
            new DeviceFactory.VMConstructor(deviceConstructorArgs =>
            {
                // The args are cast to MultiDeviceConstructorArgs. GetConnectingDevice below sorts
                // by RSSI descending, treating a null item or stem as int.MinValue so it sorts
                // last, and takes the first entry. First throws InvalidOperationException when the
                // list is empty.
                var deviceViewModel = new ViewModels.SystemSpecific.QE.QE2008.MultiDeviceViewModel(deviceConstructorArgs as MultiDeviceConstructorArgs, modelID)
                {
                    BelongsToANetwork = deviceConstructorArgs.Stem.Name != VirginDeviceIdentifier,
                    MaxAmountOfDevices = 8,
                    AdditionalInfo = new AdvertisementInfo(deviceConstructorArgs.Stem)
                    {
                        ParseBinaryInfo = (binary) =>
                        {
                            // The group key is the first ten advertisement bytes read as ASCII.
                            // Take does not throw on a shorter payload and just yields fewer
                            // characters. For example, a 14-byte payload gives bytes 0–9, the same
                            // prefix the standalone parser skips over.
                            return new Dictionary<string, object>{ {"GroupKey", Encoding.ASCII.GetString(binary.Take(10).ToArray())}};
                        },
                    },
                    GetConnectingDevice = (list) => list.OrderByDescending(item => item?.Stem?.RSSI ?? int.MinValue).First(),
                    HasStandAloneUI = hasStandalonePopup
                };
                // A network member gets the set name and may be renamed. A device named
                // VirginDeviceIdentifier gets an empty, read-only name.
                deviceViewModel.Name.Value = deviceViewModel.BelongsToANetwork ?setName : "";
                deviceViewModel.Name.IsWritable = deviceViewModel.BelongsToANetwork;
                return deviceViewModel;
            });
        #endregion

        #region STANDALONE
        /// <summary>
        /// The standalone header uses DeviceStatusView, while network mode uses
        /// MultiDeviceStatusView. A new view is created on every request.
        /// </summary>
        public static DeviceFactory.MenuHeaderConstructor StandAloneMenuHeaderConstructor (string imageSource) =>
            new DeviceFactory.MenuHeaderConstructor(() =>
            {
                return new DeviceStatusView
                {
                    ImageSource = imageSource
                };
            });

        /// <summary>
        /// The standalone GUI has no aggregator. One virtual sensor is shared by the sensor view
        /// model and the client, and calibration requests and resets go to the standalone client's
        /// own actions. Each client cast throws on a non-QEStandAloneClient when its member is
        /// read.
        /// </summary>
        public static DeviceFactory.UIConstructor StandAloneGuiConstructor => new DeviceFactory.UIConstructor(client =>
        {
            // The same sensor object is later assigned to the client's Sensor, so the client and
            // the calibration view work on one instance.
            var virtualDevice = QE2WSetModel.CreateQE2WSensor();

            var sensorVM = new QE2008SensorViewModel(virtualDevice) { Label = "Standalone" };

            var calibrationVM = new CalibrationViewModel
            {
                Sensor = sensorVM,
                CalibrationRequestAction = (client as QEStandAloneClient).CalibrationRequestAction,
                SendResetAction = (client as QEStandAloneClient).ResetAction,
            };
            var standaloneViewModel = new StandaloneViewModel(
                (client as QEStandAloneClient).ConfigViewModel,
                calibrationVM);

            (client as QEStandAloneClient).Sensor = virtualDevice;

            // Only the menu view is returned, and standaloneViewModel stays reachable through it.
            return standaloneViewModel.MenuView;
        });
        /// <summary>
        /// Creates the standalone client for the given model ID and caps configurable device names
        /// at 12.
        /// </summary>
        public static DeviceFactory.DeviceClientConstructor StandAloneClientConstructor(string modelID) =>
                new DeviceFactory.DeviceClientConstructor(device =>
                {
                    var standAloneClient = new QEStandAloneClient(device as BLEDeviceBase) { Identifier = modelID };
                    standAloneClient.ConfigViewModel.SupportedNameLength = 12;
                    return standAloneClient;
                });

        /// <summary>
        /// Standalone view models decode firmware and battery from the advertisement. The decode
        /// only works when the payload is exactly 14 bytes.
        /// </summary>
        public static DeviceFactory.VMConstructor StandAloneViewModelConstructor(string modelID)
            => new DeviceFactory.VMConstructor(deviceConstructorArgs =>
            {
                return new DeviceViewModel(deviceConstructorArgs, modelID)
                {
                    // IMPORTANT: Check correct amount of information within Advertisement.
                    AdditionalInfo = new AdvertisementInfo(deviceConstructorArgs.Stem)
                        {
                            ParseBinaryInfo = (binary) =>
                            {
                                // Any length other than 14 returns null. Bytes 10–12 form the
                                // firmware version, so values 1, 4, 2 give "1.4.2". Byte 13 is the
                                // battery level (0–255 as a byte), and the charge state is always
                                // reported as Discharging.
                                if (binary.Length == 14)
                                return new Dictionary<string, object>
                                {
                                    { "FirmwareVersion", string.Format("{0}.{1}.{2}", binary[10], binary[11], binary[12]) },
                                    { "BatteryLevel",  new BatteryViewModel
                                        {
                                            BatteryLevel = binary[13],
                                            BatteryChargeState = StatusEnum.Discharging
                                        }
                                    }
                                };
                                else return null;
                            },
                        }
                };
            });
        #endregion


    }
}
