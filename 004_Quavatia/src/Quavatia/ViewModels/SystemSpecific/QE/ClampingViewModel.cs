/*
 * Groups a QE set model's sensors into tie-bar view models and adds Average, Sum and Deviation
 * aggregates built over the tie-bars' strain measurements. Each of the three static factories
 * decides how tie-bars are wrapped and then sets the measurement view model, the chart view model
 * and the settings. The private constructor builds TieBars first, then the flattened child
 * Sensors, then the aggregates. After SubscribeToNotifications, MessagingCenter messages call
 * Update, which refreshes children, tie-bars and aggregates, recomputes WorstTieBar and plots the
 * chart. IsEnabled is forwarded to MeasurementVM and ChartVM, so both must be assigned before it
 * is set.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

using Quavatia.Models;
using Quavatia.Models.Devices;
using Quavatia.Models.Devices.BLEClients;

using Quavatia.Resx;
using Quavatia.Util;
using Quavatia.ViewModels.Sensor;
using Quavatia.ViewModels.Sensor.Interfaces;
using Quavatia.Views;
using Quavatia.ViewModels.SystemSpecific.QE.QE2008;

namespace Quavatia.ViewModels.SystemSpecific.QE
{
    public class ClampingViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for WorstTieBar; null means the deviation is within tolerance or could not
        /// be evaluated.
        /// </summary>
        ISensorViewModel _WorstTieBar;
        bool _IsEnabled;

        #region Constructors
        /// <summary>
        /// Creates a <see cref="ClampingViewModel"/> for the QE2008W.
        /// </summary>
        /// <param name="qeSetModel">The <see cref="QE2008WSetModel"/> associated with this <see cref="ClampingViewModel"/>.</param>
        public static ClampingViewModel QE2008W(QESetModelBase qeSetModel, QEStrainUnitsViewModel unitsVM, bool burstAcquisitionCapable)
        {
            // Wraps each child sensor of a tie-bar; the tie-bar factory below passes it on to each
            // list view model it creates.
            Func<SensorModelBase, ISensorViewModel> getSensorVM = (sensor) => new QE2008SensorViewModel(sensor);
            // In the grouped (non-single) path GetTieBars always passes a SensorListModel here, so
            // the cast yields the pair of sensors for this tie-bar.
            Func<SensorModelBase, ISensorViewModel> getTieBarVM = (sensor) => new AlignableSensorListViewModelBase(sensor as SensorListModel, getSensorVM);
            // isTiebarSingleSensor defaults to false, so the set's sensors are grouped into four
            // two-sensor tie-bars.
            var clampingModel = new ClampingViewModel(qeSetModel, unitsVM, getTieBarVM);

            // Assigned after construction because the measurement view model is built from the
            // finished clamping model.
            clampingModel.MeasurementVM = QEMeasurementViewModel.QE2008W(clampingModel);
            // The burst-capable chart is the chart that the OnBurstMeasurementsUpdated handler
            // expects when it casts ChartVM. Its sensor list matches the default chart's list:
            // child sensors, tie-bars, then one aggregate.
            clampingModel.ChartVM = burstAcquisitionCapable ? new BurstCapableChartViewModel(qeSetModel) { GetSensors = () => {
                var sensors = new List<ISensorViewModel>();
                sensors.AddRange(clampingModel.Sensors);
                sensors.AddRange(clampingModel.TieBars);
                // Sum is charted when force units are visible; otherwise Average is charted.
                sensors.Add(clampingModel.UnitsViewModel.ForceIsVisible ? clampingModel.Sum : clampingModel.Average);
                return sensors;
            },
            UnitsViewModel = clampingModel.UnitsViewModel} : clampingModel.GetDefaultChartVM(qeSetModel, true);
            clampingModel.Settings = new SettingsViewModel()
            {
                BasicSettings = new ObservableCollection<ISettingViewModelBase>() {
                            QEParametersModel.OperatorName,
                            QEParametersModel.MachineName,
                            QEParametersModel.BarDiameter,
                            QEParametersModel.Tolerance,
                            QEParametersModel.YoungsModulus
                },
                AdvancedSettings = new ObservableCollection<ISettingViewModelBase>() {
                    QEParametersModel.EnableBorehole
                }
            };

            return clampingModel;
        }
        /// <summary>
        /// Creates a <see cref="ClampingViewModel"/> for the QE Booster (Reference motion).
        /// </summary>
        /// <param name="qeSetModel">The <see cref="QESetModelBase"/> associated with this <see cref="ClampingViewModel"/>.</param>
        public static ClampingViewModel QEBooster(QESetModelBase qeSetModel, QEStrainUnitsViewModel unitsVM)
        {
            // Booster tie-bars use plain SensorViewModelBase children inside a
            // SensorListViewModel, with no alignment support.
            Func<SensorModelBase, ISensorViewModel> getSensorVM = (sensor) => new SensorViewModelBase(sensor);
            Func<SensorModelBase, ISensorViewModel> getTieBarVM = (sensor) => new SensorListViewModel(sensor as SensorListModel, getSensorVM);
            var clampingModel = new ClampingViewModel(qeSetModel, unitsVM, getTieBarVM);

            clampingModel.MeasurementVM = QEMeasurementViewModel.QEBooster(clampingModel);
            // The default chart without PDF export.
            clampingModel.ChartVM = clampingModel.GetDefaultChartVM(qeSetModel, false);
            clampingModel.Settings = new SettingsViewModel()
            {
                BasicSettings = new ObservableCollection<ISettingViewModelBase>() {
                            QEParametersModel.OperatorName,
                            QEParametersModel.MachineName,
                            QEParametersModel.BarDiameter,
                            QEParametersModel.Tolerance,
                            QEParametersModel.YoungsModulus
                },
                AdvancedSettings = new ObservableCollection<ISettingViewModelBase>() {
                    QEParametersModel.EnableBorehole
                }
            };

            return clampingModel;
        }
        /// <summary>
        /// Creates a <see cref="ClampingViewModel"/> for the (X4.2 / QE1008) serial devices.
        /// </summary>
        /// <param name="qeSetModel">The <see cref="QESetModelBase"/> associated with this <see cref="ClampingViewModel"/>.</param>
        /// <param name="isTiebarSingleSensor">Flag denoting whether to make one or eight sensors per tiebar. True for one sensor, false for eight.</param>
        public static ClampingViewModel SerialDevices(QESetModelBase qeSetModel, QEStrainUnitsViewModel unitsVM, bool isTiebarSingleSensor)
        {
            // With single-sensor tie-bars, each sensor of the set becomes its own tie-bar view
            // model. Otherwise each grouped SensorListModel gets a SensorListViewModel that has no
            // child factory.
            var clampingModel = new ClampingViewModel(qeSetModel, unitsVM, (sensor) => isTiebarSingleSensor ? new SensorViewModelBase(sensor) as ISensorViewModel : new SensorListViewModel(sensor as SensorListModel), isTiebarSingleSensor);

            // DU4X measurement layout for single-sensor tie-bars, QE1008W for two sensors per
            // tie-bar.
            clampingModel.MeasurementVM = isTiebarSingleSensor ? QEMeasurementViewModel.DU4X(clampingModel) : QEMeasurementViewModel.QE1008W(clampingModel);
            clampingModel.ChartVM = clampingModel.GetDefaultChartVM(qeSetModel, false);
            // Serial devices get only the basic settings; there is no EnableBorehole advanced
            // setting.
            clampingModel.Settings = new SettingsViewModel()
            {
                BasicSettings = new ObservableCollection<ISettingViewModelBase>() {
                            QEParametersModel.OperatorName,
                            QEParametersModel.MachineName,
                            QEParametersModel.BarDiameter,
                            QEParametersModel.Tolerance,
                            QEParametersModel.YoungsModulus
                }
            };

            return clampingModel;
        }
        #endregion

        /// <summary>
        /// GetSensors captures this, so the list is rebuilt on every call and follows the current
        /// ForceIsVisible state.
        /// </summary>
        private QEChartViewModel GetDefaultChartVM(QESetModelBase qeSetModel, bool canExportPDF)
        {
            return new QEChartViewModel(qeSetModel, canExportPDF)
            {
                GetSensors = () =>
                {
                    var sensors = new List<ISensorViewModel>();
                    // Sensors is null when FlattenTieBars got an empty list or a tie-bar that is
                    // not an ISensorListViewModel.
                    if (this.Sensors != null) sensors.AddRange(this.Sensors);
                    sensors.AddRange(this.TieBars);
                    sensors.Add(this.UnitsViewModel.ForceIsVisible ? this.Sum : this.Average);
                    return sensors;
                },
                UnitsViewModel = this.UnitsViewModel
            };
        }

        /// <summary>
        /// The order matters: Sensors and the three aggregates are all derived from TieBars, so
        /// TieBars must be assigned first.
        /// </summary>
        private ClampingViewModel(QESetModelBase qeSetModel, QEStrainUnitsViewModel unitsVM, Func<SensorModelBase, ISensorViewModel> getTieBarVM, bool isTiebarSingleSensor = false)
        {
            QESetModel = qeSetModel;
            UnitsViewModel = unitsVM;
            TieBars = GetTieBars(qeSetModel.Sensors, getTieBarVM, isTiebarSingleSensor);
            // A tie-bar that is not an ISensorListViewModel becomes null here, which makes
            // FlattenTieBars return null.
            Sensors = FlattenTieBars(TieBars.Select(tb => tb as ISensorListViewModel).ToList());
            Average = GetAverage(TieBars);
            Sum = GetSum(TieBars);
            Deviation = GetDeviation(TieBars);
        }

        #region Properties
        /// <summary>
        /// A <see cref="MeasurementViewModel"/> for displaying values from <see cref="QESetModel"/>.
        /// </summary>
        public QEMeasurementViewModel MeasurementVM { get; private set; }
        /// <summary>
        /// A <see cref="ChartViewModel"/> for <see cref="QESetModel"/>.
        /// </summary>
        public ChartViewModel ChartVM { get; private set; }
        /// <summary>
        /// A <see cref="SettingsViewModel"/> wrapping the settings relevant to a Clamping operation.
        /// </summary>
        public SettingsViewModel Settings { get; private set; }

        /// <summary>
        /// The underlying <see cref="QESetModelBase"/> model.
        /// </summary>
        public QESetModelBase QESetModel { get; }
        public QEStrainUnitsViewModel UnitsViewModel { get; }
        public List<ISensorViewModel> Sensors { get; }
        public List<ISensorViewModel> TieBars { get; }
        public ISensorListViewModel Average { get; }
        public ISensorListViewModel Sum { get; }
        public ISensorListViewModel Deviation { get; }
        /// <summary>
        /// Changing the worst tie-bar also raises IsOutOfTolerance, because that property is
        /// derived from this one.
        /// </summary>
        public ISensorViewModel WorstTieBar {
            get => _WorstTieBar;
            private set {
                if (value != _WorstTieBar) {
                    _WorstTieBar = value;
                    OnPropertyChanged(nameof(WorstTieBar));
                    OnPropertyChanged(nameof(IsOutOfTolerance));
                }
            }
        }
        /// <summary>
        /// True whenever ComputeWorstTiebar found a tie-bar, i.e. the deviation reached the
        /// tolerance.
        /// </summary>
        public bool IsOutOfTolerance => WorstTieBar != null;

        /// <summary>
        /// Setting the same value again does nothing. A real change is pushed to MeasurementVM and
        /// ChartVM, which the factories always assign.
        /// </summary>
        public bool IsEnabled {
            get => _IsEnabled;
            set {
                if (value != _IsEnabled) {
                    _IsEnabled = value;
                    OnPropertyChanged(nameof(IsEnabled));
                    MeasurementVM.IsEnabled = value;
                    ChartVM.IsEnabled = value;
                }
            }
        }
        #endregion
        #region Notifications

        /// <summary>
        /// Unsubscribes first, so calling this again does not register the handlers twice. Tie-bars
        /// re-evaluate their enabled state before updates start arriving.
        /// </summary>
        public void SubscribeToNotifications()
        {
            UnsubscribeFromNotifications();

            TieBars.ForEach(tb => tb.RefreshEnable());

            // Strain and motion messages both go through Update; only the measurement type
            // differs.
            MessagingCenter.Subscribe<DeviceClientBase, MeasurementArgs>(this, "OnStrainValuesUpdated", async (DeviceClientBase s, MeasurementArgs args) => await Update(MeasurementType.Strain));
            MessagingCenter.Subscribe<DeviceClientBase, MeasurementArgs>(this, "OnMotionValuesUpdated", async (DeviceClientBase s, MeasurementArgs args) => await Update(MeasurementType.Angle));

            // Only sensors that implement IBatteryStatusViewModel refresh; a null Sensors list is
            // skipped.
            MessagingCenter.Subscribe<DeviceClientBase>(this, "OnBatteryStatusesUpdated", (DeviceClientBase s) => Sensors?.ForEach(sensor => { (sensor as IBatteryStatusViewModel)?.UpdateBatteryStatus(); }));

            // Burst results go straight to the chart, which must be a BurstCapableChartViewModel
            // for this to work.
            MessagingCenter.Subscribe<DeviceClientBase, MeasurementArgs>(this, "OnBurstMeasurementsUpdated", async (DeviceClientBase s, MeasurementArgs args) => await (ChartVM as BurstCapableChartViewModel).PopulateBurstMeasurements(args.Type));

            // Only QE2W sets expose motion client status changes; each change refreshes battery
            // and measurement status.
            if (QESetModel is QE2WSetModel qe2wModel)
            {
                qe2wModel.MotionClientStatusChanged += OnMotionClientStatusChanged;
            }
        }
        /// <summary>
        /// Mirrors SubscribeToNotifications. Removing an event handler that was never added has no
        /// effect in C#.
        /// </summary>
        public void UnsubscribeFromNotifications()
        {
            MessagingCenter.Unsubscribe<DeviceClientBase, MeasurementArgs>(this, "OnStrainValuesUpdated");
            MessagingCenter.Unsubscribe<DeviceClientBase, MeasurementArgs>(this, "OnMotionValuesUpdated");

            MessagingCenter.Unsubscribe<DeviceClientBase>(this, "OnBatteryStatusesUpdated");

            MessagingCenter.Unsubscribe<DeviceClientBase, MeasurementArgs>(this, "OnBurstMeasurementsUpdated");

            if (QESetModel is QE2WSetModel qe2wModel)
            {
                qe2wModel.MotionClientStatusChanged -= OnMotionClientStatusChanged;
            }
        }
        private void OnMotionClientStatusChanged(object sender, EventArgs args) => RefreshStatus();
        /// <summary>
        /// Re-reads battery status for every child sensor that supports it, then refreshes the
        /// measurement view model's status.
        /// </summary>
        public void RefreshStatus()
        {
            Sensors?.ForEach(sensor => { (sensor as IBatteryStatusViewModel)?.UpdateBatteryStatus(); });
            MeasurementVM.RefreshStatus();
        }

        /// <summary>
        /// Updates the TieBars,ChartVM and Statistics to display the latest measurements.
        /// </summary>
        public async Task Update(MeasurementType type)
        {
            // Angle values are shown without units and without significant-figure rounding. Other
            // types use the selected strain units and the app's significant-figure setting.
            var formatter = type switch
            {
                MeasurementType.Angle => MeasurementFormatter.NoUnitsIgnoreSignificantFigures,
                _ => new MeasurementFormatter(UnitsViewModel.SelectedUnits, App.AppSettings.ShowSignificantFiguresOnly),
            };

            // Each tie-bar's child sensors are updated before the tie-bar itself, and all tie-bars
            // are updated before the aggregates.
            foreach (var tiebar in TieBars)
            {
                //update the children (for both with and without motion)
                if (tiebar is ISensorListViewModel tiebarWithChildren)
                {
                    foreach (var sensor in tiebarWithChildren.Children) sensor.MeasurementsUpdated(type, formatter);
                }
                tiebar.MeasurementsUpdated(type, formatter);
            }

            Average.MeasurementsUpdated(type, formatter);
            Sum.MeasurementsUpdated(type, formatter);
            // Deviation is a percentage, so it is formatted without unit conversion whatever units
            // are selected.
            Deviation.MeasurementsUpdated(type, new MeasurementFormatter(new NoUnitsConversion(), App.AppSettings.ShowSignificantFiguresOnly));

            // Runs after the aggregates are updated, because it reads the Deviation and Average
            // values.
            WorstTieBar = ComputeWorstTiebar();

            // The chart snapshot is plotted last, after every view model holds the new values.
            await ChartVM.PlotSnapshot(type);
        }
        /// <summary>
        /// Returns null while Deviation is not ready or is below the tolerance setting. A deviation
        /// equal to the tolerance counts as out of tolerance. Example: with tolerance 5, a
        /// deviation of 4.2 gives null and a deviation of 6.1 selects a tie-bar.
        /// </summary>
        private ISensorViewModel ComputeWorstTiebar()
        {
            if (!Deviation.IsReady) return null;
            var tolerance = QEParametersModel.Tolerance.SettingValue;

            // double.Parse reads ValueString with the current culture, so the formatted value must
            // parse back as a number.
            if (tolerance > double.Parse(Deviation.GetMeasurement[MeasurementType.Strain].ValueString)) return null;

            // Picks the ready, enabled tie-bar whose strain is furthest from the average. Example:
            // with average 100 and strains 96, 103 and 108, the distances are 4, 3 and 8, so the
            // third tie-bar is chosen.
            return TieBars.Where(tiebar => tiebar.IsReady && tiebar.IsEnabled && tiebar.GetMeasurement[MeasurementType.Strain].ValueString != null)
                .OrderByDescending(tiebar => {
                    var tiebarStrain = double.Parse(tiebar.GetMeasurement[MeasurementType.Strain].ValueString);
                    var clampingAverage = double.Parse(Average.GetMeasurement[MeasurementType.Strain].ValueString);
                    return Math.Abs(tiebarStrain - clampingAverage);
                })
                .First();
        }
        #endregion


        #region Helpers
        /// <summary>
        /// Builds one view model per tie-bar and sets its display label. In grouped mode it first
        /// builds four pair models from eight sensor slots.
        /// </summary>
        private List<ISensorViewModel> GetTieBars(List<SensorModelBase> sensors, Func<SensorModelBase, ISensorViewModel> getTieBarVM, bool isTiebarSingleSensor)
        {
            List<SensorModelBase> tieBarSensorModels;
            List<ISensorViewModel> tieBarViewModels;

            if (!isTiebarSingleSensor)
            {

                // The run counts as a motion run if any sensor carries an Angle measurement; only
                // then are angle lists built and averaged.
                bool isMotionClampingRun = sensors.Any(s => s.Measurements.Any(meas => meas.Type.Equals(MeasurementType.Angle)));
                //gather measurements that are explicitly tied to the sensor
                var sensorListSensorModels = new List<SensorModelBase>();
                var strainMeasurements = new List<MeasurementModel>();
                var angleMeasurements = isMotionClampingRun ? new List<MeasurementModel>() : null;
                // Always fills eight slots. Missing sensors become blank SensorModelBase
                // instances, and missing measurements become empty models of the right type.
                // Example: with five sensors, slots 5 to 7 are blank.
                for (int i = 0; i < 8; ++i)
                {
                    sensorListSensorModels.Add(sensors.Count > i ? sensors[i] : new SensorModelBase());
                    strainMeasurements.Add(sensorListSensorModels[i].Measurements?.FirstOrDefault(meas => meas.Type.Equals(MeasurementType.Strain)) ?? new MeasurementModel() { Type = MeasurementType.Strain });
                    if (isMotionClampingRun)
                        angleMeasurements.Add(sensorListSensorModels[i].Measurements?.FirstOrDefault(meas => meas.Type.Equals(MeasurementType.Angle)) ?? new MeasurementModel() { Type = MeasurementType.Angle });
                }


                tieBarSensorModels = new List<SensorModelBase>();
                // Tie-bar i takes slots 2i and 2i+1. Example: i = 2 uses sensors 4 and 5 and is
                // labelled tie-bar 3.
                for (int i = 0; i < 4; ++i)
                {
                    var leftRightSensorModels = sensorListSensorModels.Skip(i * 2).Take(2).ToList();
                    var leftRightStrainMeasurments = strainMeasurements.Skip(i * 2).Take(2).ToList();
                    var leftRightAngleMeasurments = isMotionClampingRun ? angleMeasurements.Skip(i * 2).Take(2).ToList() : null;
#pragma warning disable IDE0017 // Simplify object initialization
                    var tieBarSensorWithListModel = new SensorListModel() { Children = leftRightSensorModels };
                    // The tie-bar's strain is the average of its two sensors' strain measurements.
                    tieBarSensorWithListModel.Measurements.Add(new MeasurementListModel()
                    {
                        Type = MeasurementType.Strain,
                        Proc = MeasurementListModel.Average,
                        Children = leftRightStrainMeasurments
                    });
                    if (isMotionClampingRun)
                    {
                        // Angle is combined with MaxAngleDeviation rather than averaged.
                        tieBarSensorWithListModel.Measurements.Add(new MeasurementListModel()
                        {
                            Type = MeasurementType.Angle,
                            Proc = MeasurementListModel.MaxAngleDeviation,
                            Children = leftRightAngleMeasurments
                        });
                    }
#pragma warning restore IDE0017 // Simplify object initialization
                    tieBarSensorModels.Add(tieBarSensorWithListModel);
                }
            } else tieBarSensorModels = sensors;

            tieBarViewModels = tieBarSensorModels.Select(tb => getTieBarVM(tb)).ToList();

            foreach (var tiebar in tieBarViewModels)
            {
                // The label index is 1-based.
                var index = tieBarViewModels.IndexOf(tiebar) + 1;
                var tiebarLabel = $"{AppResources.TieBar} {index}";
                // A label saved under this key in Application.Current.Properties replaces the
                // default "TieBar n" text. The key is the translated resource key plus "Label".
                var tiebarLabelKey = Translate.GetResourceKey(tiebarLabel, System.Globalization.CultureInfo.CurrentCulture) + "Label";
                tiebar.Label = Xamarin.Forms.Application.Current.Properties.ContainsKey(tiebarLabelKey) ? (string)Xamarin.Forms.Application.Current.Properties[tiebarLabelKey] : tiebarLabel;
                if (tiebar is ISensorListViewModel tiebarWithChildren)
                {
                    // Child labels combine the tie-bar number and the child's position, e.g. "2.1"
                    // and "2.2".
                    foreach (var sensor in tiebarWithChildren.Children) sensor.Label = $"{index}.{tiebarWithChildren.Children.IndexOf(sensor) + 1}";
                }
            }
            return tieBarViewModels;
        }
        /// <summary>
        /// Returns null for an empty list or for any null entry. Otherwise it iterates each tie-bar
        /// as a SensorListViewModel and collects the children in tie-bar order.
        /// </summary>
        private List<ISensorViewModel> FlattenTieBars(List<ISensorListViewModel> tieBars)
        {
            if (tieBars.Any(tb => tb == null) || tieBars.Count == 0) return null;
            var childSensors = new List<ISensorViewModel>();
            foreach (SensorListViewModel tieBar in tieBars)
            {
                foreach (ISensorViewModel child in tieBar.Children) childSensors.Add(child);
            }
            return childSensors;
        }

        /// <summary>
        /// Builds a list sensor whose single strain measurement averages the tie-bars' strain
        /// measurement models. The view model wraps the tie-bar view models read-only and uses the
        /// Average label.
        /// </summary>
        private ISensorListViewModel GetAverage(List<ISensorViewModel> tieBarViewModels)
        {
            var tieBarSensorModels = tieBarViewModels.Select(tbvm => tbvm.Sensor).ToList();
            var tieBarStrainVMs = tieBarViewModels.Select(tbvm => tbvm.GetMeasurement[MeasurementType.Strain]).ToList();
            var tieBarStrainMeasurementModels = tieBarStrainVMs.Select(strainVM => strainVM.Measurement).ToList();

            var averageSensor = new SensorListModel();
            averageSensor.Measurements.Add(new MeasurementListModel()
            {
                Type = MeasurementType.Strain,
                Proc = MeasurementListModel.Average,
                Children = tieBarStrainMeasurementModels
            });
            averageSensor.Children = tieBarSensorModels;
            return new SensorListViewModel(averageSensor, tieBarViewModels.AsReadOnly()) { Label = AppResources.Average };
        }

        /// <summary>
        /// Same structure as GetAverage, but it uses the Sum procedure and is labelled Total.
        /// </summary>
        private ISensorListViewModel GetSum(List<ISensorViewModel> tieBarViewModels)
        {
            var tieBarSensorModels = tieBarViewModels.Select(tbvm => tbvm.Sensor).ToList();
            var tieBarStrainVMs = tieBarViewModels.Select(tbvm => tbvm.GetMeasurement[MeasurementType.Strain]).ToList();
            var tieBarStrainMeasurementModels = tieBarStrainVMs.Select(strainVM => strainVM.Measurement).ToList();

            var sumSensor = new SensorListModel();
            sumSensor.Measurements.Add(new MeasurementListModel()
            {
                Type = MeasurementType.Strain,
                Proc = MeasurementListModel.Sum,
                Children = tieBarStrainMeasurementModels
            });
            sumSensor.Children = tieBarSensorModels;
            return new SensorListViewModel(sumSensor, tieBarViewModels.AsReadOnly()) { Label = AppResources.Total };
        }

        /// <summary>
        /// Same structure as GetAverage with the PercentageDeviation procedure; ComputeWorstTiebar
        /// compares this value with the Tolerance setting.
        /// </summary>
        private ISensorListViewModel GetDeviation(List<ISensorViewModel> tieBarViewModels)
        {
            var tieBarSensorModels = tieBarViewModels.Select(tbvm => tbvm.Sensor).ToList();
            var tieBarStrainVMs = tieBarViewModels.Select(tbvm => tbvm.GetMeasurement[MeasurementType.Strain]).ToList();
            var tieBarStrainMeasurementModels = tieBarStrainVMs.Select(strainVM => strainVM.Measurement).ToList();

            var deviationSensor = new SensorListModel();
            deviationSensor.Measurements.Add(new MeasurementListModel()
            {
                Type = MeasurementType.Strain,
                Proc = MeasurementListModel.PercentageDeviation,
                Children = tieBarStrainMeasurementModels
            });
            deviationSensor.Children = tieBarSensorModels;
            return new SensorListViewModel(deviationSensor, tieBarViewModels.AsReadOnly()) { Label = AppResources.Deviation };
        }
        #endregion
    }
}
