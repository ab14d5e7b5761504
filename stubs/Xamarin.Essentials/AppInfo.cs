// Stand-in for Xamarin.Essentials.AppInfo: the phone's settings page is not rebuilt; opening the app's settings is
// recorded, as Android's URI for it ("package:<app name>"), in the launcher's log (see Launcher).
namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static void ShowSettingsUI()
        {
            Launcher.Record("package:" + AppData.Name);
        }
    }
}
