using System.Threading.Tasks;
using Android.Bluetooth;
using Android.Locations;
using Quavatia.Resx;
using Quavatia.ViewModels;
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
            // IsAllowed may become true only some time after the start, so it is awaited for up to
            // 2 s.
            await AppFixture.Until(() => bleManager.IsAllowed, 2);
        }
    }

    /// <summary>A start anew replaces the shared app (Application.Current, the BLE manager, where the app model shows its
    /// popups), so it runs after the parallel collections, when the "App" collection is done.</summary>
    [CollectionDefinition("Start anew", DisableParallelization = true)]
    public class StartAnewCollection
    {
    }

    [Collection("Start anew")]
    public class StartWithSettingsOffTests
    {
        [Fact]
        public async Task WithLocationAndBluetoothOffTheStartAsksToSwitchThemOn()
        {
            // Both are switched off before the app is built, so the start finds them off.
            LocationManager.GpsSwitchedOn = false;
            BluetoothAdapter.SwitchedOn = false;
            try
            {
                // A new fixture starts a second app, which is why this test sits in the
                // non-parallel collection.
                var page = new AppFixture().App.MainPage;
                DialogPopupContent Popup() => AppFixture.Newest<DialogPopupContent>(page);
                await AppFixture.Until(() => (Popup()?.BindingContext as DialogPopupViewModel)?.TitleText == AppResources.EnableLocationTitle);
                AppFixture.Find<Quavatia.CustomControls.Button>(Popup()).Command.Execute(null);   // OK: the location settings open and come back
                // Once location is handled, the next popup must be the app model's Bluetooth
                // popup.
                await AppFixture.Until(() => Popup()?.BindingContext == App.AppModel.EnableBLEPopup);
            }
            finally
            {
                // These switches are static, so they are restored even when the test fails.
                LocationManager.GpsSwitchedOn = true;
                BluetoothAdapter.SwitchedOn = true;
            }
        }
    }
}
