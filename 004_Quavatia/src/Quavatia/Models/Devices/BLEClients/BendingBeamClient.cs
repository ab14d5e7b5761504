/*
 * Device client for the bending beam calibration tool that combines a battery client, a sensors
 * client and a firmware client on one BLE device. StartAsync forwards each sensor measurement
 * event to MessagingCenter under "OnStrainValuesUpdated", then initialises the battery and sensors
 * clients. StopAsync undoes this in the reverse order.
 */
using DalroVex.Bluetooth;
using Quavatia.Models.Sensors.Interfaces;
using Quavatia.ViewModels;
using Quavatia.ViewModels.SystemSpecific.QE.Bending_Beam_Calibration;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Quavatia.Models.Devices.BLEClients
{
    internal class BendingBeamClient : DeviceClientBase
    {
        public BLESensorsClient SensorsClient { get; }
        private QEBatteryClient BatteryClient { get; }
        public Task ResetAll() => SensorsClient.ResetAll();
        public Func<SensorModelBase, Task<bool>> MapSensor => SensorsClient.MapSensor;
        public Action CancelMapping => SensorsClient.CancelMapping;

        public Func<IEnumerable<SensorModelBase>> GetSensorsModels { get; set; }

        public CalibrationCheckProcedureViewModel CalibrationVM { get; set; }

        public BendingBeamClient(BLEDeviceBase device) : base(device)
        {
            this.BatteryClient = new QEBatteryClient
            {
                Device = device,
                GetBatteries = () => (new List<BatteryViewModel>() { BatteryViewModel })
            };
            SensorsClient = new BLESensorsClient
            {
                Device = device,
                GetSensors = () => this.GetSensorsModels?.Invoke()
            };

            FirmwareClient = new BLEFirmwareClient { Device = device };
        }

        private void OnSensorsMeasurements(object sender, MeasurementArgs args) =>
            MessagingCenter.Send<DeviceClientBase, MeasurementArgs>(this, "OnStrainValuesUpdated", args);

        public override async Task<bool> StartAsync()
        {
            await base.StartAsync();
            // Subscribing before InitClient lets measurements produced during sensor
            // initialisation reach MessagingCenter.
            SensorsClient.HandledMeasurements += OnSensorsMeasurements;

            var battOK = await this.BatteryClient.InitClient();
            var sensorsOK = await SensorsClient.InitClient();
            // CalibrationVM must be set before StartAsync runs. CanProceed is enabled whatever the
            // two init results are.
            CalibrationVM.CanProceed = true;

            return battOK & sensorsOK;
        }

        public override async Task StopAsync()
        {
            SensorsClient.HandledMeasurements -= OnSensorsMeasurements;

            await this.BatteryClient.StopClient();
            await SensorsClient.StopClient();
            await base.StopAsync();
        }
    }
}
