// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init, which starts Xamarin.Forms on the activity's (main) thread.
using Android.Content;
using Android.OS;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            // Only the main context is captured, and both arguments are ignored; Xamarin.Forms'
            // Init also sets up Device's platform services.
            Device.CaptureMainContext();
        }
    }
}
