// Stand-in for Syncfusion.Licensing: SyncfusionLicenseProvider.
// The licence check stays in force: no key is accepted as valid here (this stand-in cannot verify a
// Syncfusion key, and the app registers a placeholder). As Syncfusion does without a valid licence, the
// controls keep working and say once, on standard error, that the licence is missing or invalid.
using System;
using System.Threading;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        static readonly object gate = new object();
        static string registeredKey;
        static int noticeGiven;

        public static void RegisterLicense(string licenseKey)
        {
            lock (gate)
            {
                registeredKey = licenseKey;
            }
        }

        /// <summary>
        /// Called by every Syncfusion control when it is created. Returns whether a valid licence is
        /// registered; the first time it is not, one line goes to standard error.
        /// </summary>
        internal static bool CheckLicenseOnControlCreated(Type controlType)
        {
            string key;
            lock (gate)
            {
                key = registeredKey;
            }

            if (IsValid(key))
                return true;

            if (Interlocked.Exchange(ref noticeGiven, 1) == 0)
            {
                string reason = string.IsNullOrWhiteSpace(key)
                    ? "no licence key was registered"
                    : "the registered licence key is not valid";
                Console.Error.WriteLine("Syncfusion licence: " + reason + " (first control: " + controlType.Name
                    + "); the controls run unlicensed.");
            }
            return false;
        }

        static bool IsValid(string key)
        {
            // A key could only be validated against Syncfusion's own signature, which is not available:
            // every key, the placeholder included, fails.
            return false;
        }
    }
}
