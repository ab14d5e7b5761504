/*
 * Android implementation of the BLE manager and device scanner. Scans run the native LE scanner
 * with a DeviceScanCallback whose results are handed to DeviceFilterBase objects: ScanAsync runs
 * for a fixed interval and feeds every filter, while ScanAsyncFor stops either on timeout or as
 * soon as its single filter raises DiscoveredDevice. The manager also turns a ScanResult into a
 * DeviceProfile from its manufacturer data and device address, and creates the DeviceStem and
 * BLEDevice objects used for connecting. DeviceStemUpdate exposes a DeviceStem's scan result and
 * key through the update interface.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using DalroVex.Bluetooth;

namespace DalroVex.Droid
{
    public class BLEManager : IBLEManager, IDeviceScanner
    {
        #region Properties

        /// <summary>
        /// Looked up from the application context on every access; the as-cast gives null if the
        /// service is not a BluetoothManager.
        /// </summary>
        static BluetoothManager NativeManager => (Application.Context.GetSystemService(Android.Content.Context.BluetoothService) as BluetoothManager);

        /// <summary>
        /// Function to initialize Native Manager asynchronously (if needed)
        /// </summary>
        public Func<Task> InitFunc { get; set; } = null;

        /// <summary>
        /// Runs InitFunc when one is set, otherwise returns an already completed task.
        /// </summary>
        public Task Init() => InitFunc?.Invoke() ?? Task.CompletedTask;

        /// <summary>
        /// Check for BLE Permission on Android
        /// </summary>
        public bool IsAllowed { get; set; }

        /// <summary>
        /// Check BLE availability on Android
        /// </summary>
        public bool IsEnabled => NativeManager?.Adapter?.IsEnabled ?? false;

        /// <summary>
        /// Check for scanning availability
        /// </summary>
        public bool CanScan => IsAllowed && (NativeManager?.Adapter?.BluetoothLeScanner != null);

        #endregion

        #region FUNCTION

        /// <summary>
        /// Attempt to enable Ble on native platform
        /// </summary>
        /// <returns>True for BLE enabled</returns>
        public Task<bool> Enable() => Task.FromResult(NativeManager.Adapter.Enable());

        /// <summary>
        /// Scan for peripheral devices with closure
        /// </summary>
        /// <param name="filters">The list of service uuid to identify the device</param>
        public async Task ScanAsync(IEnumerable<DeviceFilterBase> filters)
        {
            // Returns without scanning when permission is missing, no LE scanner exists or no
            // filters are given.
            if (!CanScan || filters is null)
            {
                return;
            }

            var scanCallback = new DeviceScanCallback();
            // The handlers are kept in a list so the same delegate instances can be detached after
            // the scan.
            var handlers = GetScanHandlers(filters);

            foreach (var handler in handlers)
            {
                scanCallback.ScanResultEvent += handler;
            }

            NativeManager.Adapter.BluetoothLeScanner.StartScan(scanCallback);
            // The scan always lasts the full default interval, however many devices are found.
            await Task.Delay(Config.DefaultBLEScanInterval);
            NativeManager.Adapter.BluetoothLeScanner.StopScan(scanCallback);

            foreach (var handler in handlers)
            {
                scanCallback.ScanResultEvent -= handler;
            }
        }

        /// <summary>
        /// Assign the scan results to the filters
        /// </summary>
        private IEnumerable<EventHandler<ScanResult>> GetScanHandlers(IEnumerable<DeviceFilterBase> filters)
        {
            var list = new List<EventHandler<ScanResult>>();

            foreach (var filter in filters)
            {
                // Each filter gets its own handler, so every scan result is offered to every
                // filter.
                list.Add((sender, scanResult) => filter.OnDiscoveredDevice(scanResult));
            }

            return list;
        }

        /// <summary>
        /// Scan for peripheral devices with timeout
        /// </summary>
        /// <param name="filter">Device filter</param>
        /// <param name="timeout">Timeout for this scan, use default value if ignore this parameter</param>
        public async Task ScanAsyncFor(DeviceFilterBase filter, int? timeout = null)
        {
            if (!CanScan || filter is null)
            {
                return;
            }
            // set default scan interval
            timeout = timeout ?? Config.DefaultBLEScanInterval;

            // The source cancels itself after the timeout in milliseconds; a discovered device
            // cancels it sooner.
            using (var cancellationTokenSource = new CancellationTokenSource((int)timeout))
            {
                // Handle discovered event 
                EventHandler<DeviceStemArgs> onDeviceDiscovered = (sender, e) => cancellationTokenSource?.Cancel();
                EventHandler<ScanResult> scanHandler = (sender, scanResult) => filter.OnDiscoveredDevice(scanResult);

                var scanCallback = new DeviceScanCallback();
                filter.DiscoveredDevice += onDeviceDiscovered;
                scanCallback.ScanResultEvent += scanHandler;

                var token = cancellationTokenSource.Token;
                // The native scan runs on a separate task that blocks on the token's wait handle,
                // so scanning stops at whichever comes first: the timeout or the filter reporting
                // a device.
                await Task.Factory.StartNew(() =>
                    {
                        NativeManager.Adapter.BluetoothLeScanner.StartScan(scanCallback);
                        token.WaitHandle.WaitOne();
                        NativeManager.Adapter.BluetoothLeScanner.StopScan(scanCallback);
                    }
                    , token
                );

                // Both handlers are detached before the token source is disposed at the end of the
                // using block.
                filter.DiscoveredDevice -= onDeviceDiscovered;
                scanCallback.ScanResultEvent -= scanHandler;
            }
        }

        /// <summary>
        /// Parse BLE advertisement and return profile structure
        /// </summary>
        public DeviceProfile ParseAdvertizement(object obj)
        {
            // Any input that is not a ScanResult yields an empty profile.
            var profile = new DeviceProfile();
            var scanResult = obj as ScanResult;

            if (scanResult != null)
            {
                try
                {
                    var sparseArray = scanResult.ScanRecord.ManufacturerSpecificData;
                    // Only the first manufacturer-data entry is read; its key is the company
                    // identifier, labelled when it appears in DeviceProfile.ManufacturerIds.
                    var key = (ushort)sparseArray.KeyAt(0);

                    // labelling the company
                    if (DeviceProfile.ManufacturerIds.ContainsKey(key))
                    {
                        profile.ManufacturerID = DeviceProfile.ManufacturerIds[key];
                    }

                    var reader = new BinaryReader(new MemoryStream((byte[])sparseArray.ValueAt(0)));

                    // The payload's first four bytes become the model ID and the rest becomes
                    // Info. Example: a 7-byte payload gives a 4-byte model ID and 3 bytes of Info;
                    // a payload of 4 bytes or fewer leaves Info null.
                    profile.DeviceModelID = reader.ReadBytes(4);

                    var list = new List<byte>();
                    while (reader.BaseStream.Position != reader.BaseStream.Length)
                    {
                        list.Add(reader.ReadByte());
                    }
                    profile.Info = list.Count > 0 ? list.ToArray() : null;
                }
                catch (Exception e)
                {
                    // Any exception ends parsing and keeps the fields set so far; only these two
                    // types print a message.
                    if (e is EndOfStreamException || e is ArgumentNullException)
                    {
                        Console.WriteLine("{0} catched when parsing advertisement", e.GetType());
                    }
                }
                // The address is set even when parsing failed; each colon-separated hex pair
                // becomes one byte, so six pairs give six bytes.
                profile.MacAddress = new PhysicalAddress(scanResult.Device.Address.Split(':').Select((string x) => Convert.ToByte(x, 16)).ToArray());
            }

            return profile;
        }

        public IDeviceStem GetDeviceStem(object obj) => new DeviceStem(obj as ScanResult);

        public IDevice GetBleDevice(IDeviceStem stem) => new BLEDevice(stem);

        #endregion
    }

    public class DeviceStemUpdate : IDeviceStemUpdate
    {
        #region Property

        private DeviceStem Stem { get; }
        public ScanResult DiscoveredObj => Stem.DiscoveredObj;
        public string Key => Stem.Key;

        #endregion

        #region Constructor

        public DeviceStemUpdate(DeviceStem stem) => Stem = stem;

        #endregion
    }
}
