/*
 * Drives a clamping-force measurement screen. It wraps a ClampingViewModel, exposes its tie bars
 * and aggregate sensor lists to the view, and turns user actions into commands for reset, unit
 * selection, export and per-sensor context menus. Static factories build one instance per device
 * family. The QE2008W and QEBooster variants call an init method that first installs the base
 * context-menu delegates and then wraps them with family-specific options, so the order of those
 * calls matters. Exporting runs through ExportMeasurementAction; the QE2008W init replaces it with
 * a wrapper that takes a screenshot before calling the constructor's version, and the exporters
 * read instance state only when they run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Quavatia.Models;
using Quavatia.Models.Sensors.Interfaces;
using Quavatia.Util;
using Quavatia.Util.FileExporter;
using Quavatia.ViewModels.Sensor;
using Quavatia.ViewModels.Sensor.Interfaces;
using Quavatia.ViewModels.SystemSpecific.QE.QE2008;
using Quavatia.Views;
using Quavatia.Views.Components;
using Quavatia.Views.SystemSpecific.QE;
using Quavatia.Views.SystemSpecific.QE.QE2008;
using Xamarin.Forms;

namespace Quavatia.ViewModels.SystemSpecific.QE
{
    /// <summary>
    /// Construction is private, so callers go through the factories. IsEnabled gates the CanExecute
    /// of most commands here, and RefreshStatus re-queries them when it changes.
    /// </summary>
    public class QEMeasurementViewModel : ViewModelBase
    {
        #region Factory

        /// <summary>
        /// Passed as the third argument of WriteFileString on each CSV export. It stays false
        /// unless InitQE2008W sets it, and the DU4X writer ignores it.
        /// </summary>
        private bool StoreSingleSensorValues;

        /// <summary>
        /// Builds the QE2008W variant: constructor first, then InitQE2008W, whose commands use
        /// ClampingModel.QESetModel through the QE2WSetModel type.
        /// </summary>
        public static QEMeasurementViewModel QE2008W(ClampingViewModel model)
        {
            var instance = new QEMeasurementViewModel(model);

            instance.InitQE2008W();

            return instance;
        }

        /// <summary>
        /// Builds the QEBooster variant; InitQEBooster reads CancelMapping and MapSensor from
        /// QESetModel as a QEBSetModel once, while the factory runs.
        /// </summary>
        public static QEMeasurementViewModel QEBooster(ClampingViewModel model)
        {
            var instance = new QEMeasurementViewModel(model);

            instance.InitQEBooster();

            return instance;
        }

        /// <summary>
        /// Builds the QE1008W variant with no init step, so the context-menu commands,
        /// SensorContextMenuVM and FireMountingCheckCommand stay null and only the CSV exporter is
        /// registered.
        /// </summary>
        public static QEMeasurementViewModel QE1008W(ClampingViewModel model)
            => new QEMeasurementViewModel(model);

        /// <summary>
        /// Builds the DU4X variant by swapping in the reduced file writer. The object initializer
        /// runs after the constructor, but the CSV exporter reads WriteFileString only when it
        /// runs, so the swap still applies to it.
        /// </summary>
        public static QEMeasurementViewModel DU4X(ClampingViewModel model)
            => new QEMeasurementViewModel(model)
            {
                WriteFileString = (clampingModel, units, singleSensor) => FileUtil.ClampingMeasurementFileStringReduced(clampingModel, units)
            };

        #endregion Factory

        /// <summary>
        /// Exporters used by the save flow. The constructor adds a CSV exporter that starts
        /// selected, and InitQE2008W adds a PDF exporter. Their selection flags decide whether an
        /// export starts at all and which formats are reported to analytics.
        /// </summary>
        public List<IFileExporter> Exporters { get; set; } = new List<IFileExporter>();
        /// <summary>
        /// Builds the CSV text from the clamping model, the unit settings and the single-sensor
        /// flag. It is settable so a factory can replace the output format.
        /// </summary>
        protected Func<ClampingViewModel, QEStrainUnitsViewModel, bool, string> WriteFileString { get; set; } = (clampingModel, units, storeSingleSensorValues) => FileUtil.ClampingMeasurementFileString(clampingModel, units, storeSingleSensorValues);

        /// <summary>
        /// Sets up the commands shared by all variants and the base export action; family-specific
        /// init runs afterwards and may wrap what is built here.
        /// </summary>
        private QEMeasurementViewModel(ClampingViewModel model)
        {
            ClampingModel = model;

            // Reset calls the set model's Reset function. Its CanExecute is re-evaluated through
            // RefreshStatus whenever IsEnabled changes.
            ResetCommand = new Command(
                async () => await ClampingModel.QESetModel.Reset.Invoke(),
                () => IsEnabled);

            // The CSV exporter captures model from the constructor argument, but reads
            // WriteFileString, UnitsModel and StoreSingleSensorValues through this instance at
            // export time, on a thread-pool task.
            Exporters.Add(new CSVFileExporter(
            ()=>
            {
                return Task.Run(() => {return CsvUtil.SaveStringToStream(WriteFileString(model, UnitsModel, StoreSingleSensorValues));});
            }){IsSelected=true});

            // Base export: pauses model notifications, shows a blocking spinner and hands all
            // exporters to one store call. It then logs the selected formats, shares the result
            // and restores the spinner and notifications.
            ExportMeasurementAction = async (fileRootName) =>
            {
                // Returns when the list is empty or no exporter is selected. This happens before
                // notifications are paused, so there is nothing to restore.
                if (Exporters.Count == 0 || Exporters.All(exp => !exp.IsSelected))
                {
                    return;
                }

                // Notifications stay off for the rest of this method and resume only after sharing
                // completes.
                ClampingModel.UnsubscribeFromNotifications();

                // The curtain cannot dismiss the spinner, so it stays until IsVisible is set to
                // false further down.
                PopupViewModelBase spinnerVM = new PopupViewModelBase()
                {
                    CurtainStyle = Styles.BoxViewStyles.LightWhiteCurtain,
                    CancelOnCurtainTouch = false
                };
                App.AppModel.SetAppPopupContentAction(
                    new IsBussySpinnerPopup()
                    {
                        BindingContext = spinnerVM,
                        Color = Styles.Colors.Accent,
                        Opacity = 0.7
                    });

                // A null or empty root name falls back to the resource file name plus the current
                // time in the resource culture. Each slash is replaced by an underscore so the
                // date part adds no path separators to the file name.
                var fName = string.IsNullOrEmpty(fileRootName) ?
                        Resx.AppResources.MeasurementFileName + DateTime.Now.ToString(Resx.AppResources.Culture).Replace("/", "_") : fileRootName;

                // Hands every exporter to FileUtil, which returns the single path that is shared
                // afterwards.
                var filePath = await FileUtil.StoreMultipleFiles(fName, Exporters);

                // Only selected exporters are logged, one event per format, using the exporter's
                // short extension label and this class's runtime type name.
                Exporters.ForEach(exp=>
                {
                    if(exp.IsSelected)
                        App.AnalyticsManager.ButtonPressed($"Save .{exp.ExtensionShortLabel} at {this.GetType().Name}");
                });

                // Sharing is awaited before the spinner is hidden. An exception from storing or
                // sharing leaves this method before the spinner is hidden and before notifications
                // resume.
                await FileUtil.ShareFileAsync(filePath, null);

                spinnerVM.IsVisible = false;

                ClampingModel.SubscribeToNotifications();
            };

            // Reads the ExportMeasurementAction property each time the command executes, not the
            // delegate present now, so the wrapper installed later by InitQE2008W is the one that
            // runs.
            SaveMeasurementCommand = new Command<string>(
                async (fileRootName) => await ExportMeasurementAction(fileRootName),
                (fileRootName) => IsEnabled);

            // Opens the unit picker bound to the units model's picker and to the bar diameter and
            // Young's modulus settings of QEParametersModel. It has no CanExecute, so it stays
            // available while IsEnabled is false.
            OpenUnitPickerCommand = new Command(() =>
            {
                App.AppModel.SetAppPopupContentAction(
                    new UnitPickerPopup()
                    {
                        BindingContext = new UnitPickerViewModel()
                        {
                            UnitPicker = UnitsModel.UnitsPicker,
                            TieBarDiameterSetting = QEParametersModel.BarDiameter,
                            YoungModulusSetting = QEParametersModel.YoungsModulus
                        }
                    });
            });
        }

        #region Model Includes
        /// <summary>
        /// Source of every sensor list and of the set model used by the commands; it is fixed at
        /// construction.
        /// </summary>
        public ClampingViewModel ClampingModel { get; }
        #endregion

        #region Commands

        public Command ResetCommand { get; }
        public Command SaveMeasurementCommand { get; }
        public Command OpenUnitPickerCommand { get; }

        /// <summary>
        /// Settable so a variant can wrap the export. SaveMeasurementCommand reads it on every
        /// execution, and the QE2008W wrapper calls the earlier delegate.
        /// </summary>
        public Func<string, Task> ExportMeasurementAction { get; set; }

        #endregion

        #region View Properties

        /// <summary>
        /// Pass-through views of ClampingModel, read again on each access, so they follow whatever
        /// the clamping model currently holds.
        /// </summary>
        public List<ISensorViewModel> TieBars => ClampingModel.TieBars;
        public ISensorListViewModel Average => ClampingModel.Average;
        public ISensorListViewModel Sum => ClampingModel.Sum;
        public ISensorListViewModel Deviation => ClampingModel.Deviation;
        public QEStrainUnitsViewModel UnitsModel => ClampingModel.UnitsViewModel;

        #endregion

        /// <summary>
        /// Backing field for IsEnabled. It starts false, so the gated commands start disabled until
        /// a caller enables the screen.
        /// </summary>
        private bool _IsEnabled;

        /// <summary>
        /// Raises the change notification and refreshes command availability only when the value
        /// actually changes; assigning the current value does nothing.
        /// </summary>
        public bool IsEnabled
        {
            get => _IsEnabled;
            set
            {
                if (value != _IsEnabled)
                {
                    _IsEnabled = value;
                    OnPropertyChanged("IsEnabled");
                    RefreshStatus();
                }
            }
        }

        /// <summary>
        /// Re-queries CanExecute of the commands whose predicates read IsEnabled or the motion
        /// client status, including every option in the current context menu. The null-conditional
        /// calls cover variants where these commands were never created.
        /// </summary>
        internal void RefreshStatus()
        {
            // Commands must be executed on the main thread
            Device.BeginInvokeOnMainThread(() =>
            {
                ResetCommand?.ChangeCanExecute();
                SaveMeasurementCommand?.ChangeCanExecute();
                FireMountingCheckCommand?.ChangeCanExecute();

                // Update context menu buttons
                if (SensorContextMenuVM != null && SensorContextMenuVM.MenuOptions != null)
                {
                    // MenuOptions is replaced each time a sensor is touched, so only the options
                    // of the latest menu are refreshed.
                    foreach (var opt in SensorContextMenuVM.MenuOptions)
                    {
                        opt.Command?.ChangeCanExecute();
                    }
                }
            });
        }

        /// <summary>
        /// Both commands are created only by InitBLEDevices and stay null for variants that skip
        /// it.
        /// </summary>
        public Command<View> OnSensorTouchedCommand { get; private set; }
        public Command<SensorViewModelBase> EnableDisableCommand { get; private set; }
        /// <summary>
        /// One context-menu model is reused for every sensor; its MenuOptions and curtain action
        /// are replaced on each touch.
        /// </summary>
        public ContextMenuViewModel SensorContextMenuVM { get; protected set; }

        /// <summary>
        /// Option builders for single sensors and for tie bars. InitBLEDevices sets only the
        /// tie-bar builder, and the family init methods wrap whatever is present, so the
        /// single-sensor builder always starts from an empty list.
        /// </summary>
        private Func<SensorViewModelBase, IList<ContextMenuOptionViewModel>> GetSensorMenuOptions;
        private Func<SensorViewModelBase, IList<ContextMenuOptionViewModel>> GetTieBarMenuOptions;

        /// <summary>
        /// Sensor currently being moved. The Move option sets it and clears it when that sensor is
        /// deselected.
        /// </summary>
        private SensorViewModelBase _DraggableSensor = null;

        /// <summary>
        /// Notifies only on change, so clearing a value that is already null raises nothing.
        /// </summary>
        public SensorViewModelBase DraggableSensor
        {
            get => _DraggableSensor;
            set
            {
                if (value != _DraggableSensor)
                {
                    _DraggableSensor = value;
                    OnPropertyChanged("DraggableSensor");
                }
            }
        }

        /// <summary>
        /// Sets up the context menu shared by the QE2008W and QEBooster variants: touch handling,
        /// enable/disable and the three tie-bar options. It must run before a family init wraps
        /// GetTieBarMenuOptions and GetSensorMenuOptions.
        /// </summary>
        private void InitBLEDevices()
        {
            SensorContextMenuVM = new ContextMenuViewModel();

            // This will show the MenuOptions when a sensor is touched
            OnSensorTouchedCommand = new Command<View>(
                (view) =>
                {
                    // A view whose binding context is not a SensorViewModelBase gives null here
                    // and is not marked as selected.
                    SensorViewModelBase sensorVM = view.BindingContext as SensorViewModelBase;
                    if (sensorVM != null)
                        sensorVM.IsSelected = true;

                    // Determine the popup position
                    (double x, double y) = ScreenCoordinates.GetCoordinates(view);
                    (double width, double height) = ScreenCoordinates.GetScreenSize();
                    // Places the menu on the side with more room. On a screen 400 wide, a sensor
                    // at x = 120 is left of 200, so the menu opens to its right; at x = 300 it
                    // opens to its left.
                    RelativePosition popupPosition = (x < width / 2 ? RelativePosition.RightOfAnchor : RelativePosition.LeftOfAnchor);

                    // Tie bars are SensorListViewModel instances and get the tie-bar options;
                    // anything else gets the single-sensor options. A null builder yields null,
                    // and then no menu is shown.
                    IList<ContextMenuOptionViewModel> options = sensorVM is SensorListViewModel ? GetTieBarMenuOptions?.Invoke(sensorVM) : GetSensorMenuOptions?.Invoke(sensorVM);

                    if (options != null)
                    {
                        // Update the popup options
                        SensorContextMenuVM.MenuOptions = new ObservableCollection<ContextMenuOptionViewModel>(options);
                        // Touching the curtain deselects the sensor. This also ends a pending
                        // move, because the Move option listens for IsSelected turning false.
                        SensorContextMenuVM.OnCurtainTouchedAction = () => sensorVM.IsSelected = false;

                        // Show the popup
                        App.AppModel.SetPagePopupContentRelativeToAction(
                            new ContextMenuPopup()
                            {
                                BindingContext = SensorContextMenuVM
                            },
                            view,
                            popupPosition,
                            onInvisibleAction: () =>
                            {
                                // When the menu is hidden, a locatable sensor stops locating, so
                                // locating that was started from the menu ends with it.
                                if (view.BindingContext is ILocatableSensor locatable)
                                    locatable.IsLocating = false;
                            });
                    }
                },
                (view) => SensorContextMenuVM != null);

            // This will enable/disable a sensor
            EnableDisableCommand = new Command<SensorViewModelBase>(
                (sensor) =>
                {
                    // Flips the sensor's own flag first; for a tie bar the new value is then
                    // copied to every child. Disabling a tie bar with one child already disabled
                    // leaves all children disabled, and re-enabling it enables them all.
                    sensor.IsEnabled = !sensor.IsEnabled;

                    if (sensor is SensorListViewModel tieBarVM)
                    {
                        foreach (SensorViewModelBase child in tieBarVM.Children)
                        {
                            child.IsEnabled = sensor.IsEnabled;
                        }
                    }
                });

            // Builds new option objects on each call, each bound to the touched tie bar: rename,
            // move and the enable toggle.
            GetTieBarMenuOptions = (sensor) => new List<ContextMenuOptionViewModel>()
            {
                new ContextMenuOptionViewModel()
                {
                    Icon = "\uE3C9",
                    IconFontFamily = "GoogleIconsRound",
                    Text = Resx.AppResources.Rename,
                    Command = new Command(() =>
                    {
                        // IndexOf is zero-based, so the tie bar at index 1 gives 2 and the name
                        // reads as the resource word for tie bar followed by 2. A tie bar not in
                        // the list gives 0.
                        int tieBarIndex = TieBars.IndexOf(sensor) + 1;
                        string tieBarName = $"{Resx.AppResources.TieBar} {tieBarIndex}";
                        // The setting key is the resource key found for that name in the current
                        // culture, with Label appended, so each tie-bar position gets its own key.
                        string key = $"{Util.Translate.GetResourceKey(tieBarName, System.Globalization.CultureInfo.CurrentCulture)}Label";

                        // A new name entered in the dialog is written straight to the tie bar's
                        // Label through OnValueUpdated.
                        var popup = new DialogPopupContent()
                        {
                            CustomContent = new Views.Components.Settings.TextEntrySettingView()
                            {
                                BindingContext = new TextEntrySetting(sensor.Label, key, nameof(InitBLEDevices))
                                {
                                    IsEnabled = true,
                                    OnValueUpdated = newLabel => sensor.Label = newLabel,
                                    Hint =  Resx.AppResources.Name
                                }
                            }
                        };

                        // The popup binds to a dialog view model for its message and header, while
                        // its custom content keeps its own text-entry binding.
                        popup.BindingContext = new DialogPopupViewModel()
                        {
                            CancelOnCurtainTouch = true,
                            IsHeaderVisible = false,
                            MessageText = Resx.AppResources.EditTieBarName
                        };

                        App.AppModel.SetAppPopupContentAction(popup);

                        // The context menu is hidden and the tie bar deselected as soon as the
                        // dialog opens, not when editing ends.
                        SensorContextMenuVM.IsVisible = false;
                        sensor.IsSelected = false;
                    })
                },

                new ContextMenuOptionViewModel()
                {
                    Icon = "\uF047",
                    IconFontFamily = "FontAwesomeSolid",
                    Text = Resx.AppResources.Move,
                    Command = new Command(()=>
                        {
                            // Declared null first so the handler can refer to itself and
                            // unsubscribe the first time the tie bar is deselected.
                            PropertyChangedEventHandler onIsSelectedChanged = null;
                            onIsSelectedChanged = (object sender, PropertyChangedEventArgs e) =>
                            {
                                // Only IsSelected turning false ends the move; other property
                                // changes on the tie bar are ignored.
                                if (e.PropertyName.Equals("IsSelected") && !sensor.IsSelected)
                                {
                                    DraggableSensor = null;
                                    sensor.PropertyChanged -= onIsSelectedChanged;
                                }
                            };

                            // The menu is hidden but the tie bar stays selected, which keeps the
                            // drag active until something sets IsSelected to false.
                            SensorContextMenuVM.IsVisible = false;
                            sensor.PropertyChanged += onIsSelectedChanged;
                            DraggableSensor = sensor;
                        })
                },

                new ContextMenuOptionViewModel()
                {
                    Icon = "\uEF44",
                    Text = Resx.AppResources.Disable,
                    IconFontFamily = "GoogleIconsRound",
                    Command = new Command(()=>
                        {
                            // Runs the shared toggle, so on a tie bar that is already disabled
                            // this option enables it again.
                            SensorContextMenuVM.IsVisible = false;
                            EnableDisableCommand?.Execute(sensor);
                            sensor.IsSelected = false;
                        })
                }
            };
        }

        #region QE 2008

        /// <summary>
        /// Both commands are created only by InitQE2008W.
        /// </summary>
        public Command FireMountingCheckCommand { get; private set; }
        public Command OpenExportDialog { get; private set; }
        /// <summary>
        /// Reads the status through a cast to QE2WSetModel. Only commands created in InitQE2008W
        /// use it.
        /// </summary>
        private QE2WSetModel.ClientStatus MotionClientStatus =>
            (ClampingModel.QESetModel as QE2WSetModel).MotionClientStatus;

        /// <summary>
        /// Adds the QE2008W features on top of InitBLEDevices: single-sensor values in CSV output,
        /// the mounting check, a PDF report with a screenshot, the export dialog and extra
        /// context-menu options. InitBLEDevices must run first because the wrappers below copy the
        /// delegates it sets.
        /// </summary>
        private void InitQE2008W()
        {
            InitBLEDevices();
            StoreSingleSensorValues = true;

            // The mounting check starts the motion client and starts alignment checks on every tie
            // bar. It then waits, and afterwards stops the checks and the client.
            MountingCheckPopupViewModel mountingCheckVM = new MountingCheckPopupViewModel()
            {
                MountingCheckAction = async () =>
                {
                    // The fire command's CanExecute reads MotionClientStatus, so it is
                    // re-evaluated after the client starts and again after it stops.
                    await (ClampingModel.QESetModel as QE2WSetModel).InitMotionClient();

                    FireMountingCheckCommand?.ChangeCanExecute();

                    // Each element of TieBars is cast to IAlignableSensorList by the foreach.
                    foreach (IAlignableSensorList tiebar in TieBars)
                    {
                        tiebar.AlignmentModel.InitAlignmentCheck();
                    }

                    // Polls once a second while any ready tie bar reports IsCheckingAlignment as
                    // false. Tie bars that are not ready are ignored, so with none ready the wait
                    // ends at once.
                    while (TieBars
                        .Where(tieBar => tieBar.IsReady)
                        .Any(tieBar => !((IAlignableSensorList)tieBar).IsCheckingAlignment))
                        await Task.Delay(1000);

                    // Stops the check on every tie bar, including those that were not ready.
                    foreach (IAlignableSensorList tiebar in TieBars)
                    {
                        tiebar.AlignmentModel.StopMountingCheck();
                    }

                    await (ClampingModel.QESetModel as QE2WSetModel).StopMotionClient();

                    FireMountingCheckCommand?.ChangeCanExecute();
                }
            };

            // Opens the mounting-check popup, waits for the check to finish, then sets every
            // sensor of the set model back to its default LED setting. It is enabled only while
            // IsEnabled is true and the motion client is off.
            FireMountingCheckCommand = new Command(
                async () =>
                {
                    App.AppModel.SetAppPopupContentAction(
                        new MountingCheckPopupContent()
                        {
                            BindingContext = mountingCheckVM
                        });

                    await mountingCheckVM.FireMountingCheck();

                    ClampingModel.QESetModel.Sensors.ForEach(
                        sensor => (sensor as ILEDConfigurableSensor).CurrentLEDConfig =
                        (sensor as ILEDConfigurableSensor).DefaultLEDConfig);
                },
                () => IsEnabled && MotionClientStatus == QE2WSetModel.ClientStatus.Off);

            // Starts as an empty stream so the report has an image entry before any screenshot
            // exists. The export wrapper below reassigns this captured variable, and the PDF
            // builder reads it when it runs, so it gets the latest screenshot.
            var saveScreenshot = System.IO.Stream.Null;

            // The PDF exporter fills a template from a dictionary of strings keyed with T and a
            // single screenshot stream keyed with I. It also receives a template file name and one
            // font file used for the regular, bold and italic styles.
            Exporters.Add(new PDFFileExporter(
            (pdfExporter)=>
            {
                // Runs on a thread-pool thread. The indices are fixed: tie bars 0 to 3 and sensors
                // 0 to 7, so fewer than four tie bars or eight sensors throws while the dictionary
                // is built. Sensor keys are S, then tie-bar number, then position, and read index
                // 2 × (tie bar − 1) + (position − 1); for example S31 reads sensor 4 and S42 reads
                // sensor 7.
                return Task.Run(() => {

                // One formatter per unit, each following the significant-figures setting. Every
                // value entry renders the strain measurement through one of them, and falls back
                // to the placeholder text when the source is not ready or the formatted string is
                // null.
                var microstrainFormatter = new MeasurementFormatter(ClampingModel.UnitsViewModel.Units.Microstrains, App.AppSettings.ShowSignificantFiguresOnly);
                var kilonewtonsFormatter = new MeasurementFormatter(ClampingModel.UnitsViewModel.Units.Kilonewtons, App.AppSettings.ShowSignificantFiguresOnly);
                var tonsFormatter = new MeasurementFormatter(ClampingModel.UnitsViewModel.Units.Tons, App.AppSettings.ShowSignificantFiguresOnly);
                var tonsUSFormatter = new MeasurementFormatter(ClampingModel.UnitsViewModel.Units.TonsUS, App.AppSettings.ShowSignificantFiguresOnly);
                // Average is given only in microstrain and the totals only in force units.
                // Unbalance uses the deviation's plain value string with a percent sign appended,
                // not any formatter.
                var tonsUKFormatter = new MeasurementFormatter(ClampingModel.UnitsViewModel.Units.TonsUK, App.AppSettings.ShowSignificantFiguresOnly);

                // Labels are translated into the culture named by the second item of the language
                // picker's value. The borehole diameter shows the placeholder when boreholes are
                // disabled, and the length unit follows the inches setting. The date format joins
                // that culture's short date and long time patterns, such as M/d/yyyy h:mm:ss tt
                // for en-US.
                return new System.Collections.Generic.Dictionary<string, object>
                {
                    {"T<ClampingReportTitle>", Util.Translate.FromCurrentTo(Resx.AppResources.ClampingReportTitle, new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2))},
                    {"T<ReportDisclosure>", Util.Translate.FromCurrentTo(Resx.AppResources.ReportQuavatiaDisclosure, new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2))},
                    {"I<Screenshot>", saveScreenshot},

                    {"T<OpTitle>", Util.Translate.FromCurrentTo(Resx.AppResources.Operator, new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2)) },
                    {"T<Operator>", QEParametersModel.OperatorName.GetStringValue() },

                    {"T<MachineTitle>", Util.Translate.FromCurrentTo(Resx.AppResources.Machine, new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2)) },
                    {"T<Machine>", QEParametersModel.MachineName.GetStringValue() },

                    {"T<BDTitle>", Util.Translate.FromCurrentTo(Resx.AppResources.BarDiameter, new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2)) },
                    {"T<BarDiameter>", QEParametersModel.BarDiameter.GetStringValue() },

                    {"T<BoreDTitle>", Util.Translate.FromCurrentTo(Resx.AppResources.BoreholeDiameter, new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2)) },
                    {"T<BoreholeDiameter>", QEParametersModel.EnableBorehole.SettingValue ? QEParametersModel.BoreholeDiameter.GetStringValue() : Resx.AppResources.Placeholder},

                    {"T<LengthUnit>", Util.Translate.FromCurrentTo(App.AppSettings.UseInches.SettingValue? Resx.AppResources.Inches: Resx.AppResources.Millimetre, new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2)) },

                    {"T<TolTitle>", Util.Translate.FromCurrentTo(Resx.AppResources.Tolerance, new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2)) },
                    {"T<Tolerance>", QEParametersModel.Tolerance.GetStringValue() },

                    {"T<YMTitle>", Util.Translate.FromCurrentTo(Resx.AppResources.YoungsModulus, new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2)) },
                    {"T<YoungsModulus>", QEParametersModel.YoungsModulus.GetStringValue() },

                    {"T<SVersionTitle>", Util.Translate.FromCurrentTo(Resx.AppResources.ReportQuavatiaVersionTitle, new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2)) },
                    {"T<AppVersion>", Xamarin.Essentials.VersionTracking.CurrentVersion},

                    {"T<DateTitle>", Util.Translate.FromCurrentTo(Resx.AppResources.Date, new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2)) },
                    {"T<Date>", DateTime.Now.ToString(new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2)) },

                    {"T<FormatTitle>", Util.Translate.FromCurrentTo(Resx.AppResources.Format, new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2)) },
                    {"T<DateFormat>", new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2).DateTimeFormat.ShortDatePattern + " " + new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2).DateTimeFormat.LongTimePattern },

                    {"T<MeasurementComment>", pdfExporter.MeasurementComment?? string.Empty },

                    {"T<SensorLabel>", Util.Translate.FromCurrentTo(Resx.AppResources.SensorLabel, new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2)) },
                    {"T<AvgLabel>", Util.Translate.FromCurrentTo(Resx.AppResources.Average, new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2)) },
                    {"T<TotalLabel>", Util.Translate.FromCurrentTo(Resx.AppResources.Total, new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2)) },
                    {"T<UnbLabel>", Util.Translate.FromCurrentTo(Resx.AppResources.Deviation, new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2)) },

                    {"T<UnbalanceCalculationSummary>", Util.Translate.FromCurrentTo(Resx.AppResources.UnbalanceCalculationSummary, new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2)) },

                    {"T<CommentsTitle>", Util.Translate.FromCurrentTo(Resx.AppResources.CommentsTitle, new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2)) },

                    {"T<TieBar1Name>", Util.Translate.FromCurrentTo(TieBars[0].Label, new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2))},
                    {"T<TieBar2Name>", Util.Translate.FromCurrentTo(TieBars[1].Label, new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2))},
                    {"T<TieBar3Name>", Util.Translate.FromCurrentTo(TieBars[2].Label, new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2))},
                    {"T<TieBar4Name>", Util.Translate.FromCurrentTo(TieBars[3].Label, new System.Globalization.CultureInfo(pdfExporter.LanguagePicker.SettingValue.Item2))},

                    {"T<TB1>", (TieBars[0].IsReady? TieBars[0].GetMeasurement[MeasurementType.Strain].GetValueString(microstrainFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<TB2>", (TieBars[1].IsReady? TieBars[1].GetMeasurement[MeasurementType.Strain].GetValueString(microstrainFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<TB3>", (TieBars[2].IsReady? TieBars[2].GetMeasurement[MeasurementType.Strain].GetValueString(microstrainFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<TB4>", (TieBars[3].IsReady? TieBars[3].GetMeasurement[MeasurementType.Strain].GetValueString(microstrainFormatter) : null)??Resx.AppResources.Placeholder},

                    {"T<TB1kN>", (TieBars[0].IsReady? TieBars[0].GetMeasurement[MeasurementType.Strain].GetValueString(kilonewtonsFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<TB2kN>", (TieBars[1].IsReady? TieBars[1].GetMeasurement[MeasurementType.Strain].GetValueString(kilonewtonsFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<TB3kN>", (TieBars[2].IsReady? TieBars[2].GetMeasurement[MeasurementType.Strain].GetValueString(kilonewtonsFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<TB4kN>", (TieBars[3].IsReady? TieBars[3].GetMeasurement[MeasurementType.Strain].GetValueString(kilonewtonsFormatter) : null)??Resx.AppResources.Placeholder},

                    {"T<TB1t>", (TieBars[0].IsReady? TieBars[0].GetMeasurement[MeasurementType.Strain].GetValueString(tonsFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<TB2t>", (TieBars[1].IsReady? TieBars[1].GetMeasurement[MeasurementType.Strain].GetValueString(tonsFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<TB3t>", (TieBars[2].IsReady? TieBars[2].GetMeasurement[MeasurementType.Strain].GetValueString(tonsFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<TB4t>", (TieBars[3].IsReady? TieBars[3].GetMeasurement[MeasurementType.Strain].GetValueString(tonsFormatter) : null)??Resx.AppResources.Placeholder},

                    {"T<TB1tUS>", (TieBars[0].IsReady? TieBars[0].GetMeasurement[MeasurementType.Strain].GetValueString(tonsUSFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<TB2tUS>", (TieBars[1].IsReady? TieBars[1].GetMeasurement[MeasurementType.Strain].GetValueString(tonsUSFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<TB3tUS>", (TieBars[2].IsReady? TieBars[2].GetMeasurement[MeasurementType.Strain].GetValueString(tonsUSFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<TB4tUS>", (TieBars[3].IsReady? TieBars[3].GetMeasurement[MeasurementType.Strain].GetValueString(tonsUSFormatter) : null)??Resx.AppResources.Placeholder},

                    {"T<TB1tUK>", (TieBars[0].IsReady? TieBars[0].GetMeasurement[MeasurementType.Strain].GetValueString(tonsUKFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<TB2tUK>", (TieBars[1].IsReady? TieBars[1].GetMeasurement[MeasurementType.Strain].GetValueString(tonsUKFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<TB3tUK>", (TieBars[2].IsReady? TieBars[2].GetMeasurement[MeasurementType.Strain].GetValueString(tonsUKFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<TB4tUK>", (TieBars[3].IsReady? TieBars[3].GetMeasurement[MeasurementType.Strain].GetValueString(tonsUKFormatter) : null)??Resx.AppResources.Placeholder},


                    {"T<S11>", (ClampingModel.Sensors[0].IsReady? ClampingModel.Sensors[0].GetMeasurement[MeasurementType.Strain].GetValueString(microstrainFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S11kN>", (ClampingModel.Sensors[0].IsReady? ClampingModel.Sensors[0].GetMeasurement[MeasurementType.Strain].GetValueString(kilonewtonsFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S11t>", (ClampingModel.Sensors[0].IsReady? ClampingModel.Sensors[0].GetMeasurement[MeasurementType.Strain].GetValueString(tonsFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S11tUS>", (ClampingModel.Sensors[0].IsReady? ClampingModel.Sensors[0].GetMeasurement[MeasurementType.Strain].GetValueString(tonsUSFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S11tUK>", (ClampingModel.Sensors[0].IsReady? ClampingModel.Sensors[0].GetMeasurement[MeasurementType.Strain].GetValueString(tonsUKFormatter) : null)??Resx.AppResources.Placeholder},

                    {"T<S12>", (ClampingModel.Sensors[1].IsReady? ClampingModel.Sensors[1].GetMeasurement[MeasurementType.Strain].GetValueString(microstrainFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S12kN>", (ClampingModel.Sensors[1].IsReady? ClampingModel.Sensors[1].GetMeasurement[MeasurementType.Strain].GetValueString(kilonewtonsFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S12t>", (ClampingModel.Sensors[1].IsReady? ClampingModel.Sensors[1].GetMeasurement[MeasurementType.Strain].GetValueString(tonsFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S12tUS>", (ClampingModel.Sensors[1].IsReady? ClampingModel.Sensors[1].GetMeasurement[MeasurementType.Strain].GetValueString(tonsUSFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S12tUK>", (ClampingModel.Sensors[1].IsReady? ClampingModel.Sensors[1].GetMeasurement[MeasurementType.Strain].GetValueString(tonsUKFormatter) : null)??Resx.AppResources.Placeholder},

                    {"T<S21>", (ClampingModel.Sensors[2].IsReady? ClampingModel.Sensors[2].GetMeasurement[MeasurementType.Strain].GetValueString(microstrainFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S21kN>", (ClampingModel.Sensors[2].IsReady? ClampingModel.Sensors[2].GetMeasurement[MeasurementType.Strain].GetValueString(kilonewtonsFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S21t>", (ClampingModel.Sensors[2].IsReady? ClampingModel.Sensors[2].GetMeasurement[MeasurementType.Strain].GetValueString(tonsFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S21tUS>", (ClampingModel.Sensors[2].IsReady? ClampingModel.Sensors[2].GetMeasurement[MeasurementType.Strain].GetValueString(tonsUSFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S21tUK>", (ClampingModel.Sensors[2].IsReady? ClampingModel.Sensors[2].GetMeasurement[MeasurementType.Strain].GetValueString(tonsUKFormatter) : null)??Resx.AppResources.Placeholder},

                    {"T<S22>", (ClampingModel.Sensors[3].IsReady? ClampingModel.Sensors[3].GetMeasurement[MeasurementType.Strain].GetValueString(microstrainFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S22kN>", (ClampingModel.Sensors[3].IsReady? ClampingModel.Sensors[3].GetMeasurement[MeasurementType.Strain].GetValueString(kilonewtonsFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S22t>", (ClampingModel.Sensors[3].IsReady? ClampingModel.Sensors[3].GetMeasurement[MeasurementType.Strain].GetValueString(tonsFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S22tUS>", (ClampingModel.Sensors[3].IsReady? ClampingModel.Sensors[3].GetMeasurement[MeasurementType.Strain].GetValueString(tonsUSFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S22tUK>", (ClampingModel.Sensors[3].IsReady? ClampingModel.Sensors[3].GetMeasurement[MeasurementType.Strain].GetValueString(tonsUKFormatter) : null)??Resx.AppResources.Placeholder},

                    {"T<S31>", (ClampingModel.Sensors[4].IsReady? ClampingModel.Sensors[4].GetMeasurement[MeasurementType.Strain].GetValueString(microstrainFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S31kN>", (ClampingModel.Sensors[4].IsReady? ClampingModel.Sensors[4].GetMeasurement[MeasurementType.Strain].GetValueString(kilonewtonsFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S31t>", (ClampingModel.Sensors[4].IsReady? ClampingModel.Sensors[4].GetMeasurement[MeasurementType.Strain].GetValueString(tonsFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S31tUS>", (ClampingModel.Sensors[4].IsReady? ClampingModel.Sensors[4].GetMeasurement[MeasurementType.Strain].GetValueString(tonsUSFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S31tUK>", (ClampingModel.Sensors[4].IsReady? ClampingModel.Sensors[4].GetMeasurement[MeasurementType.Strain].GetValueString(tonsUKFormatter) : null)??Resx.AppResources.Placeholder},

                    {"T<S32>", (ClampingModel.Sensors[5].IsReady? ClampingModel.Sensors[5].GetMeasurement[MeasurementType.Strain].GetValueString(microstrainFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S32kN>", (ClampingModel.Sensors[5].IsReady? ClampingModel.Sensors[5].GetMeasurement[MeasurementType.Strain].GetValueString(kilonewtonsFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S32t>", (ClampingModel.Sensors[5].IsReady? ClampingModel.Sensors[5].GetMeasurement[MeasurementType.Strain].GetValueString(tonsFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S32tUS>", (ClampingModel.Sensors[5].IsReady? ClampingModel.Sensors[5].GetMeasurement[MeasurementType.Strain].GetValueString(tonsUSFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S32tUK>", (ClampingModel.Sensors[5].IsReady? ClampingModel.Sensors[5].GetMeasurement[MeasurementType.Strain].GetValueString(tonsUKFormatter) : null)??Resx.AppResources.Placeholder},

                    {"T<S41>", (ClampingModel.Sensors[6].IsReady? ClampingModel.Sensors[6].GetMeasurement[MeasurementType.Strain].GetValueString(microstrainFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S41kN>", (ClampingModel.Sensors[6].IsReady? ClampingModel.Sensors[6].GetMeasurement[MeasurementType.Strain].GetValueString(kilonewtonsFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S41t>", (ClampingModel.Sensors[6].IsReady? ClampingModel.Sensors[6].GetMeasurement[MeasurementType.Strain].GetValueString(tonsFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S41tUS>", (ClampingModel.Sensors[6].IsReady? ClampingModel.Sensors[6].GetMeasurement[MeasurementType.Strain].GetValueString(tonsUSFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S41tUK>", (ClampingModel.Sensors[6].IsReady? ClampingModel.Sensors[6].GetMeasurement[MeasurementType.Strain].GetValueString(tonsUKFormatter) : null)??Resx.AppResources.Placeholder},

                    {"T<S42>", (ClampingModel.Sensors[7].IsReady? ClampingModel.Sensors[7].GetMeasurement[MeasurementType.Strain].GetValueString(microstrainFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S42kN>", (ClampingModel.Sensors[7].IsReady? ClampingModel.Sensors[7].GetMeasurement[MeasurementType.Strain].GetValueString(kilonewtonsFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S42t>", (ClampingModel.Sensors[7].IsReady? ClampingModel.Sensors[7].GetMeasurement[MeasurementType.Strain].GetValueString(tonsFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S42tUS>", (ClampingModel.Sensors[7].IsReady? ClampingModel.Sensors[7].GetMeasurement[MeasurementType.Strain].GetValueString(tonsUSFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<S42tUK>", (ClampingModel.Sensors[7].IsReady? ClampingModel.Sensors[7].GetMeasurement[MeasurementType.Strain].GetValueString(tonsUKFormatter) : null)??Resx.AppResources.Placeholder},

                    {"T<Average>", (Average.IsReady? Average.GetMeasurement[MeasurementType.Strain].GetValueString(microstrainFormatter) : null)??Resx.AppResources.Placeholder},

                    {"T<TotalkN>", (Sum.IsReady? Sum.GetMeasurement[MeasurementType.Strain].GetValueString(kilonewtonsFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<Totalt>", (Sum.IsReady? Sum.GetMeasurement[MeasurementType.Strain].GetValueString(tonsFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<TotaltUS>", (Sum.IsReady? Sum.GetMeasurement[MeasurementType.Strain].GetValueString(tonsUSFormatter) : null)??Resx.AppResources.Placeholder},
                    {"T<TotaltUK>", (Sum.IsReady? Sum.GetMeasurement[MeasurementType.Strain].GetValueString(tonsUKFormatter) : null)??Resx.AppResources.Placeholder},

                    {"T<Unbalance>", (Deviation.IsReady? $"{Deviation.GetMeasurement[MeasurementType.Strain].ValueString}%" : null)??Resx.AppResources.Placeholder}
                };
                });
            }, defaultTemplatePath: "ClampingMeasurementReport.docx", new Quavatia.Util.FontRequest {
                FontName = "Go Noto CJKCore",
                BoldResourceName = "GoNotoCJKCore.ttf",
                ItalicResourceName = "GoNotoCJKCore.ttf",
                RegularResourceName = "GoNotoCJKCore.ttf"}));

            // Add screenshot to save action
            var baseExportMeasurement = ExportMeasurementAction;
            DialogPopupViewModel spinnerDialogVM = new DialogPopupViewModel()
            {
                TitleText = Resx.AppResources.Save,
                CancelOnCurtainTouch = true,
                CurtainStyle = Styles.BoxViewStyles.LightWhiteCurtain
            };
            // Replaces the export action with a wrapper around the constructor's version, which is
            // held in baseExportMeasurement before the replacement so the wrapper does not call
            // itself.
            ExportMeasurementAction = async (fileRootName) =>
            {
                // Same early exit as the base action, so no screenshot is taken when nothing is
                // selected.
                if (Exporters.Count == 0 || Exporters.All(exp => !exp.IsSelected))
                {
                    return;
                }

                // Notifications pause before the capture, with a 100 ms pause in between. The base
                // action pauses them again and resumes them at its end.
                ClampingModel.UnsubscribeFromNotifications();
                await Task.Delay(100);
                // Captures the selected menu item's view into the stream that the PDF builder
                // reads.
                saveScreenshot = await Quavatia.Util.Screenshot.MakeViewShot.Invoke(App.AppModel.SelectedMenuItem.View);

                await baseExportMeasurement(fileRootName);
            };

            // Opens the export settings popup with a default file name built like the base
            // action's fallback. It gets the same exporter list, so selections made there change
            // what the save action exports.
            OpenExportDialog = new Command(() =>
            {
                var exportPopup = new ExportSettingPopup()
                {
                    DefaultFileName = Resx.AppResources.MeasurementFileName + DateTime.Now.ToString(Resx.AppResources.Culture).Replace("/", "_"),
                    Exporters = Exporters
                };

                // The popup's custom content binds to this view model.
                exportPopup.CustomContent.BindingContext = this;

                App.AppModel.SetPagePopupContentAction(exportPopup);
            });

            // Tiebar options
            var getTieBarOptionsBase = GetTieBarMenuOptions;
            // Both builders are captured before they are replaced, so the new builders extend the
            // InitBLEDevices ones instead of calling themselves.
            var getSensorOptionsBase = GetSensorMenuOptions;

            // Adds a mounting-viewer option to the base tie-bar options. The list copy needs a
            // non-null base list, which the tie-bar builder set by InitBLEDevices returns.
            GetTieBarMenuOptions = (sensor) =>
            {
                var baseOptions = getTieBarOptionsBase?.Invoke(sensor);
                List<ContextMenuOptionViewModel> options = new List<ContextMenuOptionViewModel>(baseOptions);
                // The option text turns to the warning colour when the tie bar's sensors are not
                // aligned. It is available only for a ready tie bar while the screen is enabled
                // and the motion client is off.
                options.Add(new ContextMenuOptionViewModel()
                {
                    Icon = CustomIcons.QE2Unmounted,
                    IconFontFamily = "CustomIcons",
                    Text = Resx.AppResources.MountingViewer,
                    TextColor = (sensor as IAlignableSensorList).AreSensorsAligned ? Styles.Colors.Text : Styles.Colors.Warning,
                    Command = new Command(async () =>
                    {
                        // Hides the menu, awaits the mounting tool's startup, then deselects the
                        // tie bar.
                        SensorContextMenuVM.IsVisible = false;
                        await OpenMountingToolForTieBar(sensor);
                        sensor.IsSelected = false;
                    },
                    ()=> sensor.IsReady && IsEnabled && MotionClientStatus == QE2WSetModel.ClientStatus.Off)
                });
                return options;
            };

            // Starts from the base single-sensor options and adds a Locate toggle. The base list
            // is empty here because InitBLEDevices sets no sensor builder.
            GetSensorMenuOptions = (sensor) =>
            {
                // Display base options
                var baseOptions = getSensorOptionsBase?.Invoke(sensor);
                List<ContextMenuOptionViewModel> options = baseOptions != null ? new List<ContextMenuOptionViewModel>(baseOptions) : new List<ContextMenuOptionViewModel>();

                // Declared before assignment so its own command can update its icon and text after
                // toggling.
                ContextMenuOptionViewModel locateSensorOption = null;
                // Icon and text reflect the locating state at the moment the menu opens. The
                // command flips IsLocating and rewrites both, and it is enabled only for a ready
                // sensor while the screen is enabled.
                locateSensorOption = new ContextMenuOptionViewModel()
                {
                    Icon = (sensor as ILocatableSensor).IsLocating? "\uE0C7" : "\uE0C8",
                    IconFontFamily = "GoogleIconsSharp",
                    Text = (sensor as ILocatableSensor).IsLocating? Resx.AppResources.StopLocating : Resx.AppResources.Locate,
                    Command = new Command(() =>
                        {
                            (sensor as ILocatableSensor).IsLocating = !(sensor as ILocatableSensor).IsLocating;
                            locateSensorOption.Icon = (sensor as ILocatableSensor).IsLocating ? "\uE0C7" : "\uE0C8";
                            locateSensorOption.Text = (sensor as ILocatableSensor).IsLocating? Resx.AppResources.StopLocating : Resx.AppResources.Locate;
                        },
                        ()=> IsEnabled && sensor != null && sensor.IsReady)
                };
                options.Add(locateSensorOption);
                return options;
            };
        }

        /// <summary>
        /// Opens the alignment popup for one tie bar and starts the motion client. Closing the
        /// popup stops the client, restores the default LED settings on every sensor and refreshes
        /// command states. A sensor that is not an IAlignableSensorList is ignored.
        /// </summary>
        private async Task OpenMountingToolForTieBar(SensorViewModelBase sensor)
        {
            IAlignableSensorList alignableTieBar = sensor as IAlignableSensorList;

            if (alignableTieBar != null)
            {
                AlignmentViewModel alignmentModel = alignableTieBar.AlignmentModel;

                App.AppModel.SetAppPopupContentAction(
                    new MountingProcedurePopupContent()
                    {
                        BindingContext = alignmentModel
                    }, async () =>
                    {
                        await (ClampingModel.QESetModel as QE2WSetModel).StopMotionClient();

                        ClampingModel.QESetModel.Sensors.ForEach(
                            sensor => (sensor as ILEDConfigurableSensor).CurrentLEDConfig = (sensor as ILEDConfigurableSensor).DefaultLEDConfig);

                        RefreshStatus();
                    });

                // The alignment check starts before the motion client is started.
                alignmentModel.InitAlignmentCheck();

                await (ClampingModel.QESetModel as QE2WSetModel).InitMotionClient();

                // Re-evaluates the commands that read MotionClientStatus now that the client has
                // been started.
                RefreshStatus();
            }
        }

        #endregion

        #region QE Booster

        /// <summary>
        /// Mapping dialog model shared by all sensors; the Map sensor option sets its SelectedModel
        /// before showing it.
        /// </summary>
        private SensorMappingViewModel QEBoosterMappingModel;

        /// <summary>
        /// Adds a Map sensor option to the single-sensor menu; tie bars keep the base options from
        /// InitBLEDevices.
        /// </summary>
        private void InitQEBooster()
        {
            InitBLEDevices();

            // The mapping model receives the set model's cancel and map functions once, here, so
            // QESetModel must already be a QEBSetModel when the factory runs.
            QEBoosterMappingModel = new SensorMappingViewModel()
            {
                CancelMapping = (ClampingModel.QESetModel as QEBSetModel).CancelMapping,
                MapSensor = (ClampingModel.QESetModel as QEBSetModel).MapSensor
            };

            var getSensorOptionsBase = GetSensorMenuOptions;

            // The base options are empty here, as in InitQE2008W, so the single-sensor menu holds
            // only the map option.
            GetSensorMenuOptions = (sensor) =>
            {
                // Display base options
                var baseOptions = getSensorOptionsBase?.Invoke(sensor);
                List<ContextMenuOptionViewModel> options = baseOptions != null ? new List<ContextMenuOptionViewModel>(baseOptions) : new List<ContextMenuOptionViewModel>();

                // Display map sensor option
                options.Add(new ContextMenuOptionViewModel()
                {
                    Icon = "\uE157",
                    IconFontFamily = "GoogleIconsRound",
                    Text = Resx.AppResources.MapSensor,
                    TextColor = Styles.Colors.Text,
                    Command = new Command(() =>
                    {
                        // The same mapping model is reused, so this replaces any sensor chosen
                        // earlier. Closing the dialog deselects this sensor.
                        QEBoosterMappingModel.SelectedModel = sensor;

                        App.AppModel.SetAppPopupContentAction(
                            new DialogPopupContent()
                            {
                                BindingContext = QEBoosterMappingModel
                            },
                            onInvisibleAction: () => sensor.IsSelected = false);

                        // Close contexual menu
                        SensorContextMenuVM.IsVisible = false;
                    },
                    ()=> IsEnabled)
                });

                return options;
            };
        }
        #endregion
    }
}
