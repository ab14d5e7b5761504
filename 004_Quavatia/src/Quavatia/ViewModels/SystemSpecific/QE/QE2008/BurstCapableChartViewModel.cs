/*
 * Adds a timed burst capture to the QE chart. The constructor builds a local acquisition function
 * and gives it to a popup view model as FireAcquisitionAction, together with the shared
 * BurstProcess status. A run does the following: it makes one empty burst series per displayed
 * series, starts the device burst and runs live plotting meanwhile, reads the burst back through
 * the set model, and then lets PlotBurst copy the burst points into the displayed series.
 * PlotSnapshot and PopulateBurstMeasurements each act only in one burst phase. OnPropertyChanged
 * keeps the popup's CanFireBurst flag in step with IsPlotting and IsEnabled.
 */
using Quavatia.Models;
using Quavatia.Models.Devices.BLEClients;
using SkiaSharp;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

#nullable enable
namespace Quavatia.ViewModels.SystemSpecific.QE.QE2008
{
    class BurstCapableChartViewModel : QEChartViewModel
    {
        /// <summary>
        /// One entry per displayed series, rebuilt at the start of each acquisition; it stays null
        /// until the first acquisition runs.
        /// </summary>
        ObservableCollection <Pair>? BurstMeasurements;

        public BurstCapableChartViewModel(QESetModelBase qesetModel) : base(qesetModel, true)
        {
            BurstProcess = new BurstStatus();

            // Returns true only when both the device burst and the read-back succeed. Every path
            // ends with status Finished and the control panel reopened.
            async Task<bool> AcquisitionFunc (int seconds)
            {
                IsControlPanelOpen = false;

                BurstProcess.BurstLength = seconds;

                BurstMeasurements = new ();

                //  shallow copy, but the underlying chart still needs to be individually cleared.
                foreach (var each in DataSeries)
                {
                    BurstMeasurements.Add(new Pair{DataSource = each.DataSource, MeasurementType = each.MeasurementType, Series = new SeriesViewModel(each.Series.Label)});
                }

                foreach (var burstPair in BurstMeasurements)
                {
                    // Clearing the strain timestamp means a source with no new value yields a null
                    // time, so PopulateBurstMeasurements skips it instead of plotting an old
                    // point.
                    burstPair.DataSource.GetMeasurement[MeasurementType.Strain].Measurement.Timestamp = null;
                }

                // The device task is started before the chart is cleared and awaited later, so
                // clearing and live plotting happen while the device acquires.
                var acquisitionTask = (QESetModel as QE2WSetModel)!.AcquireBurst(seconds);

                BurstProcess.Update(BurstStatus.BurstProcessStatus.Acquiring);

                ClearCommand?.Execute(null);

                // StartStopCommand toggles plotting. This turns live plotting on, so PlotSnapshot
                // runs in the Acquiring phase and moves MinimumXValue.
                StartStopCommand?.Execute(null);

                if (await acquisitionTask)
                {
                    // Toggles off the live plotting started above, before the read-back.
                    StartStopCommand?.Execute(null);

                    // MinimumXValue is in seconds and burst timestamps are in microseconds. For a
                    // window starting at 15 s, the value passed is 15,000,000.
                    if (await (QESetModel as QE2WSetModel)!.ReadAndPlotBurstMeasurements(BurstProcess, MinimumXValue * 1000000))
                    {
                        PlotBurst();

                        BurstProcess.Update(BurstStatus.BurstProcessStatus.Finished);

                        IsControlPanelOpen = true;

                        return true;
                    }
                }

                // Toggles only while still plotting, so a failed run doesn't turn plotting back
                // on.
                if (IsPlotting)
                    StartStopCommand?.Execute(null);

                BurstProcess.Update(BurstStatus.BurstProcessStatus.Finished);

                IsControlPanelOpen = true;

                return false;
            }

            BurstViewModel = new BurstPopupViewModel { FireAcquisitionAction = AcquisitionFunc, Status = BurstProcess };
        }

        public BurstStatus BurstProcess { get; set; }

        public BurstPopupViewModel BurstViewModel { get; }    

        void PlotBurst()
        {
            var watch = Stopwatch.StartNew();

            // Removes the lower bound that PlotSnapshot set during acquisition.
            MinimumXValue = null;

            SuspendDrawingAction?.Invoke();

            Parallel.ForEach(Series, series =>
            {
                var burstSeries = BurstMeasurements.Select(bm => bm.Series).FirstOrDefault(s => s.Label.Equals(series.Label));

                if (burstSeries != null && !burstSeries.IsEmpty)
                {
                    // Grouping by X keeps the first point for each X value. For example, (1.0,5),
                    // (1.0,6), (2.0,7) becomes (1.0,5), (2.0,7).
                    series.History = new ObservableCollection<Point2D>(burstSeries.History.GroupBy(p => p.X).Select( gp => gp?.FirstOrDefault()));
                }
            });

            ResumeDrawingAction?.Invoke();

            // Histories were replaced, so commands and CanLoadFile are re-evaluated.
            ClearCommand.ChangeCanExecute();
            SaveMeasurementCommand.ChangeCanExecute();
            OnPropertyChanged(nameof(CanLoadFile));

            watch.Stop();
        }

        /// <summary>
        /// Acts only while the status is Plotting, a phase this file never sets itself;
        /// BurstProcess is handed to ReadAndPlotBurstMeasurements. Pairs of other types and sensors
        /// that aren't ready are skipped.
        /// </summary>
        public async Task PopulateBurstMeasurements(MeasurementType type)
        {
            if (BurstProcess.Status == BurstStatus.BurstProcessStatus.Plotting)
            {
                MeasurementFormatter formatter = new(SelectedUnits, App.AppSettings.ShowSignificantFiguresOnly);

                foreach (var each in BurstMeasurements.Where(ds => ds.MeasurementType == type))
                {
                    if (each.DataSource.Sensor.IsReady == false) continue;
                    
                    var measurementVM = each.DataSource.GetMeasurement[type];
                    
                    // Microseconds to seconds: a timestamp of 2,500,000 gives 2.5.
                    var time = measurementVM.Measurement.Timestamp / 1000000.0;

                    // The value goes through the formatter and is parsed back, so the plotted
                    // number is in the selected units and shown precision.
                    var value = double.Parse (measurementVM.GetValueString (formatter, measurementVM.Measurement.Ticks, measurementVM.Measurement.SignificantFigures));

                    if (time is not null)
                        await each.Series.PlotPoint((float)time, value);
                }
            }
        }

        public async override Task PlotSnapshot(MeasurementType type)
        {
            await base.PlotSnapshot(type);

            if (BurstProcess.Status == BurstStatus.BurstProcessStatus.Acquiring)
            {
                // Keeps the window at the last BurstLength seconds. At 25,000 ms elapsed with a 10
                // s burst, MinimumXValue is 15.
                MinimumXValue = (ElapsedMilliSeconds / 1000.0) - BurstProcess.BurstLength;
            }
        }

        protected override void OnPropertyChanged(string? propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // A burst can be fired only while live plotting is off and the view is enabled.
            if (propertyName.Equals(nameof(IsPlotting)) || propertyName.Equals(nameof(IsEnabled)))
                BurstViewModel.CanFireBurst = (IsPlotting == false) && IsEnabled;
        }
    }
}
