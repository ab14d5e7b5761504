/*
 * Opens the bending application of the fake QE2008-W and runs a mounting check until the sensor
 * angles spread out. It then pins a value and swaps the first sensor from its context menu. The
 * steps run in order because the menu is only opened after the motion client has stopped.
 */
using System.Linq;
using System.Threading.Tasks;
using Quavatia.Models;
using Quavatia.Resx;
using Quavatia.ViewModels.SystemSpecific.QE.QE2008;
using Xunit;
using static Quavatia.Tests.AppFixture;
using static Quavatia.Tests.Offline.FakeQE2008W;

namespace Quavatia.Tests.Offline
{
    [Collection("App")]
    public class BendingTests
    {
        readonly AppFixture fixture;

        public BendingTests(AppFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task BendingShowsAnglesPinsAValueAndChangesASensor()
        {
            await using var set = await OpenAsync(fixture, 1);
            var bending = set.Page<BendingViewModel>(0);
            var page = ((Quavatia.Views.ApplicationView)set.Application.View).Pages[0].View;
            var first = (BendingChildSensorViewModel)bending.BendingSensor.Children[0];
            // Waits until the mounting check may fire and the first sensor already shows a strain
            // value.
            await Until(() => bending.FireMountingCheckCommand.CanExecute(null) && first.GetMeasurement[MeasurementType.Strain].ValueString != null);

            bending.FireMountingCheckCommand.Execute(null);
            await Until(() =>   // the fake mounts the four sensors about a quarter turn apart
            {
                var angles = bending.BendingSensor.Children.Select(sensor => sensor.GetMeasurement[MeasurementType.Angle].Measurement.Ticks).ToList();
                // The spread between the largest and smallest angle tick must fall strictly
                // between 240 and 300.
                return angles.Max() - angles.Min() is > 240 and < 300;
            });
            bending.StopMountingCheckCommand.Execute(null);
            // Waits for the motion client to stop before the context menu is opened.
            await Until(() => !bending.IsMotionClientOn);

            // Find returns the view bound to the first sensor, which the command takes to place
            // the menu.
            bending.OpenSensorOptionsCommand.Execute(AppFixture.Find(page, first));
            var options = bending.SensorContextMenuVM.MenuOptions;
            Assert.Equal(new[] { AppResources.ChangeSensor, AppResources.PinValue, AppResources.Locate }, options.Select(o => o.Text));
            // The second option pins the value, and its text then turns into "unpin".
            options[1].Command.Execute(null);
            Assert.True(first.PinValue);
            Assert.Equal(AppResources.UnpinValue, options[1].Text);

            // The first option opens the sensor picker, and replacing a sensor closes it again.
            options[0].Command.Execute(null);
            Assert.True(bending.IsSensorPickerVisible);
            bending.ReplaceSensorCommand.Execute(bending.Sensors[5]);
            Assert.False(bending.IsSensorPickerVisible);
            // The child now holds the very sensor object of the sixth picker entry.
            Assert.Same(bending.Sensors[5].Sensor, bending.BendingSensor.Children[0].Sensor);
        }
    }
}
