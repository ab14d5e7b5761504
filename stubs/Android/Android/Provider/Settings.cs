// Stand-in for Mono.Android's Android.Provider.Settings: the action that opens the location settings screen.
namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}
