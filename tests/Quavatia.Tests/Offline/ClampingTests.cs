using System;
using System.Linq;
using System.Threading.Tasks;
using Quavatia.Models;
using Quavatia.Resx;
using Quavatia.ViewModels;
using Quavatia.ViewModels.Sensor.Interfaces;
using Quavatia.ViewModels.SystemSpecific.QE;
using Xunit;
using static Quavatia.Tests.AppFixture;
using static Quavatia.Tests.Offline.FakeQE2008W;

namespace Quavatia.Tests.Offline
{
    [Collection("App")]
    public class ClampingTests
    {
        readonly AppFixture fixture;

        public ClampingTests(AppFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task LiveStrainGivesTieBarsTotalsAndTheWorstTieBarUntilReset()
        {
            await using var set = await OpenAsync(fixture, 0);
            var measurement = set.Page<QEMeasurementViewModel>(0);
            var clamping = measurement.ClampingModel;
            // Tolerance is a shared static setting. It is saved here and restored in the finally
            // block.
            double tolerance = QEParametersModel.Tolerance.SettingValue;
            QEParametersModel.Tolerance.SettingValue = 5;   // the fake loads one tie bar 15-17 % more than the others
            try
            {
                // A worst tie bar is picked only once the deviation reaches the tolerance.
                await Until(() => clamping.WorstTieBar != null);

                clamping.UnsubscribeFromNotifications();   // as an export does: the values shown stay put
                var tieBars = clamping.TieBars.Cast<ISensorListViewModel>().ToList();
                foreach (var tieBar in tieBars)
                    Assert.Equal(tieBar.Children.Average(Value), Value(tieBar), tolerance: 0.5);
                Assert.Equal(tieBars.Average(Value), Value(clamping.Average), tolerance: 0.5);
                // A wider margin, because the sum adds up four values.
                Assert.Equal(tieBars.Sum(Value), Value(clamping.Sum), tolerance: 2);
                // A worst tie bar was picked, so the deviation has reached the tolerance.
                Assert.True(Value(clamping.Deviation) >= QEParametersModel.Tolerance.SettingValue);
                // The worst tie bar is the one farthest from the average.
                Assert.Same(tieBars.OrderByDescending(tb => Math.Abs(Value(tb) - Value(clamping.Average))).First(), clamping.WorstTieBar);
                // Subscribed again so that the reset below is seen.
                clamping.SubscribeToNotifications();

                measurement.ResetCommand.Execute(null);   // the replay starts again from the unloaded machine

                // After the reset the average drops to 0 and the worst tie bar is cleared.
                await Until(() => Value(clamping.Average) == 0 && clamping.WorstTieBar == null);
            }
            finally
            {
                QEParametersModel.Tolerance.SettingValue = tolerance;
            }
        }

        [Fact]
        public async Task SensorContextMenusRenameMoveDisableAndLocate()
        {
            await using var set = await OpenAsync(fixture, 0);
            var measurement = set.Page<QEMeasurementViewModel>(0);
            var clamping = measurement.ClampingModel;
            // The tie bar at index 3 is labelled and stored as tie bar 4.
            var tieBar = (ISensorListViewModel)clamping.TieBars[3];
            var page = ((Quavatia.Views.ApplicationView)set.Application.View).Pages[0].View;
            await Until(() => clamping.Average.GetMeasurement[MeasurementType.Strain].ValueString != null);

            measurement.OnSensorTouchedCommand.Execute(Find(page, tieBar));
            var options = measurement.SensorContextMenuVM.MenuOptions;
            // The options below are taken by index in this order.
            Assert.Equal(new[] { AppResources.Rename, AppResources.Move, AppResources.Disable, AppResources.MountingViewer }, options.Select(o => o.Text));
            options[0].Command.Execute(null);
            var name = (TextEntrySetting)AppFixture.Newest<Quavatia.Views.Components.Settings.TextEntrySettingView>(fixture.App.MainPage).BindingContext;
            name.SettingValue = "Operator side";
            Assert.Equal("Operator side", tieBar.Label);
            Assert.Equal("Operator side", Xamarin.Forms.Application.Current.Properties["TieBar4Label"]);   // kept for the next start, under the tie bar's own key
            // The default label is put back, so the stored property does not leak into later
            // starts.
            name.SettingValue = $"{AppResources.TieBar} 4";

            var container = (Quavatia.CustomControls.DragAndSwapContainer)Find(page, tieBar);
            // The menu is opened again before each option is taken.
            measurement.OnSensorTouchedCommand.Execute(Find(page, tieBar));
            options[1].Command.Execute(null);
            Assert.Same(tieBar, measurement.DraggableSensor);
            Assert.True(container.IsDragEnabled);   // the tie bar can be dragged onto another's place
            ((Quavatia.ViewModels.Sensor.SensorViewModelBase)tieBar).IsSelected = false;
            Assert.Null(measurement.DraggableSensor);

            measurement.OnSensorTouchedCommand.Execute(Find(page, tieBar));
            // Disable turns off the tie bar and every sensor in it.
            options[2].Command.Execute(null);

            Assert.False(tieBar.IsEnabled);
            Assert.All(tieBar.Children, sensor => Assert.False(sensor.IsEnabled));
            var located = (ILocatableSensor)((ISensorListViewModel)clamping.TieBars[0]).Children[0];
            measurement.OnSensorTouchedCommand.Execute(Find(page, located));
            // A single sensor's menu offers only Locate.
            Assert.Equal(AppResources.Locate, measurement.SensorContextMenuVM.MenuOptions.Single().Text);
            measurement.SensorContextMenuVM.MenuOptions.Single().Command.Execute(null);
            Assert.True(located.IsLocating);   // its LED blinks
            await Until(() =>
            {
                // With tie bar 4 off, the average and the sum cover only the first three tie bars.
                var enabled = clamping.TieBars.Take(3).Select(Value).ToList();
                return Math.Abs(enabled.Average() - Value(clamping.Average)) < 0.5 && Math.Abs(enabled.Sum() - Value(clamping.Sum)) < 2;
            });
        }

        [Fact]
        public async Task ATieBarTurnedOnAgainCountsForTheWorstOnceItHasAStrain()
        {
            await using var set = await OpenAsync(fixture, 0);
            var measurement = set.Page<QEMeasurementViewModel>(0);
            var clamping = measurement.ClampingModel;
            var page = ((Quavatia.Views.ApplicationView)set.Application.View).Pages[0].View;
            double tolerance = QEParametersModel.Tolerance.SettingValue;
            QEParametersModel.Tolerance.SettingValue = 5;
            try
            {
                await Until(() => clamping.WorstTieBar != null);
                var loaded = clamping.WorstTieBar;   // the tie bar the fake loads most
                measurement.OnSensorTouchedCommand.Execute(Find(page, loaded));
                measurement.SensorContextMenuVM.MenuOptions[2].Command.Execute(null);   // Disable
                // A disabled tie bar shows no strain.
                await Until(() => loaded.GetMeasurement[MeasurementType.Strain].ValueString == null);
                clamping.UnsubscribeFromNotifications();   // the next strain update is held back
                await Task.Delay(200);   // one already under way lands first
                measurement.OnSensorTouchedCommand.Execute(Find(page, loaded));
                measurement.SensorContextMenuVM.MenuOptions[2].Command.Execute(null);   // the same entry turns it on again
                // The tie bar is enabled again, but it has no strain yet.
                Assert.True(loaded.IsReady && loaded.IsEnabled);

                QEParametersModel.Tolerance.SettingValue = 0.01;   // any deviation picks a worst tie bar
                // The re-enabled tie bar has no strain yet, so it must not be chosen as the worst.
                await clamping.Update(MeasurementType.Angle);   // a motion update comes first

                Assert.NotNull(clamping.WorstTieBar);
                Assert.NotSame(loaded, clamping.WorstTieBar);
                QEParametersModel.Tolerance.SettingValue = 5;
                clamping.SubscribeToNotifications();
                // Once its strain arrives, the most loaded tie bar is the worst again.
                await Until(() => clamping.WorstTieBar == loaded);
            }
            finally
            {
                QEParametersModel.Tolerance.SettingValue = tolerance;
            }
        }

        [Fact]
        public async Task MountingCheckMeasuresEachTieBarsAngles()
        {
            await using var set = await OpenAsync(fixture, 0);
            var measurement = set.Page<QEMeasurementViewModel>(0);
            var tieBars = measurement.TieBars.Cast<IAlignableSensorList>().ToList();
            // Strain has to be shown before the mounting check can be fired.
            await Until(() => measurement.Deviation.GetMeasurement[MeasurementType.Strain].ValueString != null);   // strain is shown first

            measurement.FireMountingCheckCommand.Execute(null);

            await Until(() => !measurement.FireMountingCheckCommand.CanExecute(null));   // the motion client runs
            await Until(() => measurement.FireMountingCheckCommand.CanExecute(null), 10);   // and is stopped once every tie bar is checked
            Assert.All(tieBars, tieBar =>
            {
                // The angle deviation measured for the tie bar.
                double deviation = tieBar.GetMeasurement[MeasurementType.Angle].Measurement.Ticks;
                Assert.False(double.IsNaN(deviation));
                // A tie bar counts as aligned when its deviation is under
                // MinimumAlignmentAccuracy. Values close to that limit are not checked.
                if (Math.Abs(deviation - tieBar.MinimumAlignmentAccuracy) > 0.5)   // the angles jitter by a tenth of a degree
                    Assert.Equal(deviation < tieBar.MinimumAlignmentAccuracy, tieBar.AreSensorsAligned);
            });
        }
    }
}
