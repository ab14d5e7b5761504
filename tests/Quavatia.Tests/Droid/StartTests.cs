using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Quavatia.Droid;
using Quavatia.Views;
using Xunit;

namespace Quavatia.Tests.Droid
{
    [Collection("App")]
    public class StartTests
    {
        public StartTests(AppFixture fixture)
        {
        }

        [Fact]
        public async Task MainActivityStartsTheAppWithItsDeviceListAndBleManager()
        {
            var permissionsAsked = new TaskCompletionSource<bool>();
            var instrumentation = new Instrumentation();
            instrumentation.PermissionsRequested += (activity, permissions, requestCode) =>
            {
                activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray());
                permissionsAsked.TrySetResult(true);
            };
            var mainActivity = new MainActivity();

            instrumentation.CallActivityOnCreate(mainActivity, null);
            instrumentation.CallActivityOnStart(mainActivity);

            var app = Assert.IsType<App>(Xamarin.Forms.Application.Current);
            Assert.NotNull(AppFixture.Find<DeviceListWidget>(app.MainPage));
            var bleManager = Assert.IsType<global::DalroVex.Droid.BLEManager>(App.DeviceScanner.BLEManager);
            Assert.True(await permissionsAsked.Task.WaitAsync(System.TimeSpan.FromSeconds(5)));
            Assert.True(bleManager.IsAllowed);

            instrumentation.CallActivityOnDestroy(mainActivity);
        }
    }
}
