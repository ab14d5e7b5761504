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
            Assert.Same(booster.DeviceModel, App.AppModel.LastActiveDevice);
            var menu = booster.DeviceModel.MenuView.ToList();
            Assert.Equal(new[] { Resx.AppResources.Applications, Resx.AppResources.About }, menu.Select(item => item.Label).ToArray());
            Assert.Contains(menu[0].Children, item => item.Label == Resx.AppResources.ClampingAnalysis);

            await booster.DeactivateAsync();

            Assert.Equal(ActivityState.Inactive, booster.State);
            Assert.Null(App.AppModel.LastActiveDevice);
        }
    }
}
