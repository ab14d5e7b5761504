/*
 * Android entry activity that plugs platform code into shared app hooks, starts image loading,
 * Essentials and Forms, loads the app, and starts an update check when the installer isn't
 * com.android.vending. The BLE manager's InitFunc asks for runtime permissions and awaits
 * PermissionsTCS, which OnRequestPermissionsResult completes. If permission is granted but GPS is
 * off, it shows a popup and awaits a fresh PermissionsTCS, completed by Cancel or by
 * OnActivityResult with request code 100. PermissionsTCS is the one state shared by the waiting
 * code and these callbacks, and it is replaced before each wait.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.Content.PM;
using FFImageLoading;
using FFImageLoading.Config;
using FFImageLoading.Forms.Platform;
using DalroVex.Droid;
using Quavatia.Util;
using Quavatia.ViewModels;
using Quavatia.Views;
using Xamarin.Essentials;
using Application = Android.App.Application;
using Xamarin.CommunityToolkit.Helpers;

namespace Quavatia.Droid
{
    [Activity(Label = "Quavatia", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        public static Context Context;
        DialogPopupViewModel EnableLocationPopup;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Static, and taken from ApplicationContext rather than the activity, so other code
            // can reach a context that outlives this activity.
            Context = ApplicationContext;
            // These hooks are assigned before LoadApplication, so they are already in place when
            // the shared App is constructed.
            App.DeviceScanner.BLEManager = GetBLEManager();
            LabelExtensions.DITextMeasure = new LabelExtensions.MeasureTextDelegate(DroidUtil.MeasureText);
            Quavatia.Util.Screenshot.MakeViewShot = (view) =>
            {
                return DroidUtil.MakeViewShot(view);
            };


            Localizer.GetCurrentPlatformCulture = () => {
                return new PlatformCulture(Java.Util.Locale.Default.ToString());
            };

            base.OnCreate(savedInstanceState);


            //Fast image loading
            ImageService.Instance.Initialize(new Configuration { FadeAnimationEnabled = false, DelayInMs = 0 });

            CachedImageRenderer.Init(true);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);

            // Called after Forms.Init, while CachedImageRenderer.Init ran before it.
            CachedImageRenderer.InitImageViewHandler();

            LoadApplication(new App());

            // From API 30 the installer name comes from GetInstallSourceInfo, and older versions
            // use GetInstallerPackageName.
            string installerPackageName = (int)Android.OS.Build.VERSION.SdkInt >= 30 ? PackageManager.GetInstallSourceInfo(PackageName).InstallingPackageName : PackageManager.GetInstallerPackageName(PackageName);
            // A null installer counts as not com.android.vending, so it also triggers the update
            // check.
            if (installerPackageName == null || installerPackageName != "com.android.vending")
            {
                var currentVersionCode = PackageInfoCompat.GetLongVersionCode(PackageManager.GetPackageInfo(PackageName, 0));
                // Not awaited, so OnCreate returns without waiting for the update check, which
                // gets the long version code of the installed package.
                Task.Run(async () => await APKUpdater.CheckForUpdates(currentVersionCode));
            }
        }

        protected override void OnStart()
        {
            base.OnStart();


        }

        protected override void OnDestroy()
        {
            // The shutdown task is started but not awaited before base.OnDestroy.
            App.AppModel?.LastActiveDevice?.ShutDownAsync();

            base.OnDestroy();
        }

        private BLEManager GetBLEManager()
        {
            var bleManager = new BLEManager();

            // Runs as the manager's InitFunc, and its outcome is stored in bleManager.IsAllowed.
            async Task CheckPermissions()
            {
                // Created before RequestPermissions so that OnRequestPermissionsResult completes
                // this wait.
                PermissionsTCS = new TaskCompletionSource<bool>();
                RequestPermissions(GetPermissions(), 0);
                bleManager.IsAllowed = await PermissionsTCS.Task;

                // Only the GPS provider is checked, and only after the permissions were granted.
                if (bleManager.IsAllowed && !((LocationManager)global::Android.App.Application.Context.GetSystemService(Context.LocationService)).IsProviderEnabled(LocationManager.GpsProvider))
                {
                    // A new source is needed because the previous one has already completed.
                    PermissionsTCS = new TaskCompletionSource<bool>();

                    EnableLocationPopup = new DialogPopupViewModel()
                    {
                        TitleText = Resx.AppResources.EnableLocationTitle,
                        MessageText = Resx.AppResources.EnableLocationMessage,
                        YesText = Resx.AppResources.Ok,
                        CancelText = Resx.AppResources.DontAllow,
                    };
                    EnableLocationPopup.YesCommand = new Xamarin.Forms.Command(() =>
                    {
                        // Request code 100 is matched in OnActivityResult, which ends the wait
                        // when the user returns from settings.
                        StartActivityForResult(new Intent(Android.Provider.Settings.ActionLocationSourceSettings), 100);
                        EnableLocationPopup.IsVisible = false;
                    });
                    EnableLocationPopup.CancelCommand = new Xamarin.Forms.Command(() =>
                    {
                        EnableLocationPopup.IsVisible = false;
                        // The second wait's result isn't assigned anywhere, so IsAllowed keeps the
                        // value from the permission request.
                        PermissionsTCS.TrySetResult(false);
                    });

                    App.AppModel.SetAppPopupContentAction?.Invoke(new DialogPopupContent() { BindingContext = EnableLocationPopup });
                    await PermissionsTCS.Task;
                }
            }

            bleManager.InitFunc = CheckPermissions;

            return bleManager;
        }

        /// <summary>
        /// API 31 and up use the Bluetooth scan and connect runtime permissions plus coarse
        /// location, while older versions use the legacy Bluetooth permissions with both location
        /// permissions.
        /// </summary>
        static string[] GetPermissions()
        {
            if ((int)Android.OS.Build.VERSION.SdkInt >= 31)
                return new string[]
                {
                    Android.Manifest.Permission.AccessCoarseLocation,
                    Android.Manifest.Permission.BluetoothScan,
                    Android.Manifest.Permission.BluetoothConnect,
                };

            return new string[]
            {
                    Android.Manifest.Permission.Bluetooth,
                    Android.Manifest.Permission.BluetoothAdmin,
                    Android.Manifest.Permission.AccessCoarseLocation,
                    Android.Manifest.Permission.AccessFineLocation,
            };
        }

        /// <summary>
        /// Shared by CheckPermissions and the permission and activity-result callbacks.
        /// </summary>
        TaskCompletionSource<bool> PermissionsTCS { get; set; }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // Granted only if every entry is Granted, for example [Granted, Denied] gives false,
            // and an empty array leaves it true.
            bool granted = true;
            foreach (var result in grantResults)
                granted = granted && result == Permission.Granted;

            // TrySetResult doesn't throw if the source has already completed.
            PermissionsTCS.TrySetResult(granted);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == 100)
            {
                // Completes with true whatever resultCode is, so the wait ends once the settings
                // screen returns.
                PermissionsTCS.TrySetResult(true);
            }
        }
    }
}
