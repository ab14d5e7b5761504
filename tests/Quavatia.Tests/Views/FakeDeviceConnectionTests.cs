/*
 * Connects the offline booster and the offline QE2008-W set and checks the menus they build. It
 * also checks that App.AppModel records the active device and clears it on disconnect. A reconnect
 * must not list the set's sensors twice in About.
 */
using System.Linq;
using System.Threading.Tasks;
using Quavatia.ViewModels;
using Quavatia.Views;
using Xunit;

namespace Quavatia.Tests.Views
{
    [Collection("App")]
    public class FakeDeviceConnectionTests
    {
        readonly ScanListViewModel list;

        public FakeDeviceConnectionTests(AppFixture fixture)
        {
            list = (ScanListViewModel)fixture.DeviceList.BindingContext;
        }

        [Fact]
        public async Task ConnectingTheFakeBoosterShowsItsMenuUntilDisconnected()
        {
            var booster = list.OfflineQEBooster;

            await booster.ActivateAsync();

            Assert.Equal(ActivityState.Active, booster.State);
            // The app records this exact model object as its last active device.
            Assert.Same(booster.DeviceModel, App.AppModel.LastActiveDevice);
            var menu = booster.DeviceModel.MenuView.ToList();
            // Exactly two top-level entries are expected, Applications first and About second.
            Assert.Equal(new[] { Resx.AppResources.Applications, Resx.AppResources.About }, menu.Select(item => item.Label).ToArray());
            Assert.Contains(menu[0].Children, item => item.Label == Resx.AppResources.ClampingAnalysis);

            await booster.DeactivateAsync();

            Assert.Equal(ActivityState.Inactive, booster.State);
            // Deactivating the only active device clears the record to null.
            Assert.Null(App.AppModel.LastActiveDevice);
        }

        [Fact]
        public async Task ConnectingTheFakeQE2008WSetShowsItsApplicationsAndItsSensorsInAboutOnEachConnect()
        {
            var set = list.OfflineQE2008W;
            // The set is toggled to Active with a limit of 2; its finally block toggles it back
            // whatever the assertions do.
            await AppFixture.Toggle(set, ActivityState.Active, 2);
            try
            {
                var menu = set.DeviceModel.MenuView.ToList();
                Assert.Equal(new[] { Resx.AppResources.ClampingAnalysis, Resx.AppResources.Bending, Resx.AppResources.CPP },
                    menu[0].Children.Select(item => item.Label).ToArray());
                // The second menu entry's view is bound to the system info that About shows.
                var about = (Quavatia.ViewModels.SystemSpecific.QE.QE2008.SystemInfoViewModel)menu[1].View.BindingContext;
                Assert.Equal("FakeQE2Net", about.NetworkID);
                Assert.Equal(8, about.DevicesInfo.Count);
                Assert.All(about.DevicesInfo, sensor => Assert.True(sensor.IsConnected));
                // Eight distinct serial numbers show that eight separate sensors are listed, not
                // one repeated.
                Assert.Equal(8, about.DevicesInfo.Select(sensor => sensor.SerialNumber).Distinct().Count());

                await AppFixture.Toggle(set, ActivityState.Inactive, 2);
                await AppFixture.Toggle(set, ActivityState.Active, 2);
                // The same about object is checked after a disconnect and reconnect, so a second
                // listing would raise the count to 16.
                Assert.Equal(8, about.DevicesInfo.Count);   // not listed again on a reconnect
            }
            finally
            {
                await AppFixture.Toggle(set, ActivityState.Inactive, 2);
            }
            // Checked after finally, once the set is inactive again.
            Assert.Null(App.AppModel.LastActiveDevice);
        }
    }
}
