using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Quavatia.Droid;
using Quavatia.ViewModels;
using Quavatia.Views;
using Xamarin.Forms;
using Xunit;

namespace Quavatia.Tests
{
    /// <summary>The app as its Android head starts it: MainActivity created and started as the host does, with the
    /// permissions it asks for granted.</summary>
    public class AppFixture
    {
        public AppFixture()
        {
            // No test downloads firmware from the vendor: the firmware addresses point at this machine.
            Environment.SetEnvironmentVariable("QUAVATIA_FIRMWARE_URL", "http://localhost:9/");
            Environment.SetEnvironmentVariable("QUAVATIA_BOOSTER_FIRMWARE_URL", "http://localhost:9/");
            var instrumentation = new Instrumentation();
            // Every permission request is answered at once with all permissions granted, so the
            // start never waits on a dialog.
            instrumentation.PermissionsRequested += (activity, permissions, requestCode) =>
                activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray());
            MainActivity = new MainActivity();
            // The activity is created and then started, in the order the Android host uses.
            // Application.Current is read only after both steps.
            instrumentation.CallActivityOnCreate(MainActivity, null);
            instrumentation.CallActivityOnStart(MainActivity);
            App = (App)Xamarin.Forms.Application.Current;
            DeviceList = Find<DeviceListWidget>(App.MainPage);
        }

        public MainActivity MainActivity { get; }

        public App App { get; }

        /// <summary>The device list the app starts with (a device's screens take its place in the main page).</summary>
        public DeviceListWidget DeviceList { get; }

        /// <summary>Waits until the condition holds; fails once the given seconds have passed.</summary>
        public static async Task Until(Func<bool> condition, int seconds = 5)
        {
            // Polls every 20 ms, so seconds * 50 polls make up the limit: the default 5 s gives
            // 250 polls.
            for (int i = 0; i < seconds * 50 && !condition(); i++) await Task.Delay(20);
            // The condition is checked once more after the loop, so a condition that turns true on
            // the last poll still passes.
            Assert.True(condition());
        }

        /// <summary>Taps a device list item's connection toggle and waits until the item is in the given state.</summary>
        public static async Task Toggle(DeviceListItemViewModelBase item, ActivityState state, int seconds = 5)
        {
            item.ConnectionToggleCommand.Execute(null);
            await Until(() => item.State == state, seconds);
        }

        /// <summary>Every element of type T in the element tree under the root, the root first.</summary>
        public static IEnumerable<T> All<T>(Element root) where T : Element
            => (root is T found ? new[] { found } : Enumerable.Empty<T>()).Concat(root.LogicalChildren.SelectMany(All<T>));

        /// <summary>The first element of type T in the element tree under the root.</summary>
        public static T Find<T>(Element root) where T : Element => All<T>(root).FirstOrDefault();

        /// <summary>The first view under the root that shows the given view model.</summary>
        public static View Find(Element root, object bindingContext) => All<View>(root).FirstOrDefault(view => view.BindingContext == bindingContext);

        /// <summary>The last element of type T in the element tree under the root: of the popups shown, the newest.</summary>
        public static T Newest<T>(Element root) where T : Element => All<T>(root).LastOrDefault();
    }

    /// <summary>
    /// All tests in the "App" collection share this one fixture, and so one MainActivity and one
    /// App.
    /// </summary>
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
