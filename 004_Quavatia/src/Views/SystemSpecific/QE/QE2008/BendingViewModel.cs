/*
 * View model for a bending measurement screen over a QE2WSetModel. It wraps every sensor of the
 * set as a labelled view model and combines the first four sensors into one aggregate,
 * BendingSensor. The aggregate's list measurements compute a combined strain value, a bending
 * angle and an angle deviation from those four sensors. Commands cover reset, unit picking,
 * CSV/PDF export, starting and stopping the mounting check through the motion client, and a
 * per-sensor context menu to change, pin or locate a sensor. Live values arrive only between
 * SubscribeToNotifications and UnsubscribeFromNotifications. Update then pushes them on the main
 * thread to the children, the aggregate and the sensor list.
 */
using Quavatia.Models;
using Quavatia.Models.Devices;
using Quavatia.Models.Devices.BLEClients;
using Quavatia.Models.Sensors.Interfaces;
using Quavatia.Resx;
using Quavatia.Styles;
using Quavatia.Util;
using Quavatia.Util.FileExporter;
using static Quavatia.Util.Screenshot;
using Quavatia.ViewModels.Sensor;
using Quavatia.ViewModels.Sensor.Interfaces;
using Quavatia.Views;
using Quavatia.Views.Components;
using Quavatia.Views.SystemSpecific.QE;
using Quavatia.Views.SystemSpecific.QE.QE2008;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Quavatia.ViewModels.SystemSpecific.QE.QE2008
{
    /// <summary>
    /// Holds two pieces of state that are shared across its lambdas: BendingSensor, which is
    /// rebuilt whole whenever a sensor is swapped, and the screenshot stream captured by both the
    /// save command and the PDF exporter.
    /// </summary>
    public class BendingViewModel : ViewModelBase
    {
        /// <summary>
        /// Supplies the units used in three places: the strain formatter in Update, the unit label
        /// of pinned values, and the picker shown by OpenUnitsPickerCommand.
        /// </summary>
        public QEStrainUnitsViewModel UnitsModel { get; } = QEStrainUnitsViewModel.Default();
        /// <summary>
        /// One menu view model is shared by all child sensors. OpenSensorOptionsCommand replaces
        /// its MenuOptions for the tapped sensor, and RefreshStatus re-evaluates those options'
        /// commands.
        /// </summary>
        public ContextMenuViewModel SensorContextMenuVM { get; } = new ContextMenuViewModel();
        public Command ResetCommand { get; }
        public Command OpenUnitsPickerCommand { get; }
        public Command<string> SaveMeasurementCommand { get; }
        public Command FireMountingCheckCommand { get; }
        public Command StopMountingCheckCommand { get; }
        public Command<View> OpenSensorOptionsCommand { get; }
        public Command<ISensorViewModel> ReplaceSensorCommand { get; }
        public Command OpenExportDialog { get; private set; }
        /// <summary>
        /// Filled in the constructor with a CSV exporter, selected by default, and a PDF exporter.
        /// SaveMeasurementCommand writes files only when at least one of them is selected.
        /// </summary>
        public List<IFileExporter> Exporters { get; set; } = new List<IFileExporter>();
        public QE2WSetModel QESetModel { get; }
        /// <summary>
        /// Holds one view model per sensor in the set, in set order. Their labels, such as "1.2",
        /// are copied onto the matching children of each new BendingSensor.
        /// </summary>
        public List<ISensorViewModel> Sensors { get; }

        /// <summary>
        /// The setter also refreshes FireMountingCheckCommand, because that command's CanExecute
        /// reads BendingSensor.IsReady. The null-conditional call matters: the constructor assigns
        /// this property before the command exists.
        /// </summary>
        public IAlignableSensorList BendingSensor
        {
            get => _BendingSensor;
            set
            {
                if (value != _BendingSensor)
                {
                    _BendingSensor = value;
                    OnPropertyChanged();
                    FireMountingCheckCommand?.ChangeCanExecute();
                }
            }
        }
        private IAlignableSensorList _BendingSensor;

        /// <summary>
        /// Gates CanExecute of reset, save, mounting check, pin and locate. Changing it calls
        /// RefreshStatus so bound buttons re-query those commands.
        /// </summary>
        public bool IsEnabled
        {
            get => _IsEnabled;
            set
            {
                if (value != _IsEnabled)
                {
                    _IsEnabled = value;
                    OnPropertyChanged();
                    RefreshStatus();
                }
            }
        }
        private bool _IsEnabled;

        private QE2WSetModel.ClientStatus MotionClientStatus => QESetModel.MotionClientStatus;
        /// <summary>
        /// Reports true while the motion client is On or StartingUp. Its change notification comes
        /// from OnMotionClientStatusChanged, not from a setter.
        /// </summary>
        public bool IsMotionClientOn => MotionClientStatus == QE2WSetModel.ClientStatus.On || MotionClientStatus == QE2WSetModel.ClientStatus.StartingUp;
        /// <summary>
        /// Set true by the "change sensor" menu option and false by ReplaceSensorCommand. While it
        /// is true, closing the context menu leaves the tapped sensor selected, so
        /// ReplaceSensorCommand can still find it.
        /// </summary>
        public bool IsSensorPickerVisible
        {
            get => _IsSensorPickerVisible;
            set
            {
                if (value != _IsSensorPickerVisible)
                {
                    _IsSensorPickerVisible = value;
                    OnPropertyChanged();
                }
            }
        }
        private bool _IsSensorPickerVisible;

        /// <summary>
        /// Static, so every instance shares one settings list, built once by the static
        /// constructor.
        /// </summary>
        public static SettingsViewModel Settings { get; }


        /// <summary>
        /// Basic settings are operator, machine, bar diameter and Young's modulus; the borehole
        /// switch is the only advanced setting. All of them are the shared QEParametersModel
        /// entries that also feed the PDF report.
        /// </summary>
        static BendingViewModel()
        {
            Settings = new SettingsViewModel
            {
                BasicSettings = new ObservableCollection<ISettingViewModelBase>
                {
                    QEParametersModel.OperatorName,
                    QEParametersModel.MachineName,
                    QEParametersModel.BarDiameter,
                    QEParametersModel.YoungsModulus
                },
                AdvancedSettings = new ObservableCollection<ISettingViewModelBase>
                {
                    QEParametersModel.EnableBorehole
                }
            };
        }

        /// <summary>
        /// Order matters here. Sensors must exist before GetBendingSensor, which copies labels from
        /// it. Exporters are added after saveScreenshot is declared so the PDF lambda can capture
        /// that variable.
        /// </summary>
        public BendingViewModel(QE2WSetModel model)
        {
            QESetModel = model;
            Sensors = GetSensors(model);
            // Only the first four sensors at most join the aggregate. If the set has fewer,
            // BendingForce and BendingAngle see fewer than four measurements and return 0.
            BendingSensor = GetBendingSensor(model.Sensors.Take(Math.Min(4, model.Sensors.Count)));

            ResetCommand = new Command
            (
                execute: async () => await model.Reset.Invoke(),
                canExecute: () => IsEnabled
            );

            // Opens an app-level popup whose picker edits UnitsModel.UnitsPicker directly. The bar
            // diameter and Young's modulus settings are passed along with it.
            OpenUnitsPickerCommand = new Command
            (
                execute: () =>
                {
                    App.AppModel.SetAppPopupContentAction(new UnitPickerPopup
                    {
                        BindingContext = new UnitPickerViewModel
                        {
                            UnitPicker = UnitsModel.UnitsPicker,
                            TieBarDiameterSetting = QEParametersModel.BarDiameter,
                            YoungModulusSetting = QEParametersModel.YoungsModulus,
                        }
                    });
                }
            );
            // Shared by reference between the PDF exporter lambda and SaveMeasurementCommand.
            // Until the first save it is Stream.Null; each save replaces it with a fresh view shot
            // before the exporters run.
            var saveScreenshot = Stream.Null;
            OpenExportDialog = new Command
            (
                execute: () =>
                {
                    // The default name is the resource prefix plus the current time in the app
                    // culture. Any "/" in the date text becomes "_", so the date cannot add path
                    // separators to the name.
                    var popupView = new ExportSettingPopup
                    {
                        DefaultFileName = AppResources.BendingFileName + DateTime.Now.ToString(AppResources.Culture).Replace("/", "_"),
                        Exporters = Exporters
                    };
                    // Binds the popup's custom content to this view model, so controls inside the
                    // dialog bind to the properties and commands declared here.
                    popupView.CustomContent.BindingContext = this;
                    App.AppModel.SetPagePopupContentAction(popupView);
                }
            );
            // The CSV text is built on a thread-pool task from this view model's current state
            // through FileUtil.QEBendingFileString.
            Exporters.Add(new CSVFileExporter(() => Task.Run(() => CsvUtil.SaveStringToStream(FileUtil.QEBendingFileString(this))))
            {
                IsSelected = true
            });
            // The PDF exporter fills the named .docx template from GetPDFReplacementDictionary,
            // wrapped in a completed task. It reads whatever saveScreenshot holds at the moment
            // the exporter calls it.
            Exporters.Add(new PDFFileExporter(pdfExporter =>
                                              Task.FromResult(
                                                  GetPDFReplacementDictionary(pdfExporter, saveScreenshot)),
                                              "BendingMeasurementReport.docx",
                                                  new FontRequest
                                                  {
                                                      FontName = "Go Noto CJKCore",
                                                      BoldResourceName = "GoNotoCJKCore.ttf",
                                                      ItalicResourceName = "GoNotoCJKCore.ttf",
                                                      RegularResourceName = "GoNotoCJKCore.ttf"
                                                  }));

            // The sequence is: stop live updates, capture the screen, and, if any exporter is
            // selected, show a spinner, store, log and share the files. Subscriptions are restored
            // in both cases.
            SaveMeasurementCommand = new Command<string>
            (
                execute: async fileRootName =>
                {
                    // Stops measurement messages first, so no Update can change the displayed or
                    // exported values between the screenshot and the file contents.
                    UnsubscribeFromNotifications();
                    await Task.Delay(100);
                    // Captures the view of the currently selected menu item. The PDF exporter will
                    // read this stream through the shared variable.
                    saveScreenshot = await MakeViewShot.Invoke(App.AppModel.SelectedMenuItem.View);
                    // With no exporter selected, nothing is stored or shared. The screenshot is
                    // still taken and the subscriptions are still restored.
                    if (Exporters.Count > 0 && Exporters.Any(exp => exp.IsSelected == true))
                    {
                        // CancelOnCurtainTouch is false, so a tap on the curtain cannot dismiss
                        // the spinner while files are being written.
                        var busySpinner = new PopupViewModelBase
                        {
                            CurtainStyle = BoxViewStyles.LightWhiteCurtain,
                            CancelOnCurtainTouch = false
                        };
                        App.AppModel.SetAppPopupContentAction(new IsBussySpinnerPopup
                        {
                            BindingContext = busySpinner,
                            Color = Colors.Accent,
                            Opacity = 0.7
                        });
                        // A null or empty root name falls back to the same time-stamped default
                        // that the export dialog proposes.
                        var fileName = string.IsNullOrEmpty(fileRootName) ?
                                            AppResources.BendingFileName + DateTime.Now.ToString(AppResources.Culture).Replace("/", "_")
                                            : fileRootName;
                        var result = await FileUtil.StoreMultipleFiles(fileName, Exporters);
                        // Sends one analytics event per selected exporter, made of its extension
                        // label and the runtime type name of this view model.
                        Exporters.ForEach(exp =>
                        {
                            if (exp.IsSelected == true)
                                App.AnalyticsManager.ButtonPressed("Save ."
                                    + exp.ExtensionShortLabel + " at " + GetType().Name);
                        });
                        // Shares whatever StoreMultipleFiles returned for all selected exporters
                        // together. The spinner is hidden only after sharing completes.
                        await FileUtil.ShareFileAsync(result);
                        busySpinner.IsVisible = false;
                        busySpinner = null;
                        fileName = null;
                        result = null;
                    }
                    SubscribeToNotifications();
                },
                canExecute: fileRootName => IsEnabled
            );

            // Any visible pinned values are hidden first. Then the alignment check starts, then
            // the motion client, and CanExecute is re-queried because the client is no longer Off.
            FireMountingCheckCommand = new Command
            (
                execute: async () =>
                {
                    BendingSensor.Children.ForEach(child =>
                    {
                        if (child is BendingChildSensorViewModel child0 && child0.PinValue)
                            child0.PinnedValue.IsVisible = false;
                    });
                    var alignment = BendingSensor.AlignmentModel;
                    alignment.InitAlignmentCheck();
                    await model.InitMotionClient();
                    FireMountingCheckCommand?.ChangeCanExecute();
                },
                canExecute: () => IsEnabled && MotionClientStatus == QE2WSetModel.ClientStatus.Off && BendingSensor.IsReady
            );

            // Reverses FireMountingCheckCommand: it stops the motion client before the alignment
            // check, restores each child's default LED configuration, and re-shows pinned values.
            // No CanExecute is given, so it is always executable.
            StopMountingCheckCommand = new Command
            (
                execute: async () =>
                {
                    var alignment = BendingSensor.AlignmentModel;
                    await model.StopMotionClient();
                    alignment.StopMountingCheck();
                    BendingSensor.Children.ForEach(sensorVM =>
                        (sensorVM.Sensor as ILEDConfigurableSensor).CurrentLEDConfig = (sensorVM.Sensor as ILEDConfigurableSensor).DefaultLEDConfig);
                    // Pinned children get their popup recreated through OnPinValue, since the
                    // start of the mounting check hid it.
                    BendingSensor.Children.ForEach(child =>
                    {
                        if (child is BendingChildSensorViewModel child0 && child0.PinValue)
                            OnPinValue(child0);
                    });
                }
            );

            // The tapped view's BindingContext is expected to be a BendingChildSensorViewModel.
            // The view is stored as AssociatedView so a later pin popup can anchor to it.
            OpenSensorOptionsCommand = new Command<View>
            (
                execute: sensorView =>
                {
                    var sensor = sensorView.BindingContext as BendingChildSensorViewModel;
                    sensor.IsSelected = true;
                    sensor.AssociatedView = sensorView;
                    // The menu placement depends on the child's index in the aggregate (see
                    // GetContextMenuRelativePosition).
                    var relPos = GetContextMenuRelativePosition(sensor);
                    SensorContextMenuVM.MenuOptions = new ObservableCollection<ContextMenuOptionViewModel>(GetContextMenuSensorOptions(sensor));
                    App.AppModel.SetPagePopupContentRelativeToAction(new ContextMenuPopup
                    {
                        BindingContext = SensorContextMenuVM
                    },
                    sensorView,
                    relPos,
                    onInvisibleAction: () =>
                    {
                        // The "change sensor" option sets IsSensorPickerVisible before hiding the
                        // menu. That keeps the selection in place for ReplaceSensorCommand.
                        // Locating always stops when the menu closes.
                        if (!IsSensorPickerVisible)
                            sensor.IsSelected = false;
                        (sensor as ILocatableSensor).IsLocating = false;
                    });
                }
            );

            // Replaces the selected child with the picked sensor and rebuilds the aggregate. If
            // the picked sensor is already a child, the two positions swap instead. Example:
            // children A,B,C,D with B selected; picking D gives A,D,C,B, and picking an outside
            // sensor E gives A,E,C,D.
            ReplaceSensorCommand = new Command<ISensorViewModel>
            (
                execute: newSensor =>
                {
                    IsSensorPickerVisible = false;
                    // First throws if no child is selected, so this relies on
                    // OpenSensorOptionsCommand having selected the sensor whose menu led to the
                    // picker.
                    var oldSensorVM = BendingSensor.Children.First(child => (child as BendingChildSensorViewModel).IsSelected) as BendingChildSensorViewModel;
                    var oldSensorIndex = BendingSensor.Children.IndexOf(oldSensorVM);
                    var oldSensorList = BendingSensor.Children.Select(sensorVM => sensorVM.Sensor).ToList();
                    if (oldSensorList.Any(child => child == newSensor.Sensor))
                    {
                        // Picking the sensor that already fills the slot only clears the
                        // selection; the aggregate is not rebuilt.
                        if (oldSensorVM.Sensor == newSensor.Sensor)
                        {
                            oldSensorVM.IsSelected = false;
                            return;
                        }
                        var indexOfNewSensor = oldSensorList.IndexOf(newSensor.Sensor);
                        oldSensorList[indexOfNewSensor] = oldSensorVM.Sensor;
                        oldSensorList[oldSensorIndex] = newSensor.Sensor;
                    }
                    else oldSensorList[oldSensorIndex] = newSensor.Sensor;
                    // A new aggregate is built rather than mutating the old one. GetBendingSensor
                    // unpins the old children, and the new children get fresh labels and default
                    // angles.
                    BendingSensor = GetBendingSensor(oldSensorList);
                }
            );
        }

        /// <summary>
        /// Unsubscribes first so repeated calls do not register MessagingCenter handlers or the
        /// status event twice. Strain and motion messages both go to Update, tagged with the
        /// matching measurement type.
        /// </summary>
        public void SubscribeToNotifications()
        {
            UnsubscribeFromNotifications();
            // Refreshes enable state on every sensor and the aggregate before updates start
            // flowing.
            Sensors.ForEach(sn => sn.RefreshEnable());
            BendingSensor.RefreshEnable();
            MessagingCenter.Subscribe<DeviceClientBase, MeasurementArgs>(this, "OnStrainValuesUpdated",
                async (s, args) => await Update(MeasurementType.Strain));
            MessagingCenter.Subscribe<DeviceClientBase, MeasurementArgs>(this, "OnMotionValuesUpdated",
                async (s, args) => await Update(MeasurementType.Angle));
            MessagingCenter.Subscribe<DeviceClientBase>(this, "OnBatteryStatusesUpdated", s =>
            {
                Sensors.ForEach(sensor =>
                {
                    (sensor as IBatteryStatusViewModel)?.UpdateBatteryStatus();
                });
            });
            // Updates battery state immediately, so the view does not wait for the next battery
            // message.
            Sensors?.ForEach(sensor =>
            {
                (sensor as IBatteryStatusViewModel)?.UpdateBatteryStatus();
            });
            QESetModel.MotionClientStatusChanged += OnMotionClientStatusChanged;
        }


        /// <summary>
        /// Removes exactly the three messages and the event that SubscribeToNotifications adds.
        /// SaveMeasurementCommand calls it to freeze values during capture.
        /// </summary>
        public void UnsubscribeFromNotifications()
        {
            MessagingCenter.Unsubscribe<DeviceClientBase, MeasurementArgs>(this, "OnStrainValuesUpdated");
            MessagingCenter.Unsubscribe<DeviceClientBase, MeasurementArgs>(this, "OnMotionValuesUpdated");
            MessagingCenter.Unsubscribe<DeviceClientBase>(this, "OnBatteryStatusesUpdated");
            QESetModel.MotionClientStatusChanged -= OnMotionClientStatusChanged;
        }

        /// <summary>
        /// Picks a formatter by type: Angle uses no units and ignores significant figures; Strain
        /// and every other type use the selected units and the app's significant-figures setting.
        /// All view updates then run on the main thread.
        /// </summary>
        public async Task Update(MeasurementType type)
        {
            MeasurementFormatter formatter = null;
            switch (type)
            {
                case MeasurementType.Strain:
                default:
                    formatter = new MeasurementFormatter(UnitsModel.SelectedUnits, App.AppSettings.ShowSignificantFiguresOnly);
                    break;
                case MeasurementType.Angle:
                    formatter = MeasurementFormatter.NoUnitsIgnoreSignificantFigures;
                    break;
            }
            await Device.InvokeOnMainThreadAsync(() =>
            {
                if (BendingSensor.Children.Count > 0)
                {
                    foreach (var child in BendingSensor.Children)
                    {
                        child.MeasurementsUpdated(type, formatter);
                    }
                }
                // The aggregate is updated after its children, so values that depend on the
                // children see their new state.
                BendingSensor.MeasurementsUpdated(type, formatter);
                // The bending angle is recomputed on every strain or motion message, always
                // unitless. Unlike Angle, it respects the significant-figures setting.
                BendingSensor.MeasurementsUpdated(MeasurementType.BendingAngle, new MeasurementFormatter(new NoUnitsConversion(), App.AppSettings.ShowSignificantFiguresOnly));
                Sensors.ForEach(sensor =>
                {
                    sensor.StatusUpdated();
                });
            });
        }

        /// <summary>
        /// Re-queries CanExecute on the main thread for the commands and menu options that depend
        /// on IsEnabled. The null checks cover calls made before the commands or menu options
        /// exist.
        /// </summary>
        internal void RefreshStatus()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ResetCommand?.ChangeCanExecute();
                SaveMeasurementCommand?.ChangeCanExecute();
                FireMountingCheckCommand?.ChangeCanExecute();
                if (SensorContextMenuVM != null && SensorContextMenuVM.MenuOptions != null)
                {
                    foreach (var menuItem in SensorContextMenuVM.MenuOptions)
                    {
                        menuItem.Command?.ChangeCanExecute();
                    }
                }
            });
        }

        /// <summary>
        /// Builds one SensorViewModelBase per sensor in the set and labels them in pairs as
        /// "group.position".
        /// </summary>
        private List<ISensorViewModel> GetSensors(QESetModelBase model)
        {
            var sensorsList = from sensor in model.Sensors
                              select new SensorViewModelBase(sensor)
                              as ISensorViewModel;

            var returnList = sensorsList.ToList();
            int index;
            foreach (ISensorViewModel sensor in returnList)
            {
                index = returnList.IndexOf(sensor);
                // Two sensors share each group. Index 0 gives "1.1", 1 gives "1.2", 2 gives "2.1",
                // 3 gives floor(1.5)+1 = 2 and 3%2+1 = 2, so "2.2".
                sensor.Label = $"{Math.Floor(index / 2.0) + 1}.{index % 2 + 1}";
            }
            return returnList;
        }


        /// <summary>
        /// Combines four strain readings, where 0 and 2 are opposite each other and so are 1 and 3,
        /// into a maximum value. The result is average + sqrt(((m0-m2)/2)^2 + ((m1-m3)/2)^2). With
        /// fewer or more than four readings, or any NaN, it returns 0 with -1 significant figures.
        /// Example: ticks 100, 60, 20, 60 with average 60 give dif02 80, dif13 0 and sqrt(1600) =
        /// 40, so 100.
        /// </summary>
        private static readonly Func<IEnumerable<MeasurementModel>, TicksInstance>
            BendingForce = measurements =>
            {
                double value = default;
                int significantFigures = -1;
                if (measurements.Count() == 4 && !measurements.Any(meas => double.IsNaN(meas.Ticks)))
                {
                    var meas_0 = measurements.ElementAt(0);
                    var meas_2 = measurements.ElementAt(2);
                    var meas_1 = measurements.ElementAt(1);
                    var meas_3 = measurements.ElementAt(3);
                    //z_k for averaged top position from position0
                    var avgMeas = MeasurementListModel.Average(measurements);
                    //z^2_t - z^2_b
                    var dif02 = meas_0.Ticks - meas_2.Ticks;
                    var dif13 = meas_1.Ticks - meas_3.Ticks;
                    //(1/2*(z^2_t - z^2_b))^2
                    var extended02p2 = Math.Pow(dif02 / 2.0, 2.0);
                    var extended13p2 = Math.Pow(dif13 / 2.0, 2.0);
                    //(1/2*(z^2_t - z^2_b))^2+(1/2*(z^2_l - z^2_r))^2
                    var inParenthesis = extended02p2 + extended13p2;
                    //sqrt((1/2*(z^2_t - z^2_b))^2+(1/2*(z^2_l - z^2_r))^2)
                    var sqrt = Math.Sqrt(inParenthesis);
                    //z_k+sqrt((1/2*(z^2_t - z^2_b))^2+(1/2*(z^2_l - z^2_r))^2)
                    value = avgMeas.Ticks + sqrt;
                    //minimum significant figures based on differences
                    var diff02sigFig = NumFormatter.GetSignificantFigures(dif02,
                            Math.Max(NumFormatter.MinimumSignificantStep(meas_0.Ticks, meas_0.SignificantFigures),
                                     NumFormatter.MinimumSignificantStep(meas_2.Ticks, meas_2.SignificantFigures)));
                    // Each stage takes the significant figures of its result from the larger of
                    // its inputs' minimum significant steps. Precision is carried stage by stage
                    // from the differences, through the sum of squares, to the final value.
                    var diff13sigFig = NumFormatter.GetSignificantFigures(dif13,
                            Math.Max(NumFormatter.MinimumSignificantStep(meas_1.Ticks, meas_1.SignificantFigures),
                                     NumFormatter.MinimumSignificantStep(meas_3.Ticks, meas_3.SignificantFigures)));
                    //minimum significant figures based on extended differences
                    var extendedsigFig = NumFormatter.GetSignificantFigures(inParenthesis,
                            Math.Max(NumFormatter.MinimumSignificantStep(extended02p2, diff02sigFig),
                                     NumFormatter.MinimumSignificantStep(extended13p2, diff13sigFig)));
                    //minimum significant figures for bending
                    significantFigures = NumFormatter.GetSignificantFigures(value,
                        Math.Max(NumFormatter.MinimumSignificantStep(avgMeas.Ticks, avgMeas.SignificantFigures),
                                 NumFormatter.GetSignificantFigures(sqrt, extendedsigFig)));
                }
                return new TicksInstance(value, significantFigures);
            };

        /// <summary>
        /// Returns the direction of bending in degrees within [0, 360), computed from the same four
        /// strain readings. The significant figures are always -1. Any input other than four
        /// non-NaN readings yields 0.
        /// </summary>
        private static readonly Func<IEnumerable<MeasurementModel>, TicksInstance>
            BendingAngle = measurements =>
            {
                double value = default;
                if (measurements.Count() == 4 && !measurements.Any(meas => double.IsNaN(meas.Ticks)))
                {
                    //tgphi = (z_t - z_b) / (z_l - z_r)
                    //z_t - z_b
                    var dif02 = (measurements.ElementAt(0).Ticks - measurements.ElementAt(2).Ticks) / 2;
                    //z_l - z_r
                    var dif13 = (measurements.ElementAt(1).Ticks - measurements.ElementAt(3).Ticks) / 2;
                    // When readings 0 and 2 are equal, the angle is 90 or 270 by the sign of
                    // dif13, and 0 when both differences are 0. Example: dif02 0 and dif13 -5 give
                    // -90, which becomes 270.
                    if (dif02 == 0)
                    {
                        //values for 90 or -90 degrees on postive or negative
                        value = Math.Sign(dif13) * 90;
                    }
                    else
                    {
                        // Quadrant examples: dif02 10 and dif13 10 give 45; dif02 -10 and dif13 10
                        // give -45+180 = 135; dif02 10 and dif13 -10 give -45, which becomes 315.
                        var atg = Math.Atan(dif13 / dif02) * (180 / Math.PI);
                        //atan only yields -90 to 90, so shift by 180 when z_t - z_b is negative
                        value = dif02 > 0 ? atg : atg + 180;
                    }
                    //afters degrees are in value if it is negative turn it one whole rotation 
                    value = value >= 0 ? value : value + 360;
                }
                return new TicksInstance(value, -1);

            };


        /// <summary>
        /// Builds the aggregate from the given sensors in order. It gathers each sensor's first
        /// Strain and Angle measurement, attaches the three list calculations, and wraps the result
        /// in a view model whose children are BendingChildSensorViewModel.
        /// </summary>
        private IAlignableSensorList GetBendingSensor(IEnumerable<SensorModelBase> enumerable)
        {
            // This is null on the first call from the constructor. Later calls clear the old
            // children's pins before they are dropped.
            if (_BendingSensor != null)
                _BendingSensor.Children.ForEach(child => (child as BendingChildSensorViewModel).PinValue = false);
            var children = new List<SensorModelBase>(4);
            children.AddRange(enumerable);
            var strainMeasurements = new List<MeasurementModel>(4);
            // Adds one entry per child, null when the sensor is null or has no Strain measurement.
            // Positions therefore stay aligned with the children that BendingForce and
            // BendingAngle index.
            children.ForEach(sensor => strainMeasurements.Add(sensor?.Measurements.FirstOrDefault(meas => meas.Type == MeasurementType.Strain)));
            var angleMeasurements = new List<MeasurementModel>(4);
            children.ForEach(sensor => angleMeasurements.Add(sensor?.Measurements.FirstOrDefault(meas => meas.Type == MeasurementType.Angle)));
            // Both the Strain and the BendingAngle list measurements read the same strain readings
            // with different calculations. The Angle list uses the motion readings and
            // MaxAngleDeviation.
            var sensorModel = new SensorListModel
            {
                Children = children,
                Measurements =
                {
                    new MeasurementListModel
                    {
                        Type = MeasurementType.Strain,
                        Children = strainMeasurements,
                        Proc = BendingForce
                    },
                    new MeasurementListModel
                    {
                        Type = MeasurementType.BendingAngle,
                        Children = strainMeasurements,
                        Proc = BendingAngle
                    },
                    new MeasurementListModel
                    {
                        Type = MeasurementType.Angle,
                        Children = angleMeasurements,
                        Proc = MeasurementListModel.MaxAngleDeviation
                    }
                }
            };

            var newBendingSensor = new AlignableSensorListViewModelBase(sensorModel, child => new BendingChildSensorViewModel(child));
            var itemAngle = 0.0;
            foreach (BendingChildSensorViewModel sensor in newBendingSensor.Children)
            {
                // Each child takes the label of the matching entry in Sensors, so a child shows
                // the same "group.position" label as on the sensor list.
                sensor.Label = Sensors.FirstOrDefault(s => s.Sensor == sensor.Sensor).Label;
                // Children get 0, 90, 180 and 270 degrees in order. OnPinValue uses these angles
                // to decide which side a pinned value appears on.
                sensor.DefaultAngle = itemAngle;
                itemAngle += 90;
            }
            return newBendingSensor;
        }


        /// <summary>
        /// Places the context menu by child index: 0 at the top, 1 right of and aligned to the
        /// bottom, 2 at the bottom, 3 left of and aligned to the bottom. Any other index gives
        /// null.
        /// </summary>
        private List<RelativePosition> GetContextMenuRelativePosition(BendingChildSensorViewModel sensor) => (BendingSensor.Children.IndexOf(sensor)) switch
        {
            0 => new List<RelativePosition> { RelativePosition.AlignTop },
            1 => new List<RelativePosition> { RelativePosition.AlignToRightOf, RelativePosition.AlignBottom },
            2 => new List<RelativePosition> { RelativePosition.AlignBottom },
            3 => new List<RelativePosition> { RelativePosition.AlignToLeftOf, RelativePosition.AlignBottom },
            _ => null
        };

        /// <summary>
        /// Builds three options for one child: change sensor, pin/unpin and locate/stop locating.
        /// Change has no CanExecute. Pin and locate require the view to be enabled and the sensor
        /// ready, and RefreshStatus re-evaluates them.
        /// </summary>
        private List<ContextMenuOptionViewModel> GetContextMenuSensorOptions(BendingChildSensorViewModel sensor)
        {
            var options = new List<ContextMenuOptionViewModel>()
            {
                new ContextMenuOptionViewModel
                {
                    Icon = "\uE8D4",
                    IconFontFamily = "GoogleIconsRound",
                    Text = AppResources.ChangeSensor,
                    Command = new Command(
                        execute: () =>
                        {
                            // The picker flag is set before the menu hides, so the menu's close
                            // action keeps the sensor selected for ReplaceSensorCommand. Any pin
                            // on that sensor is dropped.
                            IsSensorPickerVisible = true;
                            sensor.PinValue = false;
                            SensorContextMenuVM.IsVisible = false;
                        })
                }
            };
            // Declared null first so the command lambda can refer to the option it belongs to and
            // change its own icon font and text after toggling.
            ContextMenuOptionViewModel pinValueOption = null;
            pinValueOption = new ContextMenuOptionViewModel
            {
                Icon = "\uF10D",
                IconFontFamily = sensor.PinValue ? "GoogleIconsRound" : "GoogleIconsOutlined",
                Text = sensor.PinValue ? AppResources.UnpinValue : AppResources.PinValue,
                Command = new Command(
                    execute: () =>
                    {
                        // Toggles first and then calls OnPinValue, which creates a popup only when
                        // the new value is true.
                        sensor.PinValue = !sensor.PinValue;
                        OnPinValue(sensor);
                        pinValueOption.IconFontFamily = sensor.PinValue ? "GoogleIconsRound" : "GoogleIconsOutlined";
                        pinValueOption.Text = sensor.PinValue ? AppResources.UnpinValue : AppResources.PinValue;
                    },
                    canExecute: () => IsEnabled && sensor != null && sensor.IsReady)
            };
            // Uses the same self-reference pattern as the pin option: the toggle flips IsLocating
            // and then swaps the icon and text to match the new state.
            ContextMenuOptionViewModel locateSensorOption = null;
            locateSensorOption = new ContextMenuOptionViewModel
            {
                Icon = (sensor as ILocatableSensor).IsLocating ? "\uE0C7" : "\uE0C8",
                IconFontFamily = "GoogleIconsSharp",
                Text = (sensor as ILocatableSensor).IsLocating ? AppResources.StopLocating : AppResources.Locate,
                Command = new Command(
                    execute: () =>
                    {
                        (sensor as ILocatableSensor).IsLocating = !(sensor as ILocatableSensor).IsLocating;
                        locateSensorOption.Icon = (sensor as ILocatableSensor).IsLocating ?
                                                                "\uE0C7" : "\uE0C8";
                        locateSensorOption.Text = (sensor as ILocatableSensor).IsLocating ?
                                                                AppResources.StopLocating : AppResources.Locate;
                    },
                    canExecute: () => IsEnabled && sensor != null && sensor.IsReady)
            };
            options.Add(pinValueOption);
            options.Add(locateSensorOption);
            return options;
        }

        /// <summary>
        /// Shows a live popup with the child's strain value, placed on a side chosen from its
        /// DefaultAngle and anchored to AssociatedView. Pinning starts from the context menu, which
        /// sets that view first.
        /// </summary>
        private void OnPinValue(BendingChildSensorViewModel sensor)
        {
            if (sensor.PinValue)
            {
                var pinRelativePosition = RelativePosition.AlignBottom;
                // 0 maps to AlignBottom, 90 to AlignToLeftOf, 180 to AlignTop and 270 to
                // AlignToRightOf. Any other angle keeps the AlignBottom default.
                switch (sensor.DefaultAngle)
                {
                    case 0:
                        pinRelativePosition = RelativePosition.AlignBottom;
                        break;
                    case 90:
                        pinRelativePosition = RelativePosition.AlignToLeftOf;
                        break;
                    case 180:
                        pinRelativePosition = RelativePosition.AlignTop;
                        break;
                    case 270:
                        pinRelativePosition = RelativePosition.AlignToRightOf;
                        break;
                }
                var pinnedValue = new Views.Components.PinnedValue
                {
                    BindingContext = sensor.PinnedValue
                };
                // Binds to the path "GetMeasurement[Strain].ValueString" on the sensor, so the
                // pinned value follows later Update calls. The unit follows the selected units'
                // short label.
                pinnedValue.SetBinding(Views.Components.PinnedValue.ValueProperty,
                    new Binding($"{nameof(sensor.GetMeasurement)}[{nameof(MeasurementType.Strain)}].{nameof(MeasurementViewModel.ValueString)}", source: sensor));
                pinnedValue.SetBinding(Views.Components.PinnedValue.UnitProperty,
                    new Binding($"{nameof(UnitsModel.SelectedUnits)}.{nameof(UnitsConversion.ShortLabel)}", source: UnitsModel));
                App.AppModel.SetPagePopupContentRelativeToAction(pinnedValue,
                    sensor.AssociatedView,
                    pinRelativePosition);
            }
        }

        /// <summary>
        /// Raises the change for IsMotionClientOn and re-queries the mounting-check command. Both
        /// depend on QESetModel.MotionClientStatus, which this view model does not set itself.
        /// </summary>
        private void OnMotionClientStatusChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(IsMotionClientOn));
            FireMountingCheckCommand?.ChangeCanExecute();
        }
        #region ResultStringsForPDFExport

        /// <summary>
        /// Maps template placeholders to content. The "I&lt;Screenshot&gt;" key carries the image
        /// stream, and "T&lt;...&gt;" keys carry text. Titles are translated into the culture
        /// chosen in the exporter's language picker, while setting values are inserted as stored.
        /// </summary>
        private Dictionary<string, object> GetPDFReplacementDictionary(PDFFileExporter pdfExporter, Stream screenshot)
        {
            // Item2 of the picker's value is used as the culture name for titles, the date and the
            // date format.
            var langageCulture = new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2);
            // Every strain value goes into the report in five units: microstrain, kilonewtons and
            // three ton variants. This is independent of the units selected on screen.
            var microstrainFormatter = new MeasurementFormatter(UnitsModel.Units.Microstrains,
                App.AppSettings.ShowSignificantFiguresOnly);
            var kilonewtonsFormater = new MeasurementFormatter(UnitsModel.Units.Kilonewtons,
                App.AppSettings.ShowSignificantFiguresOnly);
            var tonsFormater = new MeasurementFormatter(UnitsModel.Units.Tons,
                App.AppSettings.ShowSignificantFiguresOnly);
            var tonsUSFormater = new MeasurementFormatter(UnitsModel.Units.TonsUS,
                App.AppSettings.ShowSignificantFiguresOnly);
            var tonsUKFormater = new MeasurementFormatter(UnitsModel.Units.TonsUK,
                App.AppSettings.ShowSignificantFiguresOnly);

            // Reads children 0 to 3 by index, so it expects four children. Each value falls back
            // to the placeholder when its sensor is not ready or no value string is produced, and
            // the borehole diameter falls back to it when the borehole setting is off.
            return new Dictionary<string, object>
            {
                {
                    "I<Screenshot>",
                    screenshot
                },
                {
                    "T<BendingReportTitle>",
                    AppResources.BendingReportTitle
                            .FromCurrentTo(langageCulture)
                },
                {
                    "T<ReportDisclosure>",
                    AppResources.ReportQuavatiaDisclosure
                            .FromCurrentTo(langageCulture)
                },
                {
                    "T<OpTitle>",
                    AppResources.Operator
                            .FromCurrentTo(langageCulture)
                },
                {
                    "T<Operator>",
                    QEParametersModel.OperatorName.GetStringValue()
                },
                {
                    "T<MachineTitle>",
                    AppResources.Machine
                        .FromCurrentTo(langageCulture)
                },
                {
                    "T<Machine>",
                    QEParametersModel.MachineName.GetStringValue()
                },
                {
                    "T<BDTitle>",
                    AppResources.BarDiameter
                            .FromCurrentTo(langageCulture)
                },
                {
                    "T<BarDiameter>",
                    QEParametersModel.BarDiameter.GetStringValue()
                },
                {
                    "T<BoreDTitle>",
                    AppResources.BoreholeDiameter
                            .FromCurrentTo(langageCulture)
                },
                {
                    "T<BoreholeDiameter>",
                    QEParametersModel.EnableBorehole.SettingValue ?
                        QEParametersModel.BoreholeDiameter.GetStringValue()
                        : AppResources.Placeholder
                },
                {
                    "T<LengthUnit>",
                    (App.AppSettings.UseInches.SettingValue ? AppResources.Inches : AppResources.Millimetre)
                        .FromCurrentTo(langageCulture)
                },
                {
                    "T<YMTitle>",
                    AppResources.YoungsModulus
                            .FromCurrentTo(langageCulture)
                },
                {
                    "T<YoungsModulus>",
                    QEParametersModel.YoungsModulus.GetStringValue()
                },
                {
                    "T<SVersionTitle>",
                    AppResources.ReportQuavatiaVersionTitle
                            .FromCurrentTo(langageCulture)
                },
                {
                    "T<AppVersion>",
                    VersionTracking.CurrentVersion
                },
                {
                    "T<DateTitle>",
                    AppResources.Date
                            .FromCurrentTo(langageCulture)
                },
                {
                    "T<Date>",
                    DateTime.Now.ToString(langageCulture)
                },
                {
                    "T<DateFormat>",
                    $"{langageCulture.DateTimeFormat.ShortDatePattern} {langageCulture.DateTimeFormat.LongTimePattern}"
                },
                {
                    "T<FormatTitle>",
                    AppResources.Format
                            .FromCurrentTo(langageCulture)
                },
                {
                    "T<CommentsTitle>",
                    AppResources.CommentsTitle
                            .FromCurrentTo(langageCulture)
                },
                {
                    "T<MeasurementComment>",
                    pdfExporter.MeasurementComment ?? string.Empty
                },
                {
                    "T<AngleReference>",
                    AppResources.AngleSummary
                        .FromCurrentTo(langageCulture)
                },
                {
                    "T<BendingS1Label>",
                    $"{AppResources.SensorLabel.FromCurrentTo(langageCulture)} {BendingSensor.Children[0].Label}"
                },
                {
                    "T<BendingS2Label>",
                    $"{AppResources.SensorLabel.FromCurrentTo(langageCulture)} {BendingSensor.Children[1].Label}"
                },
                {
                    "T<BendingS3Label>",
                    $"{AppResources.SensorLabel.FromCurrentTo(langageCulture)} {BendingSensor.Children[2].Label}"
                },
                {
                    "T<BendingS4Label>",
                    $"{AppResources.SensorLabel.FromCurrentTo(langageCulture)} {BendingSensor.Children[3].Label}"
                },
                {
                    "T<BendingValueLabel>",
                    AppResources.MaxTension.FromCurrentTo(langageCulture)
                },
                {
                    "T<BendingAngleLabel>",
                    AppResources.Angle.FromCurrentTo(langageCulture)
                },
                {
                    "T<BendingS1Val>",
                    BendingSensor.Children[0].IsReady ?
                        BendingSensor.Children[0]
                            .GetMeasurement[MeasurementType.Strain]
                            .GetValueString(microstrainFormatter) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                },
                {
                    "T<BendingS1ValkN>",
                    BendingSensor.Children[0].IsReady ?
                        BendingSensor.Children[0]
                            .GetMeasurement[MeasurementType.Strain]
                            .GetValueString(kilonewtonsFormater) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                },
                {
                    "T<BendingS1Valt>",
                    BendingSensor.Children[0].IsReady ?
                        BendingSensor.Children[0]
                            .GetMeasurement[MeasurementType.Strain]
                            .GetValueString(tonsFormater) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                },
                {
                    "T<BendingS1ValtUS>",
                    BendingSensor.Children[0].IsReady ?
                        BendingSensor.Children[0]
                            .GetMeasurement[MeasurementType.Strain]
                            .GetValueString(tonsUSFormater) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                },
                {
                    "T<BendingS1ValtUK>",
                    BendingSensor.Children[0].IsReady ?
                        BendingSensor.Children[0]
                            .GetMeasurement[MeasurementType.Strain]
                            .GetValueString(tonsUKFormater) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                },
                {
                    "T<BendingS2Val>",
                    BendingSensor.Children[1].IsReady ?
                        BendingSensor.Children[1]
                            .GetMeasurement[MeasurementType.Strain]
                            .GetValueString(microstrainFormatter) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                },
                {
                    "T<BendingS2ValkN>",
                    BendingSensor.Children[1].IsReady ?
                        BendingSensor.Children[1]
                            .GetMeasurement[MeasurementType.Strain]
                            .GetValueString(kilonewtonsFormater) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                },
                {
                    "T<BendingS2Valt>",
                    BendingSensor.Children[1].IsReady ?
                        BendingSensor.Children[1]
                            .GetMeasurement[MeasurementType.Strain]
                            .GetValueString(tonsFormater) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                },
                {
                    "T<BendingS2ValtUS>",
                    BendingSensor.Children[1].IsReady ?
                        BendingSensor.Children[1]
                            .GetMeasurement[MeasurementType.Strain]
                            .GetValueString(tonsUSFormater) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                },
                {
                    "T<BendingS2ValtUK>",
                    BendingSensor.Children[1].IsReady ?
                        BendingSensor.Children[1]
                            .GetMeasurement[MeasurementType.Strain]
                            .GetValueString(tonsUKFormater) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                },
                {
                    "T<BendingS3Val>",
                    BendingSensor.Children[2].IsReady ?
                        BendingSensor.Children[2]
                            .GetMeasurement[MeasurementType.Strain]
                            .GetValueString(microstrainFormatter) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                },
                {
                    "T<BendingS3ValkN>",
                    BendingSensor.Children[2].IsReady ?
                        BendingSensor.Children[2]
                            .GetMeasurement[MeasurementType.Strain]
                            .GetValueString(kilonewtonsFormater) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                },
                {
                    "T<BendingS3Valt>",
                    BendingSensor.Children[2].IsReady ?
                        BendingSensor.Children[2]
                            .GetMeasurement[MeasurementType.Strain]
                            .GetValueString(tonsFormater) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                },
                {
                    "T<BendingS3ValtUS>",
                    BendingSensor.Children[2].IsReady ?
                        BendingSensor.Children[2]
                            .GetMeasurement[MeasurementType.Strain]
                            .GetValueString(tonsUSFormater) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                },
                {
                    "T<BendingS3ValtUK>",
                    BendingSensor.Children[2].IsReady ?
                        BendingSensor.Children[2]
                            .GetMeasurement[MeasurementType.Strain]
                            .GetValueString(tonsUKFormater) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                },
                {
                    "T<BendingS4Val>",
                    BendingSensor.Children[3].IsReady ?
                        BendingSensor.Children[3]
                            .GetMeasurement[MeasurementType.Strain]
                            .GetValueString(microstrainFormatter) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                },
                {
                    "T<BendingS4ValkN>",
                    BendingSensor.Children[3].IsReady ?
                        BendingSensor.Children[3]
                            .GetMeasurement[MeasurementType.Strain]
                            .GetValueString(kilonewtonsFormater) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                },
                {
                    "T<BendingS4Valt>",
                    BendingSensor.Children[3].IsReady ?
                        BendingSensor.Children[3]
                            .GetMeasurement[MeasurementType.Strain]
                            .GetValueString(tonsFormater) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                },
                {
                    "T<BendingS4ValtUS>",
                    BendingSensor.Children[3].IsReady ?
                        BendingSensor.Children[3]
                            .GetMeasurement[MeasurementType.Strain]
                            .GetValueString(tonsUSFormater) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                },
                {
                    "T<BendingS4ValtUK>",
                    BendingSensor.Children[3].IsReady ?
                        BendingSensor.Children[3]
                            .GetMeasurement[MeasurementType.Strain]
                            .GetValueString(tonsUKFormater) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                },
                {
                    "T<BendingVal>",
                    BendingSensor.IsReady ?
                        BendingSensor
                            .GetMeasurement[MeasurementType.Strain]
                            .GetValueString(microstrainFormatter) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                },
                {
                    "T<BendingValkN>",
                    BendingSensor.IsReady ?
                        BendingSensor
                            .GetMeasurement[MeasurementType.Strain]
                            .GetValueString(kilonewtonsFormater) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                },
                {
                    "T<BendingValt>",
                    BendingSensor.IsReady ?
                        BendingSensor
                            .GetMeasurement[MeasurementType.Strain]
                            .GetValueString(tonsFormater) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                },
                {
                    "T<BendingValtUS>",
                    BendingSensor.IsReady ?
                        BendingSensor
                            .GetMeasurement[MeasurementType.Strain]
                            .GetValueString(tonsUSFormater) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                },
                {
                    "T<BendingValtUK>",
                    BendingSensor.IsReady ?
                        BendingSensor
                            .GetMeasurement[MeasurementType.Strain]
                            .GetValueString(tonsUKFormater) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                },
                {
                    "T<BendingAngle>",
                    BendingSensor.IsReady ?
                        BendingSensor
                            .GetMeasurement[MeasurementType.BendingAngle]
                            .GetValueString(MeasurementFormatter.NoUnitsIgnoreSignificantFigures) ?? AppResources.Placeholder
                        : AppResources.Placeholder
                }
            };
        }
        #endregion
    }
}
