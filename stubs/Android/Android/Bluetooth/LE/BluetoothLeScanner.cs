// Stand-in for Mono.Android's Android.Bluetooth.LE.BluetoothLeScanner: while a scan runs, every peripheral of the
// in-memory radio in range is reported to its callback (those in range when it starts, and those that come later).
using System.Collections.Generic;
using System.Threading;

namespace Android.Bluetooth.LE
{
    public sealed class BluetoothLeScanner : Java.Lang.Object
    {
        // A peripheral a metre or two away.
        private const int Rssi = -60;

        private readonly object gate = new object();
        private readonly HashSet<ScanCallback> scans = new HashSet<ScanCallback>();

        internal BluetoothLeScanner()
        {
            BluetoothRadio.PeripheralAdded += peripheral =>
            {
                ScanCallback[] running;
                lock (gate)
                {
                    running = new ScanCallback[scans.Count];
                    scans.CopyTo(running);
                }
                foreach (var callback in running)
                {
                    Report(callback, peripheral);
                }
            };
        }

        public void StartScan(ScanCallback callback)
        {
            // A null callback is silently ignored here, where Android throws
            // IllegalArgumentException. A second start with a callback already scanning is also
            // ignored, where Android calls its OnScanFailed with SCAN_FAILED_ALREADY_STARTED.
            if (callback == null)
            {
                return;
            }
            lock (gate)
            {
                if (!scans.Add(callback))
                {
                    return;
                }
            }
            foreach (var peripheral in BluetoothRadio.InRange())
            {
                Report(callback, peripheral);
            }
        }

        public void StopScan(ScanCallback callback)
        {
            lock (gate)
            {
                scans.Remove(callback);
            }
        }

        private void Report(ScanCallback callback, Peripheral peripheral)
        {
            var result = new ScanResult(
                new BluetoothDevice(peripheral.Address),
                new ScanRecord(peripheral.Name, peripheral.GetManufacturerData()),
                Rssi);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                lock (gate)
                {
                    if (!scans.Contains(callback))
                    {
                        return;
                    }
                }
                callback.OnScanResult(ScanCallbackType.AllMatches, result);
            });
        }
    }
}
