/*
 * Plots live sensor readings of one measurement type as chart series. Refresh rebuilds the
 * sensor-to-series pairs from GetSensors, keeping only sensors that have a measurement of the
 * current Type, and moves the property-changed handler from the old sensors to the new ones.
 * Refresh runs whenever GetSensors, Type or the units change. Each reported Series change regroups
 * the series by label and assigns cycling colors. When plotting is active, PlotSnapshot appends on
 * the main thread the current value of each ready sensor of the given type at the elapsed time,
 * with drawing suspended around the batch.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Quavatia.Models;
using Quavatia.Resx;
using Quavatia.Styles;
using Quavatia.Util;
using Quavatia.Util.FileExporter;
using Quavatia.ViewModels.Sensor.Interfaces;
using Xamarin.Forms;

namespace Quavatia.ViewModels
{
    public class ChartViewModel : DataLoggerBase
    {
        public ObservableCollection<SeriesGroupViewModel> Groups { get; set; } = new ObservableCollection<SeriesGroupViewModel>();
        /// <summary>
        /// Pairs each sensor with its series and measurement type; plotting and label or enabled
        /// updates look series up by sensor here.
        /// </summary>
        protected ObservableCollection<Pair> DataSeries { get; set; } = new ObservableCollection<Pair>();
		public ChartViewModel()
        {
            // Only unit changes from the units view model assigned to this chart reset it;
            // messages from other senders fail the reference comparison.
            MessagingCenter.Subscribe<UnitsViewModelBase, UnitsConversion>(this, "UnitsChanged", (sender, units) => {
                if (sender == UnitsViewModel) UpdatedSelectedUnits();
            });


            // CSV export builds this logger's data string and writes it on a worker thread rather
            // than the UI thread.
            Exporters.Add(new CSVFileExporter(() => Task.Run(() => CsvUtil.SaveStringToStream(FileUtil.DataLogString(this)))) { IsSelected = true });
        }

        System.Func<System.Collections.Generic.IEnumerable<ISensorViewModel>> _GetSensors;
        public System.Func<System.Collections.Generic.IEnumerable<ISensorViewModel>> GetSensors
        {
            get => _GetSensors;
            set
            {
                _GetSensors = value;
                Refresh();
            }
        }

        public void Refresh()
        {
            // Handlers are detached before clearing, so removed sensors stop calling back into
            // this chart.
            foreach (var sensor in DataSeries.Select(ds => ds.DataSource))
                sensor.PropertyChanged -= OnSensorPropertyChanged;

            DataSeries.Clear();
            AddSensors(GetSensors?.Invoke());
            foreach (var sensorVM in DataSeries.Select(ds => ds.DataSource))
                sensorVM.PropertyChanged += OnSensorPropertyChanged;
        }

        void OnSensorPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            ISensorViewModel sensor = (ISensorViewModel)sender;
            // A label change updates the series label and regroups, since groups are keyed by
            // label text.
            if (args.PropertyName == nameof(ISensorViewModel.Label))
            {
                SeriesViewModel serie = DataSeries.FirstOrDefault(ds => ds.DataSource == sensor).Series;
                if (serie != null)
                {
                    serie.Label = sensor.Label;
                    ArrangeInGroups();
                }
            }
            else if (args.PropertyName == nameof(ISensorViewModel.IsEnabled))
            {
                SeriesViewModel serie = DataSeries.FirstOrDefault(ds => ds.DataSource == sensor).Series;
                if (serie != null)
                    serie.IsEnabled = sensor.IsEnabled;
            }
        }

        MeasurementType _Type;
        public MeasurementType Type
        {
            get => _Type;
            set
            {
                if (value != _Type)
                {
                    _Type = value;
                    OnPropertyChanged();
                    Refresh();
                }
            }
        }

        UnitsViewModelBase _UnitsViewModel;
        public UnitsViewModelBase UnitsViewModel
        {
            get => _UnitsViewModel;
            set
            {
                if (value != _UnitsViewModel)
                {
                    _UnitsViewModel = value;
                    // UpdatedSelectedUnits reads SelectedUnits, so the new value must be non-null.
                    UpdatedSelectedUnits();
                    OnPropertyChanged();
                }
            }
        }

        protected static readonly System.Threading.SemaphoreSlim Mutex = new System.Threading.SemaphoreSlim(1);
        public UnitsConversion SelectedUnits => UnitsViewModel.SelectedUnits;

        void UpdatedSelectedUnits()
        {
            // The clear is only queued to the main thread, so it can run after Refresh below has
            // already rebuilt the pairs.
            Device.BeginInvokeOnMainThread(() =>
            {
                ClearCommand?.Execute(null);
            });

            Refresh();
            AxisTitleY = SelectedUnits.Label;
        }

        public void AddSensors(System.Collections.Generic.IEnumerable<ISensorViewModel> list)
        {
            foreach(var sensor in list ?? Enumerable.Empty<ISensorViewModel>())
            {
                MeasurementViewModel meas = null;
                // Sensors with no measurement of the current Type get no series, and a sensor that
                // is already paired is skipped.
                if (sensor.GetMeasurement.TryGetValue(Type, out meas))
                {
                    SeriesViewModel series = new SeriesViewModel(sensor.Label);
                    series.IsEnabled = sensor.IsEnabled;
                    if (!DataSeries.Any(ds => ds.DataSource == sensor))
                        DataSeries.Add(new Pair { DataSource = sensor, Series = series, MeasurementType = this.Type });
                }
            }
            // With offline data loaded, the displayed Series are left alone; the pairs are still
            // rebuilt, and Restore can switch back to them later.
            if(!HasOfflineData)
                PopulateWithLiveData();
        }

        public void PopulateWithLiveData()
        {
            var list = DataSeries.Select(pair => pair.Series);
            // The OnPropertyChanged override at the bottom regroups whenever a Series change is
            // reported.
            Series = new ObservableCollection<SeriesViewModel>(list);
        }

        public override void Restore()
        {
            PopulateWithLiveData();
            AxisTitleY = SelectedUnits.Label;
        }

        
        void ArrangeInGroups()
        {
            Groups.Clear();
            var list = Series.GroupBy(serie =>
            {
                // The group key is the label with its digits and dots removed, then trimmed. A
                // label of only digits, such as "3.1", becomes empty and goes to the generic
                // sensors group, and the tie-bar name is made plural.
                string serieName = string.Concat(serie.Label.Where(c => !(char.IsDigit(c) || (c == '.')))).Trim();
                if (serieName == "")
                    serieName = AppResources.Sensors;
                else if (serieName == AppResources.TieBar)
                    serieName = AppResources.TieBars;

                return serieName;
            });


            // The color index runs across all groups, so colors keep cycling from one group into
            // the next; with four colors, the fifth series reuses the first.
            int colorInd = 0;
            foreach (var group in list)
            {
                SeriesGroupViewModel groupVM = new SeriesGroupViewModel(group.Key);
                foreach (SeriesViewModel serie in group)
                {
                    serie.MyColor = Colors.GraphColorSet[colorInd % Colors.GraphColorSet.Count()];
                    // A label containing the sensor label followed by a space is cut to its second
                    // word, so "<sensor label> 3" shows as "3".
                    serie.Label = serie.Label.Contains(AppResources.SensorLabel + " ") ? serie.Label.Split(' ')[1] : serie.Label;
                    groupVM.Add(serie);
                    colorInd++;
                }
                Groups.Add(groupVM);
            }
        }

        public async virtual Task PlotSnapshot(MeasurementType type)
        {
            if (IsPlotting)
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    // The elapsed time in seconds is the x value; 2500 ms gives 2.5.
                    float elapsedSecondsF = (float)ElapsedMilliSeconds / 1000;
                    // Drawing is suspended during the batch, so the chart redraws once after every
                    // matching series is updated.
                    SuspendDrawingAction?.Invoke();
                    foreach (Pair ds in DataSeries.Where(ds => ds.MeasurementType.Equals(type)))
                    {
                        if (ds.DataSource.Sensor.IsReady)
                        {
                            // The value is taken from its formatted string and parsed back to a
                            // double; a null string skips that series.
                            string strValue = ds.DataSource.GetMeasurement[ds.MeasurementType]?.ValueString;
                            if (strValue != null)
                            {
                                  await Plot(elapsedSecondsF, double.Parse(strValue), ds.Series);
                            }
                        }
                    }
                    ResumeDrawingAction?.Invoke();
                });
            }
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Regrouping on every Series notification keeps Groups in step with the current
            // series.
            if (propertyName.Equals(nameof(Series))) ArrangeInGroups();
        }
    }
}
