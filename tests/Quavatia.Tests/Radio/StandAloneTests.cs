/*
 * Drives one simulated QE2008-W through the app's own scan and connect path, then checks what the
 * connected stand-alone client reads from it and what it writes back. xUnit builds a new instance
 * for each test, so the constructor adds a fresh peripheral to the in-memory radio and Dispose
 * removes it by address. Each test connects with ConnectStandAlone, acts on the client or its view
 * models, and then deactivates the item so the next test starts disconnected.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Bluetooth;
using Quavatia.Devices;
using Quavatia.Models;
using Quavatia.Models.Devices;
using Quavatia.Models.Devices.BLEClients;
using Quavatia.ViewModels;
using Xamarin.Forms;
using Xunit;
using static Quavatia.Tests.AppFixture;
using static Quavatia.Tests.Radio.Sensors;

namespace Quavatia.Tests.Radio
{
    /// <summary>A stand-alone QE2008-W over the radio: scanned and connected from its set's sensor list.</summary>
    [Collection("App")]
    public class StandAloneTests : IDisposable
    {
        /// <summary>
        /// Named "1.1" with the default model QE2W and network NETWORK001; its config
        /// characteristics hold those texts, and the bytes 1, 2, 3 stand in its advertisement and
        /// seventh config characteristic.
        /// </summary>
        readonly Peripheral sensor = QE2008W("1.1", "C0:FF:EE:00:10:01");
        readonly AppFixture fixture;

        public StandAloneTests(AppFixture fixture)
        {
            this.fixture = fixture;
            // Added before any scan, so ConnectStandAlone can find this address in its set's
            // stand-alone list.
            BluetoothRadio.Add(sensor);
        }

        public void Dispose() => BluetoothRadio.Remove(sensor.Address);

        [Fact]
        public async Task ConnectedSensorReadsItsConfigurationAndSendsItsMeasurementsToTheViewModels()
        {
            var item = await ConnectStandAlone(fixture, sensor);
            // The cast expects the stand-alone client; any other client type fails here with an
            // InvalidCastException.
            var client = (QEStandAloneClient)item.DeviceModel.DeviceClient;
            Assert.Equal(ActivityState.Active, item.State);
            Assert.True(item.IsSelected);   // the set's sensor list keeps it selected: its Disconnect stays shown
            // The bytes 1, 2 and 3 held by the peripheral give the expected text "1.2.3".
            Assert.Equal("1.2.3", client.ConfigViewModel.FirmwareVersion);
            Assert.Equal("NETWORK001", client.ConfigViewModel.NetworkID);

            // TrySetResult keeps the first message's type and ignores later ones without throwing.
            var motion = new TaskCompletionSource<MeasurementType>();
            var strain = new TaskCompletionSource<MeasurementType>();
            MessagingCenter.Subscribe<DeviceClientBase, MeasurementArgs>(this, "OnMotionValuesUpdated", (s, args) => motion.TrySetResult(args.Type));
            MessagingCenter.Subscribe<DeviceClientBase, MeasurementArgs>(this, "OnStrainValuesUpdated", (s, args) => strain.TrySetResult(args.Type));
            try
            {
                // Motion characteristic 4 and strain characteristic 2 are among those Sensors
                // registers with the flag on; each value is one float as 4 little-endian bytes.
                sensor.SetValue(Motion, At(Motion, 4), Floats(0.5f));
                sensor.SetValue(Strain, At(Strain, 2), Floats(123.4f));

                // WaitAsync throws a TimeoutException after 5 seconds if no message arrives,
                // rather than letting the test hang.
                Assert.Equal(MeasurementType.ZAcceleration, await motion.Task.WaitAsync(TimeSpan.FromSeconds(5)));
                Assert.Equal(MeasurementType.Strain, await strain.Task.WaitAsync(TimeSpan.FromSeconds(5)));
                // The last argument compares both values rounded to 3 decimal places.
                Assert.Equal(0.5, client.Sensor.Measurements.First(m => m.Type == MeasurementType.ZAcceleration).Ticks, 3);
                Assert.Equal(123.4, client.Sensor.Measurements.First(m => m.Type == MeasurementType.Strain).Ticks, 3);
            }
            finally
            {
                // Unsubscribing in finally keeps a failed assertion from leaving these handlers
                // subscribed for later tests.
                MessagingCenter.Unsubscribe<DeviceClientBase, MeasurementArgs>(this, "OnMotionValuesUpdated");
                MessagingCenter.Unsubscribe<DeviceClientBase, MeasurementArgs>(this, "OnStrainValuesUpdated");
                await item.DeactivateAsync();
            }
        }

        [Fact]
        public async Task CalibrationScreenSendsTheChosenPointToTheSensor()
        {
            var item = await ConnectStandAlone(fixture, sensor);
            var view = item.DeviceModel.MenuView.Single(menu => menu.Label == Resx.AppResources.SensorCalibration).View;
            var (calibration, send) = ((CalibrationViewModel)view.BindingContext, Find<Quavatia.CustomControls.Button>(view));
            Assert.False(send.Command.CanExecute(null));   // no measurement chosen: Send is refused

            calibration.Measurement.SettingValue = calibration.Measurement.Options.First(m => m.Type == MeasurementType.Strain);
            calibration.CalibrationIndex.SettingValue = 2;
            calibration.CalibrationValue.SettingValue = 150.5f;
            send.Command.Execute(null);

            // Strain characteristic 5 starts as an empty array, so any write by the app ends the
            // wait.
            await Until(() => sensor.GetValue(Strain, At(Strain, 5)).Length > 0, 10);
            // Six bytes are expected: a leading 0, the index 2, then 150.5 as four little-endian
            // float bytes.
            Assert.Equal(new byte[] { 0, 2 }.Concat(BitConverter.GetBytes(150.5f)), sensor.GetValue(Strain, At(Strain, 5)));
            await item.DeactivateAsync();
        }

        [Fact]
        public async Task FactoryResetFromTheSettingsWritesTheResetCommand()
        {
            var item = await ConnectStandAlone(fixture, sensor);
            var settings = ((QEStandAloneClient)item.DeviceModel.DeviceClient).ConfigViewModel;

            settings.FactoryResetDialogPopup.YesCommand.Execute(null);

            // Config characteristic 12 comes from the loop that registers 1 to 15 with empty
            // values, so the wait ends on the first write.
            await Until(() => sensor.GetValue(Config, At(Config, 12)).Length > 0, 10);
            Assert.Equal(new byte[] { 1 }, sensor.GetValue(Config, At(Config, 12)));
            await item.DeactivateAsync();
        }
    
        [Fact]
        public async Task LeavingTheNetworkFailsOnceTheSensorIsOutOfRange()
        {
            var item = await ConnectStandAlone(fixture, sensor);
            var client = (QEStandAloneClient)item.DeviceModel.DeviceClient;

            // Taking the peripheral off the radio puts it out of range; the client must then
            // report Offline before the limit of 10.
            BluetoothRadio.Remove(sensor.Address);
            await Until(() => client.Connection.Status == global::DalroVex.ConnectionStatus.Offline, 10);

            // ExitNetwork returns false here because the sensor can no longer be reached.
            Assert.False(await client.ExitNetwork());
            await item.DeactivateAsync();
        }
    }
}
