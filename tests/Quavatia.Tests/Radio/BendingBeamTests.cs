/*
 * These tests drive the bending beam calibration procedure against a simulated BLE peripheral
 * registered with the test radio. The constructor builds the beam's characteristics and Dispose
 * removes it again, so each test starts from a freshly registered beam. Activate finds the beam
 * through the builder's scan filter, activates it and selects its single menu item to reach the
 * procedure view model. A test must then wait for CanProceed and step forward before
 * SensorSelection can find the popup. From there the tests either feed strain values step by step
 * or answer the app's sensor mapping writes the way the beam would.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Bluetooth;
using Quavatia.Models.Devices;
using Quavatia.Models.Devices.Builders;
using Quavatia.ViewModels;
using Quavatia.ViewModels.SystemSpecific.QE.Bending_Beam_Calibration;
using Quavatia.Views.SystemSpecific.QE.Bending_Beam_Calibration;
using Xunit;
using static Quavatia.Tests.AppFixture;
using static Quavatia.Tests.Radio.Sensors;

namespace Quavatia.Tests.Radio
{
    /// <summary>The bending beam calibration tool's sensor check, run on the strain values the beam publishes.</summary>
    [Collection("App")]
    public class BendingBeamTests : IDisposable
    {
        static readonly Guid SensorService = Guid.Parse("ffd91400-8dc7-48a0-8292-328e3829acd7");
        static readonly Guid BatteryService = Guid.Parse("0000180f-0000-1000-8000-00805f9b34fb");

        readonly AppFixture fixture;
        readonly Peripheral beam = Advertising("Beam", "C0:FF:EE:00:40:01", "BEAM", new byte[] { 90 });

        public BendingBeamTests(AppFixture fixture)
        {
            this.fixture = fixture;
            // 0x2A19 is the standard Battery Level characteristic, so the beam reports a level of
            // 90.
            beam.AddCharacteristic(BatteryService, Guid.Parse("00002a19-0000-1000-8000-00805f9b34fb"), new byte[] { 90 });
            beam.AddCharacteristic(BatteryService, Guid.Parse("00002a1a-0000-1000-8000-00805f9b34fb"), new byte[] { 0 });
            // Eight bytes hold the four int16 strain values that Publish later overwrites.
            beam.AddCharacteristic(SensorService, At(SensorService, 1), new byte[8]);
            beam.AddCharacteristic(SensorService, At(SensorService, 2), new byte[4]);   // all four sensors connected
            beam.AddCharacteristic(SensorService, At(SensorService, 3), new byte[0], false);
            // Characteristic 4 carries the sensor mapping requests; the wireless tests watch
            // writes to it and reply through it.
            beam.AddCharacteristic(SensorService, At(SensorService, 4), new byte[0]);
            BluetoothRadio.Add(beam);
        }

        public void Dispose() => BluetoothRadio.Remove(beam.Address);

        /// <summary>The beam's strain values, one int16 per sensor: reference, QE1008-C, QE1008-W, golden reference.
        /// The reference gauge reads negative when the beam closes.</summary>
        void Publish(short reference, short target) =>
            beam.SetValue(SensorService, At(SensorService, 1),
                new[] { (short)-reference, target, (short)0, (short)0 }.SelectMany(BitConverter.GetBytes).ToArray());

        async Task<(DeviceListItemViewModelBase, MenuItemViewModel, CalibrationCheckProcedureViewModel)> Activate()
        {
            // TrySetResult keeps repeated discovery events from throwing once the first device has
            // completed the task.
            var factory = BendingBeamCalibrationBuilder.Factory;
            var found = new TaskCompletionSource<IDeviceViewModel>();
            factory.DiscoveredDevice += (sender, device) => found.TrySetResult(device);
            await App.DeviceScanner.BLEManager.ScanAsyncFor(factory.Filter, 5000);
            // The five-second WaitAsync fails the test instead of hanging when no advertisement
            // matches the filter.
            var item = new DeviceListItemViewModelBase(await found.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            await item.ActivateAsync();
            // Single throws unless the device offers exactly one menu item.
            var menu = item.DeviceModel.MenuView.Single();
            menu.IsSelected = true;
            // Selecting the menu item is what makes its view available, and that view's binding
            // context is the procedure.
            return (item, menu, (CalibrationCheckProcedureViewModel)menu.View.BindingContext);
        }

        /// <summary>
        /// This only works after the procedure has stepped forward and opened the configuration
        /// popup; the newest popup on the main page is taken.
        /// </summary>
        CalibrationProcedureConfigViewModel SensorSelection() =>
            (CalibrationProcedureConfigViewModel)AppFixture.Newest<CalibrationProcedureConfigurationPopupContent>(fixture.App.MainPage).BindingContext;

        /// <summary>
        /// The reference is held at 200, so 202 shows the tolerance accepting a difference of 2 and
        /// 210 shows it rejecting a difference of 10.
        /// </summary>
        [Theory]
        [InlineData(202, "Service check succeeded")]
        [InlineData(210, "Service check failed")]
        public async Task SensorCheckPassesWithinToleranceOfTheReferenceAndFailsOutside(short target, string result)
        {
            var (item, menu, procedure) = await Activate();
            try
            {
                await Until(() => procedure.CanProceed, 10);
                procedure.ProcessStepForward.Execute(null);
                var config = SensorSelection();
                config.SelectSensorCommand.Execute(QESensor.QE1008C);
                config.FinishCommand.Execute(null);

                // The operator opens the beam and presses Next, closes it past the threshold and opens it again three
                // times (these steps move on by themselves on the values), opens it and presses Next, then holds it at
                // the check point.
                var started = DateTime.UtcNow;
                // The loop republishes every 50 ms, so whichever step the procedure reaches sees
                // fresh values. It stops when the expected message appears or after 30 seconds.
                while (procedure.DisplayedMessage != result && DateTime.UtcNow - started < TimeSpan.FromSeconds(30))
                {
                    switch (procedure.CurrentStep)
                    {
                        // Steps 3, 5 and 7 are the closed positions, with both gauges at 250 past
                        // the threshold. Steps 4 and 6 are the openings between them.
                        case 3: case 5: case 7: Publish(250, 250); break;
                        case 4: case 6: Publish(0, 0); break;
                        // On the steps that need Next, the press is only issued once the procedure
                        // allows it and shows the button.
                        case 1: case 2: case 8:
                            Publish(0, 0);
                            if (procedure.CanProceed && procedure.IsNextButtonVisible)
                                procedure.ProcessStepForward.Execute(null);
                            break;
                        // Publish negates the reference, so the beam actually sends -200 for the
                        // reference and the parameter as the QE1008-C value.
                        case 9: Publish(200, target); break;
                    }
                    await Task.Delay(50);
                }

                // On a timeout this reports the message the procedure stopped at.
                Assert.Equal(result, procedure.DisplayedMessage);
            }
            finally
            {
                // Deselecting and deactivating leaves the shared app idle for the next test in the
                // collection.
                menu.IsSelected = false;
                await item.DeactivateAsync();
            }
        }
    
        [Fact]
        public async Task WirelessSensorIsCheckedOnceTheBeamMappedItToItsSlot()
        {
            // The beam confirms a mapping request (the slot to map) by going back to its idle state.
            byte? slot = null;
            beam.CharacteristicWritten += (service, characteristic, value) =>
            {
                // A single byte below 0xFD is a mapping request carrying the slot. The 0xFE
                // written back must not match, or the handler would react to its own answer.
                if (characteristic == At(SensorService, 4) && value.Length == 1 && value[0] < 0xFD)
                {
                    slot = value[0];
                    beam.SetValue(SensorService, At(SensorService, 4), new byte[] { 0xFE });
                }
            };
            var (item, menu, procedure) = await Activate();
            try
            {
                await Until(() => procedure.CanProceed, 10);
                procedure.ProcessStepForward.Execute(null);
                var config = SensorSelection();

                config.SelectSensorCommand.Execute(QESensor.QE1008W);

                // Selecting the wireless sensor alone closes the popup once mapping succeeds; no
                // FinishCommand is needed.
                await Until(() => !config.IsVisible, 10);
                // QE1008-W is mapped to slot 2, matching its position in the published strain
                // values.
                Assert.Equal((byte)2, slot);
                Assert.Same(config.SelectedSensor, procedure.TargetSensor);
            }
            finally
            {
                menu.IsSelected = false;
                await item.DeactivateAsync();
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task WirelessSensorSelectionStaysOpenWhenTheBeamFailsToMapIt(bool beamAnswers)
        {
            // The beam answers a mapping request with its abort state instead of going back to idle, or not at all
            // (the mapping then times out).
            beam.CharacteristicWritten += (service, characteristic, value) =>
            {
                // With beamAnswers false the request goes unanswered, so only the app's own
                // mapping timeout ends it.
                if (beamAnswers && characteristic == At(SensorService, 4) && value.Length == 1 && value[0] < 0xFD)
                    beam.SetValue(SensorService, At(SensorService, 4), new byte[] { 0xFF });
            };
            var (item, menu, procedure) = await Activate();
            try
            {
                await Until(() => procedure.CanProceed, 10);
                procedure.ProcessStepForward.Execute(null);
                var config = SensorSelection();

                config.SelectSensorCommand.Execute(QESensor.QE1008W);

                // The unanswered case waits longer so that the mapping timeout can expire first.
                await Until(() => !config.IsMappingSensor, beamAnswers ? 10 : 40);
                // After a failed mapping the popup stays open so that the operator can choose
                // again.
                Assert.True(config.IsVisible);
            }
            finally
            {
                menu.IsSelected = false;
                await item.DeactivateAsync();
            }
        }
    }
}
