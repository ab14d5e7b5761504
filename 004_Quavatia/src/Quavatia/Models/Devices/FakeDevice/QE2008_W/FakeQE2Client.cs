/*
 * Simulates a QE2008-W sensor set on top of AbstractQEClient. The constructor fills a fake
 * SystemInfo and creates strain, motion, battery and burst sub-clients, all reading the sensor
 * list lazily through GetSensorsModels. It also wraps the strain/motion switching and the burst
 * sequence in delegates. StartAsync lists one device entry per sensor, subscribes the sub-client
 * events and forwards them as MessagingCenter messages. It then starts strain replay and battery
 * drain and reports ready. StopAsync stops both and removes the subscriptions. GetSensorsModels
 * must be set before StartAsync, since a null list makes its foreach throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Quavatia.Devices;
using Quavatia.Models;
using Quavatia.Models.Devices.BLEClients;
using Quavatia.Models.Sensors.Interfaces;
using Quavatia.Util;
using Quavatia.ViewModels;
using Quavatia.ViewModels.SystemSpecific.QE.QE2008;
using DalroVex;
using Xamarin.Forms;
using Quavatia.Models.Devices.QEClients;

namespace Quavatia.Models.Devices.FakeDevice.QE2008_W {

  internal class FakeQE2Client : AbstractQEClient, IMultiDeviceClient {

    public FakeStrainClient StrainClient { get; }
    public FakeMotionClient MotionClient { get; }
    public SystemInfoViewModel SystemInfo { get; }

    public FakeBatteryClient BatteryClient { get; }

    public FakeBurstClient BurstClient { get; }

    /// <summary>
    /// The sub-clients' lambdas read this property at call time, so it can be assigned after
    /// construction.
    /// </summary>
    public Func<IEnumerable<SensorModelBase>> GetSensorsModels { get; set; }

    public List<IDeviceClient> StandaloneDevicesClients { get; set; } = new List<IDeviceClient>();
    /// <summary>
    /// Fixed at 8; it does not depend on the sensor list.
    /// </summary>
    public int DiscoveredSensorsCount { get; set; } = 8;

    public Func<Task> InitMotionClient { get; }
    public Func<Task> StopMotionClient { get; }
    public Func<int, Task<bool>> AcquireBurst { get; }

    public Func<BurstStatus, double?, Task<bool>> ReadAndPlotBurstMeasurements { get; }

    public FakeQE2Client(IDevice device) : base(device) {
      this.SystemInfo = new SystemInfoViewModel(this) {
        Name = new StorageModelAsync<string> { Value = "QE2008-W Set" },
        IsFirmwareUptoDate = true,
        IsConnectedToInternet = true,
        FirmwareUpdateResult = new ProgressTracker {
          Status = ProgressTracker.ProgressStatus.Standby,
          ProgressMessage = DFUConstants.DFUMessages[DFUConstants.DFUStatus.FWUptoDate]
        },
        NetworkID = "FakeQE2Net",
        ModelName = "QE2W",
        DevicesInfo = new System.Collections.ObjectModel.ObservableCollection<StandAloneDeviceInfoViewModel>(),
      };
      this.StrainClient = new FakeStrainClient() {
        GetSensors = () => this.GetSensorsModels?.Invoke()
      };

      this.MotionClient = new FakeMotionClient {
        GetSensors = () => this.GetSensorsModels?.Invoke()
      };

      this.BatteryClient = new FakeBatteryClient() {
        GetBatteries = () => this.GetSensorsModels?.Invoke().Select(sensor => sensor as IBatteryStatus)
      };
      
      this.BurstClient = new FakeBurstClient(this.StrainClient) {
        GetSensors = () => this.GetSensorsModels?.Invoke()
      };

      // Strain replay is stopped first so its ticks do not overlap motion updates;
      // StrainClient.Stop needs a timer, so StartAsync must have run.
      this.InitMotionClient = () => Task.Run(() => {
        this.StrainClient.Stop();
        this.MotionClient.Start(this.MotionSensors);
      });

      // Restarts strain replay with the same resource and settings that StartAsync uses, then
      // stops motion.
      this.StopMotionClient = () => Task.Run(() => {
        this.StrainClient.Start(
          fileName: "ClampingQEValues.txt",
          sampleFreq: 100,
          resolution: 0.1
        );
        this.MotionClient.Stop();
      });

      // Bursts are always strain bursts here, whatever the caller measures.
      this.AcquireBurst = async (int seconds) => await this.BurstClient.BurstAcquisition(MeasurementType.Strain, seconds);

      // Reads every sensor's burst, switches the status to plotting, then pushes the points
      // through PopulateModel on a pool thread.
      this.ReadAndPlotBurstMeasurements = async (BurstStatus status, double? timeRef) => {
        await this.BurstClient.ReadBurstMeasurements(status);
        status.Update(BurstStatus.BurstProcessStatus.Plotting);
        await Task.Run(() => this.BurstClient.PopulateModel(timeRef));
        return true;
      };
    }
      
    #region Device client interface

    /// <summary>
    /// Only rewinds the strain replay pointer; motion, battery and burst state are untouched.
    /// </summary>
    public override Task ResetAll() => this.StrainClient.ResetAll();
      
    public override async Task<bool> StartAsync() {
      await base.StartAsync();
      var sensors = this.GetSensorsModels?.Invoke().ToList();
      this.SystemInfo.DevicesInfo.Clear();
      // Entry names come from QE2008WBuilder.NameIndexPairs by position, so there must be at least
      // as many keys as sensors. Serial numbers run FAKEQE200801, FAKEQE200802, and so on.
      foreach (var sensor in sensors) {
        this.SystemInfo.DevicesInfo.Add(new StandAloneDeviceInfoViewModel(null) {
          IsConnected = true,
          FCode = "F089015",
          FirmwareVersion = "2.1.0",
          HardwareVersion = "2.0.0",
          SerialNumber = $"FAKEQE20080{sensors.IndexOf(sensor) + 1}",
          IsFirmwareUptoDate = true,
          Name = new StorageModelAsync<string> { Value = Quavatia.Devices.QE2008WBuilder.NameIndexPairs.Keys.ElementAt(sensors.IndexOf(sensor)) }
        });
      }

      // Each StartAsync must be matched by a StopAsync; otherwise the handlers are added again and
      // every message is sent twice.
      this.StrainClient.HandledMeasurements += this.OnStrainMeasurementsHandled;
      this.MotionClient.HandledMeasurements += this.OnMotionMeasurementsHandled;
      this.BatteryClient.HandledBatteriesStatus += this.OnBatteriesStatusHandled;
      this.BurstClient.HandledMeasurements += this.OnBurstMeasurementsHandled;

      this.StrainClient.Start(
        fileName: "ClampingQEValues.txt",
        sampleFreq: 100,
        resolution: 0.1
      );
      this.BatteryClient.InitializeClientWithRandomDrainInterval();
      this.OnDeviceIsReady?.Invoke(true);
      return true;
    }
      
    public override async Task StopAsync() {
      this.BatteryClient.StopClient();
      this.StrainClient.Stop();
        
      this.StrainClient.HandledMeasurements -= this.OnStrainMeasurementsHandled;
      this.MotionClient.HandledMeasurements -= this.OnMotionMeasurementsHandled;
      this.BatteryClient.HandledBatteriesStatus -= this.OnBatteriesStatusHandled;
      this.BurstClient.HandledMeasurements -= this.OnBurstMeasurementsHandled;
        
      await base.StopAsync();
    }

    /// <summary>
    /// These message names are what subscribers listen for; each handler simply forwards the event
    /// arguments.
    /// </summary>
    private void OnStrainMeasurementsHandled(object sender, MeasurementArgs args) => MessagingCenter.Send<DeviceClientBase, MeasurementArgs>(this, "OnStrainValuesUpdated", args);
    private void OnMotionMeasurementsHandled(object sender, MeasurementArgs args) => MessagingCenter.Send<DeviceClientBase, MeasurementArgs>(this, "OnMotionValuesUpdated", args);
    private void OnBatteriesStatusHandled(object sender, EventArgs args) => MessagingCenter.Send<DeviceClientBase>(this, "OnBatteryStatusesUpdated");
    private void OnBurstMeasurementsHandled(object sender, MeasurementArgs args) => MessagingCenter.Send<DeviceClientBase, MeasurementArgs>(this, "OnBurstMeasurementsUpdated", args);
      
    /// <summary>
    /// Always reports 8, regardless of sensor readiness.
    /// </summary>
    public int ConnectedSensors => 8;
    public NetworkConnection NetworkConnection { get; } = new NetworkConnection() { Status = NetworkConnectionStatus.Online };
      
    #endregion Device client interface

    /// <summary>
    /// Passed to MotionClient.Start when motion mode is entered.
    /// </summary>
    public int MotionSensors { get; internal set; }
  }
}
