/*
 * Simulates a burst acquisition by borrowing the shared FakeStrainClient. BurstAcquisition stops
 * the live strain replay, restarts it on the "CPPQEValues.txt" resource for the requested number
 * of seconds, then stops it again. That restart also reloads the strain client's FakeData and
 * BaseSampleFreq, which ReadBurstMeasurements then uses to build one array of points per sensor,
 * scaled by the strain client's tie-bar and sensor deviations. PopulateModel replays those arrays
 * into the first eight sensors' measurements, raising HandledMeasurements once per sample index,
 * and then restarts live replay on "ClampingQEValues.txt". The three calls must run in that order,
 * because each one relies on fields set by the one before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Quavatia.Models;
using Quavatia.Models.Devices.BLEClients;
using Quavatia.Models.Devices.FakeDevice;
using Quavatia.Models.Sensors;
using Quavatia.ViewModels.SystemSpecific.QE.QE2008;

namespace Quavatia.Models.Devices.FakeDevice.QE2008_W {
    
  internal class FakeBurstClient {

    /// <summary>
    /// Snapshot taken by BurstAcquisition; its order fixes the deviation indices and the
    /// StoredBursts slot for each sensor.
    /// </summary>
    private IEnumerable<SensorModelBase> Sensors;
    /// <summary>
    /// Only the sensors that were ready at acquisition time; used solely to report progress.
    /// </summary>
    private List<SensorModelBase> ConnectedSensors;
    private FakeStrainClient StrainClient { get; }
    private MeasurementType MeasurementType = MeasurementType.Strain;
    private int Seconds;
    /// <summary>
    /// One array per sensor, in the same order as Sensors, filled by ReadBurstMeasurements and read
    /// by PopulateModel.
    /// </summary>
    List<DataPoint[]> StoredBursts;

    public FakeBurstClient(FakeStrainClient strainClient) {
      this.StrainClient = strainClient;
    }

    #region MEASURING

    public Func<IEnumerable<SensorModelBase>> GetSensors { get; set; }
    public event EventHandler<MeasurementArgs> HandledMeasurements;

    public async Task<bool> BurstAcquisition(MeasurementType type, int seconds) {
      this.MeasurementType = type;
      this.Seconds = seconds;
      // If GetSensors is unset, Sensors becomes null and the Where on the next line throws.
      this.Sensors = this.GetSensors?.Invoke();
      this.ConnectedSensors = this.Sensors.Where(s => s.IsReady).ToList();
      // The argument only sets the initial capacity; the list stays empty until
      // ReadBurstMeasurements adds to it.
      this.StoredBursts = new List<DataPoint[]>(this.Sensors.Count());

      // stop timer for tracking temporal strain data
      this.StrainClient.Stop();
      // start the clock that generates burst values
      // set default Resolution to 0.1
      this.StrainClient.Start(
        fileName: "CPPQEValues.txt",
        sampleFreq: 100,
        resolution: 0.1
      );

      // During this wait the strain client's timer keeps ticking, so the sensors show live values
      // from the burst resource.
      await Task.Delay(TimeSpan.FromSeconds(this.Seconds));
      this.StrainClient.Stop();
      
      return true;
    }

    public async Task<bool> ReadBurstMeasurements(BurstStatus status) {
      // Runs one sensor at a time, with a 2 s pause after each, so eight sensors take about 16 s.
      foreach (var sensor in this.Sensors) {
        // same generation as StrainClient
        var tieBarDeviation = this.StrainClient.TieBarDeviations.ElementAt((int)Math.Floor(this.Sensors.ToList().IndexOf(sensor) / 2.0));
        var sensorDeviation = this.StrainClient.SensorDeviations.ElementAt(this.Sensors.ToList().IndexOf(sensor));
        // A sensor that was not ready gets IndexOf = -1, so it is reported as step 0.
        status.Update(BurstStatus.BurstProcessStatus.Retrieving, this.ConnectedSensors.IndexOf(sensor) + 1, this.ConnectedSensors.Count);
        // Division happens in double and is truncated before the multiplication, e.g. Seconds = 2
        // and BaseSampleFreq = 0.5 gives (int)4.0 * 1000 = 4000 points. FakeData must hold at
        // least that many values, or the indexing below throws.
        var data = new DataPoint[(int)(this.Seconds / this.StrainClient.BaseSampleFreq) * 1000];
        // generate data directly in ticks, as this will be processed on Timestack
        for (var i = 0; i < data.Length; i++) {
          // Example: FakeData[i] = 100, tie-bar deviation 0.16 and sensor deviation 0.005 give
          // Value 116.5. With BaseSampleFreq 0.5, index 3 gets Timestamp 1500.
          data[i] = new DataPoint {
            Value = Convert.ToSingle(this.StrainClient.FakeData[i] * (1 + tieBarDeviation + sensorDeviation)),
            Timestamp = (uint)(i * this.StrainClient.BaseSampleFreq * 1000)
          };
        }
        this.StoredBursts.Add(data);
        // "wait" for the sensor to transmit burst data
        await Task.Delay(2000);
      }
      
      return true;
    }

    public void PopulateModel(double? referenceTime) {
      // The limit is recomputed from StrainClient.BaseSampleFreq on every pass; it still matches
      // the array length because the restart below comes only after the loop.
      for (int i = 0; i < (int)(this.Seconds / StrainClient.BaseSampleFreq) * 1000; i++) {
        // Assumes at least eight sensors and eight stored bursts, each sensor having a measurement
        // of MeasurementType; otherwise ElementAt, the indexer or the null m throws.
        var m1 = this.Sensors.ElementAt(0).Measurements.FirstOrDefault(meas => meas.Type == this.MeasurementType);
        var m2 = this.Sensors.ElementAt(1).Measurements.FirstOrDefault(meas => meas.Type == this.MeasurementType);
        var m3 = this.Sensors.ElementAt(2).Measurements.FirstOrDefault(meas => meas.Type == this.MeasurementType);
        var m4 = this.Sensors.ElementAt(3).Measurements.FirstOrDefault(meas => meas.Type == this.MeasurementType);
        var m5 = this.Sensors.ElementAt(4).Measurements.FirstOrDefault(meas => meas.Type == this.MeasurementType);
        var m6 = this.Sensors.ElementAt(5).Measurements.FirstOrDefault(meas => meas.Type == this.MeasurementType);
        var m7 = this.Sensors.ElementAt(6).Measurements.FirstOrDefault(meas => meas.Type == this.MeasurementType);
        var m8 = this.Sensors.ElementAt(7).Measurements.FirstOrDefault(meas => meas.Type == this.MeasurementType);
        
        // The same eight measurement objects are overwritten on every iteration, so subscribers
        // must read them while handling the event raised below.
        m1.Timestamp = this.StoredBursts[0][i].Timestamp;
        m2.Timestamp = this.StoredBursts[1][i].Timestamp;
        m3.Timestamp = this.StoredBursts[2][i].Timestamp;
        m4.Timestamp = this.StoredBursts[3][i].Timestamp;
        m5.Timestamp = this.StoredBursts[4][i].Timestamp;
        m6.Timestamp = this.StoredBursts[5][i].Timestamp;
        m7.Timestamp = this.StoredBursts[6][i].Timestamp;
        m8.Timestamp = this.StoredBursts[7][i].Timestamp;

        // Value is nullable, but every point built in ReadBurstMeasurements sets it, so .Value
        // does not throw here.
        m1.Ticks = this.StoredBursts[0][i].Value.Value;
        m2.Ticks = this.StoredBursts[1][i].Value.Value;
        m3.Ticks = this.StoredBursts[2][i].Value.Value;
        m4.Ticks = this.StoredBursts[3][i].Value.Value;
        m5.Ticks = this.StoredBursts[4][i].Value.Value;
        m6.Ticks = this.StoredBursts[5][i].Value.Value;
        m7.Ticks = this.StoredBursts[6][i].Value.Value;
        m8.Ticks = this.StoredBursts[7][i].Value.Value;
        
        this.HandledMeasurements?.Invoke(this, new MeasurementArgs(this.MeasurementType));
      }
      // Returns the strain client to the normal live replay once the burst is fully delivered.
      this.StrainClient.Start(
        fileName: "ClampingQEValues.txt",
        sampleFreq: 100,
        resolution: 0.1
      );
    }

    #endregion MEASURING

  }

}
