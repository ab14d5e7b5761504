/*
 * Native scan callback that funnels both single and batched scan results into one ScanResultEvent,
 * so subscribers handle both kinds the same way.
 */
using System;
using System.Collections.Generic;
using Android.Bluetooth.LE;

namespace DalroVex.Droid
{
    /// <summary>
    /// Scan Callback implementation for both older and newer version of Android BLEs
    /// </summary>
    public class DeviceScanCallback : ScanCallback
    {
        public override void OnScanResult([Android.Runtime.GeneratedEnum] ScanCallbackType callbackType, ScanResult result)
        {
            base.OnScanResult(callbackType, result);
            ScanResultHandler(result);
        }

        public override void OnBatchScanResults(IList<ScanResult> results)
        {
            base.OnBatchScanResults(results);
            foreach (var result in results)
            {
                // A batch raises the event once per result, in list order.
                ScanResultHandler(result);
            }
        }

        /// <summary>
        /// Raises nothing when no handler is attached; subclasses can override this to change how
        /// each result is handled.
        /// </summary>
        protected virtual void ScanResultHandler(ScanResult result) => ScanResultEvent?.Invoke(this, result);

        public event EventHandler<ScanResult> ScanResultEvent;
    }
}
