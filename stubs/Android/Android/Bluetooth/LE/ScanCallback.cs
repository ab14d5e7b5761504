// Stand-in for Mono.Android's Android.Bluetooth.LE.ScanCallback: what a scan reports, called on a thread-pool thread.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Bluetooth.LE
{
    /// <summary>
    /// The real callback also has OnScanFailed; this one doesn't.
    /// </summary>
    public class ScanCallback : Java.Lang.Object
    {
        public virtual void OnScanResult([GeneratedEnum] ScanCallbackType callbackType, ScanResult result)
        {
        }

        public virtual void OnBatchScanResults(IList<ScanResult> results)
        {
        }
    }
}
