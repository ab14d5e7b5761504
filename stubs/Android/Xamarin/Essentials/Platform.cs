// Stand-in for Xamarin.Essentials (Android): Platform, the activity hooks of Essentials. It keeps the activity it was
// started with; Essentials' own permission requests (stubs/Xamarin.Essentials) answer without the activity, so the
// activity's permission results have nothing to complete here.
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        internal static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
