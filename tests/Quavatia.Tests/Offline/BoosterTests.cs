/*
 * Drives the offline booster from the device list through its menu. The first test renames it,
 * reads its battery and flashes firmware, after which the booster restarts inactive. The second
 * test maps a clamping sensor from its context menu. Each test activates the booster and
 * deactivates it at the end so the shared app is left disconnected.
 */
using System.Linq;
using System.Threading.Tasks;
using Quavatia.ViewModels;
using Xunit;
using static Quavatia.Tests.AppFixture;
using static Quavatia.Tests.Offline.FakeQE2008W;

namespace Quavatia.Tests.Offline
{
    [Collection("App")]
    public class BoosterTests
    {
        readonly AppFixture fixture;

        public BoosterTests(AppFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task BoosterIsRenamedShowsItsBatteryAndUpdatesItsFirmware()
        {
            var booster = ((ScanListViewModel)fixture.DeviceList.BindingContext).OfflineQEBooster;
            await Toggle(booster, ActivityState.Active);
            // The last menu entry is taken as the booster's configuration page, and its view model
            // is read after the click.
            var about = booster.DeviceModel.MenuView.Last();
            about.OnClickCommand.Execute(null);
            var config = (QEBoosterConfigViewModel)about.View.BindingContext;

            var battery = Find<Quavatia.Views.BatteryView>(Find<Quavatia.Views.DeviceStatusView>(fixture.App.MainPage));   // the menu header's
            Assert.True(battery.IsVisible);
            // The fake booster reports a full battery.
            Assert.Equal(100, ((BatteryViewModel)battery.BindingContext).BatteryLevel);
            config.ChangeNameCommand.Execute("Press 7");
            // The rename only takes effect after the confirmation popup is accepted, so the test
            // waits for the name to change.
            config.ChangeNamePopup.YesCommand.Execute(null);
            await Until(() => booster.Name.Value == "Press 7");

            Assert.Equal("2.1.0", config.FirmwareVersion);   // the fake firmware client offers 2.2.0
            // The menu entry flags that an update is available.
            Assert.True(about.Notification);
            Assert.True(config.FlashFirmwareCommand.CanExecute(null));
            config.FlashFirmwareCommand.Execute(null);
            await Until(() => booster.State == ActivityState.Inactive, 20);   // the booster restarts after its update
            // After the restart the page shows the flashed version.
            Assert.Equal("2.2.0", config.FirmwareVersion);

            // Reconnected so the config page can be checked against the new firmware.
            await Toggle(booster, ActivityState.Active);
            Assert.True(config.IsFirmwareUptoDate);
            Assert.False(config.FlashFirmwareCommand.CanExecute(null));
            // Deactivated so later tests find the booster inactive.
            await booster.DeactivateAsync();
        }

        [Fact]
        public async Task BoosterSensorIsMappedFromItsContextMenu()
        {
            var booster = ((ScanListViewModel)fixture.DeviceList.BindingContext).OfflineQEBooster;
            await Toggle(booster, ActivityState.Active);
            try
            {
                // The first child of the first menu entry is opened as the clamping application.
                var clamping = booster.DeviceModel.MenuView.First().Children[0];
                clamping.OnClickCommand.Execute(null);
                var page = ((Quavatia.Views.ApplicationView)clamping.View).Pages[0].View;
                var measurement = (Quavatia.ViewModels.SystemSpecific.QE.QEMeasurementViewModel)page.BindingContext;
                var sensor = measurement.ClampingModel.Sensors[2];

                // Touching the third sensor's view opens its context menu, from which the map
                // option is picked by its text.
                measurement.OnSensorTouchedCommand.Execute(AppFixture.Find(page, sensor));
                var map = measurement.SensorContextMenuVM.MenuOptions.Single(option => option.Text == Resx.AppResources.MapSensor);
                map.Command.Execute(null);
                // The mapping dialog is the newest popup on the main page, and it must be preset
                // to the touched sensor.
                var mapping = (SensorMappingViewModel)AppFixture.Newest<Quavatia.Views.DialogPopupContent>(fixture.App.MainPage).BindingContext;
                Assert.Same(sensor, mapping.SelectedModel);
                Assert.True(mapping.YesCommand.CanExecute(null));
                mapping.YesCommand.Execute(null);
                // Waits for the dialog to close, then checks that the mapping reported no error.
                await Until(() => !mapping.IsVisible);
                Assert.False(mapping.Error);
            }
            finally
            {
                // Deactivated even when an assertion fails.
                await booster.DeactivateAsync();
            }
        }
    }
}
