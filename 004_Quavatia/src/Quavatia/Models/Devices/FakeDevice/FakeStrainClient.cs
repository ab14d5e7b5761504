/*
 * Replays a numeric series from an embedded resource as live strain readings. Start loads the
 * resource, where the first line sets BaseSampleFreq and each following line is one sample. It
 * then marks every sensor Connected and starts a System.Timers.Timer that fires every sampleFreq
 * milliseconds. On each tick, the current sample is scaled per sensor by a tie-bar deviation and a
 * sensor deviation and written into that sensor's strain measurement. The tick then advances a
 * read pointer that wraps at the end and raises HandledMeasurements. Stop needs a prior Start,
 * because the timer is created there.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Timers;
using System.Threading.Tasks;
using Quavatia.Models.Devices.BLEClients;
using Quavatia.Util;
using Xamarin.Forms.Internals;

namespace Quavatia.Models.Devices.FakeDevice {
  internal class FakeStrainClient {
    /// <summary>
    /// Shared by every instance, so all deviations come from one random sequence.
    /// </summary>
    private static readonly Random RandomSource = new Random();
    private Timer Timer;
    private int SampleFreq;
    private double Resolution;
    private int FakeDataPointer { get; set; } = 0;
    public List<double> FakeData { get; private set; } = new List<double>();
    /// <summary>
    /// Holds 100.0 only until the first Start, which replaces it with the resource's first line.
    /// </summary>
    public double BaseSampleFreq = 100.0;

    public FakeStrainClient() {
      // Tie bar 0 gets a much larger deviation (0.15–0.17) than the other three (±0.03), so one
      // pair of sensors reads about 16% high.
      this.TieBarDeviations = new List<double>(){
        GetRandomValue(0.15, 0.17),
        GetRandomValue(-0.03, 0.03),
        GetRandomValue(-0.03, 0.03),
        GetRandomValue(-0.03, 0.03)
      };
      // One entry per sensor; eight entries, so indexing in GenerateSensorsDataAndPopulate
      // supports at most eight sensors.
      this.SensorDeviations = new List<double>(){
        this.GetRandomValue(-0.01, 0.01),
        this.GetRandomValue(-0.01, 0.01),
        this.GetRandomValue(-0.01, 0.01),
        this.GetRandomValue(-0.01, 0.01),
        this.GetRandomValue(-0.01, 0.01),
        this.GetRandomValue(-0.01, 0.01),
        this.GetRandomValue(-0.01, 0.01),
        this.GetRandomValue(-0.01, 0.01),
      };
    }

    #region MEASURING

    public IEnumerable<SensorModelBase> Sensors { get { return this.GetSensors?.Invoke(); } }
    public Func<IEnumerable<SensorModelBase>> GetSensors { get; set; }
    public event EventHandler<MeasurementArgs> HandledMeasurements;
    public IEnumerable<MeasurementModel> StrainMeasurements
      { get { return this.GetSensors?.Invoke().Select(sensor => sensor.Measurements.FirstOrDefault(meas => meas.Type == MeasurementType.Strain)); } }
    public IList<double> TieBarDeviations { get; private set; }
    public IList<double> SensorDeviations { get; private set; }
    
    
    public void Start(string fileName = "ClampingQEValues.txt", int sampleFreq = 200, double resolution = 1.0) {
      this.FakeData = new List<double>();
      this.FakeDataPointer = 0;
      // A missing resource yields a null stream, and the StreamReader constructor then throws
      // ArgumentNullException.
      var file = this.GetType().Assembly.GetManifestResourceStream("Quavatia.Resx." + fileName);
      using (var reader = new StreamReader(file)) {
        // Invariant culture keeps "." as the decimal separator whatever the device locale is.
        this.BaseSampleFreq = Double.Parse(reader.ReadLine(), CultureInfo.InvariantCulture.NumberFormat);
        while (!reader.EndOfStream) {
          this.FakeData.Add(Double.Parse(reader.ReadLine(), CultureInfo.InvariantCulture.NumberFormat));
        }
      }
      this.SampleFreq = sampleFreq;
      this.Resolution = resolution;
      foreach(var sensor in this.Sensors) {
        sensor.Status = SensorStatus.Connected;
      }
      // Runs on every Start, so the deviation assigned to each tie-bar index can differ between
      // runs.
      this.TieBarDeviations = this.TieBarDeviations.SortRandomly();
      
      this.Timer = new Timer() {
        Interval = this.SampleFreq,
        Enabled = true
      };
      this.Timer.Elapsed += this.Timer_Elapsed;
    }

    public void Stop() {
      this.Timer.Elapsed -= this.Timer_Elapsed;
      this.Timer.Enabled = false;
      this.Timer.Dispose();
    }

    private void Timer_Elapsed(object sender, ElapsedEventArgs e) {
      this.GenerateSensorsDataAndPopulate(this.FakeDataPointer);
      // Step = (int)(SampleFreq / BaseSampleFreq), e.g. 100 ms over 50 gives 2 samples per tick,
      // while a BaseSampleFreq above SampleFreq gives a step of 0.
      this.FakeDataPointer += (int)(this.SampleFreq / this.BaseSampleFreq);
      // Wrapping also passes the sensor deviations through SortRandomly, once per full pass of the
      // series.
      if (this.FakeDataPointer >= this.FakeData.Count - 1) {
        this.FakeDataPointer = 0;
        this.SensorDeviations = this.SensorDeviations.SortRandomly();
      }
      this.HandledMeasurements?.Invoke(this, new MeasurementArgs(MeasurementType.Strain));
    }

    private void GenerateSensorsDataAndPopulate(int pointer) {
      foreach(var strainMeasure in this.StrainMeasurements) {
        // StrainMeasurements calls GetSensors again on each access, so the index reflects the
        // sensor's current position in that list.
        var strainDeviation = this.TieBarDeviations.ElementAt((int)Math.Floor(this.StrainMeasurements.IndexOf(strainMeasure) / 2.0));
        var sensorDeviation = this.SensorDeviations.ElementAt(this.StrainMeasurements.IndexOf(strainMeasure));
        var strainVal = (float)(this.FakeData.ElementAt(pointer) * (1 + strainDeviation + sensorDeviation));
        strainMeasure.Resolution = this.Resolution;
        strainMeasure.Ticks = strainVal;
      }
    }

    public Task ResetAll() {
      this.FakeDataPointer = 0;
      return Task.CompletedTask;
    }

    /// <summary>
    /// Linear map of [0,1) onto [min,max), e.g. min 0.15, max 0.17 and a draw of 0.5 give 0.16.
    /// </summary>
    public double GetRandomValue(double min, double max) {
      Random rand = RandomSource;
      double rdb = rand.NextDouble();
      return (max - min) * rdb + min;
    }

    #endregion MEASURING

  }
}
