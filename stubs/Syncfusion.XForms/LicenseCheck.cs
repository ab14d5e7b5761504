// Stand-in for Syncfusion's licence hook in its Xamarin.Forms controls: every control asks
// Syncfusion.Licensing when it is created, which reports a missing or invalid licence once.
using Syncfusion.Licensing;

namespace Syncfusion
{
    internal static class LicenseCheck
    {
        internal static void OnControlCreated(object control)
        {
            SyncfusionLicenseProvider.CheckLicenseOnControlCreated(control.GetType());
        }
    }
}
