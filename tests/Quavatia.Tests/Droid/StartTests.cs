using System.Threading.Tasks;
using Quavatia.Views;
using Xunit;

namespace Quavatia.Tests.Droid
{
    [Collection("App")]
    public class StartTests
    {
        readonly AppFixture fixture;

        public StartTests(AppFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task MainActivityStartsTheAppWithItsDeviceListAndBleManager()
        {
            Assert.NotNull(fixture.DeviceList);
            var bleManager = Assert.IsType<global::DalroVex.Droid.BLEManager>(App.DeviceScanner.BLEManager);
            await AppFixture.Until(() => bleManager.IsAllowed, 2);
        }
    }
}
