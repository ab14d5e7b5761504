/*
 * Drives a firmware update of a connected BLE device. FetchFirmwareAsync downloads and checks a
 * zip package. RunDFU reconnects the device if needed, asks it through the buttonless
 * characteristic to reboot into its bootloader, scans for the bootloader device and hands it to a
 * DFUFileTransferClient that writes the package's images. Setting DFUDevice rebuilds that transfer
 * client, so Firmware must be assigned before a DFU device is discovered. ConnectToDFUAsync and
 * the connection-status handler share the DFUConnectedSuccessfully completion source. FinishDFU
 * detaches that handler and shuts the DFU device down.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DalroVex;
using DalroVex.Bluetooth;
using Quavatia.Util;
using Quavatia.ViewModels;
using Xamarin.Essentials;

namespace Quavatia.Models
{
    public class BLEFirmwareClient : IFirmwareClient
    {
        public BLEDeviceBase Device { get; set; }


        /// <summary>
        /// Service and characteristic UUIDs used to look up the buttonless characteristic that
        /// takes the enter-bootloader command; DFUFileTransferClient keeps its own copy of the
        /// service UUID.
        /// </summary>
        public static Guid DFU_ServiceUuid { get; set; } = Guid.Parse("0000fe59-0000-1000-8000-00805f9b34fb");
        public static Guid DFUBL_CharacteristicUuid { get; set; } = Guid.Parse("8ec90003-f315-4f60-9fb8-838830daea50");
        /// <summary>
        /// Looked up again on every attempt in ConnectToDFUAsync.
        /// </summary>
        private AbstractBTCharacteristic ButtonlessDFUCharacteristic { get; set; }

        /// <summary>
        /// The device found after the reboot into the bootloader. The setter replaces
        /// FileTransferClient with one bound to the new device and to UpdateProgress, and reads
        /// Firmware.AmountOfFilesToUpdate, so Firmware must not be null when this is assigned.
        /// </summary>
        public IDevice DFUDevice
        {
            get => _DFUDevice;
            set
            {
                _DFUDevice = value;
                FileTransferClient = new DFUFileTransferClient(DFUDevice as BLEDeviceBase, UpdateProgress)
                {
                    AmountOfFilesToTransfer = Firmware.AmountOfFilesToUpdate
                };
            }
        }
        public ProgressTracker UpdateProgress { get; set; } = new ProgressTracker();

        private DFUFileTransferClient FileTransferClient { get; set; }

        /// <summary>
        /// Replaced by ConnectToDFUAsync on each connection attempt and awaited there;
        /// OnDfuConnectionStatusChanged completes it with true once the transfer client has found
        /// its characteristics.
        /// </summary>
        private TCS<bool> DFUConnectedSuccessfully;

        public bool IsLoadingFirmware { get; set; }
        public string FirmwarePath { get; set; }
        public DFUFirmware Firmware { get; set; }

        private IDevice _DFUDevice { get; set; }

        public StandAloneDeviceInfoViewModel ConfigViewModel { get; set; }

        private static System.Net.Http.HttpClient HttpClient => App.HttpClient;

        /// <summary>
        /// Scan filter built on a manufacturer-only device profile, used after the reboot to find
        /// the device in bootloader mode; its DiscoveredDevice event is wired only during that
        /// scan.
        /// </summary>
        public DFUFilter Filter = new DFUFilter(App.DeviceScanner.BLEManager, new DeviceProfile { ManufacturerID = DeviceProfile.Manufacturer.Intrummit});
        /// <summary>
        /// Returns the server-supplied file name only if all of these hold: network access is
        /// Internet, the GET succeeds within 10 seconds, the Content-Disposition name has a .zip
        /// extension, and the saved file opens as a zip. Every other outcome returns null,
        /// including any exception such as the timeout's cancellation.
        /// </summary>
        public static async Task<string> FetchFirmwareAsync(string firmwareURL, string firmwareStorePath)
        {
            string firmwareFileName = null;
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    // The 10-second token bounds GetAsync, which by default also buffers the
                    // response body.
                    using var tokenSrc = new CancellationTokenSource(TimeSpan.FromSeconds(10));
                    using HttpResponseMessage response = await HttpClient.GetAsync(firmwareURL, tokenSrc.Token);
                    if (response.IsSuccessStatusCode)
                    {
                        // Creates the parent folders first so File.Create works on a path whose
                        // directories don't exist yet.
                        string ParentDirectory = Directory.GetParent(firmwareStorePath).FullName;
                        Directory.CreateDirectory(ParentDirectory);
                        // The bytes are written to firmwareStorePath before the check because
                        // IsZipValid opens the file from disk; the file stays there even when the
                        // check fails.
                        using (var writer = File.Create(firmwareStorePath))
                        {
                            byte[] fileContents = await response.Content.ReadAsByteArrayAsync();
                            await writer.WriteAsync(fileContents, 0, fileContents.Length);
                        }
                        string receivedFileName = string.Empty;
                        // Surrounding quotes are trimmed so Path.GetExtension sees pkg.zip rather
                        // than "pkg.zip", whose extension would end in a quote and fail the
                        // comparison.
                        receivedFileName = response.Content.Headers.ContentDisposition?.FileName?.Trim('"');
                        if (Path.GetExtension(receivedFileName) == ".zip" && IsZipValid(firmwareStorePath))
                            firmwareFileName = receivedFileName;
                        return firmwareFileName;
                    }
                }
                catch (Exception) { }
            }
            return firmwareFileName;

        }

        /// <summary>
        /// Only InvalidDataException maps to false; other errors, such as a missing file, propagate
        /// to the caller. Reading Entries makes the archive parse its central directory.
        /// </summary>
        public static bool IsZipValid(string path)
        {
            try
            {
                using var zip = ZipFile.OpenRead(path);
                var _ = zip.Entries;
                return true;
            }
            catch (InvalidDataException)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true only if entering the bootloader, connecting to it and transferring every
        /// image all succeed; the outcome is also pushed to UpdateProgress. Firmware is assigned
        /// first because the DFUDevice setter reads it.
        /// </summary>
        public async Task<bool> RunDFU(string firmwarePath)
        {
            bool hasDfuSucceeded = false;
            Firmware = new DFUFirmware(firmwarePath);

            // One minute shared by ConnectToDFUAsync and TransferFilesToDFUAsync. They react to it
            // by returning false or throwing TaskCanceledException, and the catch below reports
            // either case as FailedInProcess.
            using var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromMinutes(1));
            try
            {
				// Each pass of the reconnect loop rescans for this device's key and starts the
				// device up again. The 5-second token is checked only at the top of a pass, so a
				// slow scan or start-up can run past it. On expiry DeviceNotFound is reported and
				// the method returns without calling FinishDFU.
				if (Device.Connection.Status != ConnectionStatus.Connected)
				{
                    using var connectCancellationTkSource = new CancellationTokenSource(5000);		
                    while (Device.Connection.Status != ConnectionStatus.Connected)
                    {
                        if (connectCancellationTkSource.IsCancellationRequested)
                        {
                            UpdateProgress.Update(ProgressTracker.ProgressStatus.Failed, DFUConstants.DFUMessages[DFUConstants.DFUStatus.DeviceNotFound], 0);
                            return false;
                        }
                        UpdateProgress.Update(ProgressTracker.ProgressStatus.Running, DFUConstants.DFUMessages[DFUConstants.DFUStatus.ConnectingToSensor], 0);
                        await App.DeviceScanner.BLEManager.ScanAsyncFor(new DalroVex.Bluetooth.DeviceKeyFilter(App.DeviceScanner.BLEManager, Device.Stem.Key));

                        await Device.StartUpAsync();
                    }
                }
                // Each step runs only if the previous one succeeded.
                bool dfuSucceeded = await ConnectToDFUAsync(cancellationTokenSource.Token);

                if (dfuSucceeded)
                    dfuSucceeded = await TransferFilesToDFUAsync(cancellationTokenSource.Token);

                if (dfuSucceeded)
                {
                    UpdateProgress.Update(ProgressTracker.ProgressStatus.Completed, DFUConstants.DFUMessages[DFUConstants.DFUStatus.UpdateCompleted]);
                    hasDfuSucceeded = true;
                }
                else
                    UpdateProgress.Update(ProgressTracker.ProgressStatus.Failed, DFUConstants.DFUMessages[DFUConstants.DFUStatus.FailedInProcess]);
            }
            catch (TaskCanceledException)
            {
                UpdateProgress.Update(ProgressTracker.ProgressStatus.Failed, DFUConstants.DFUMessages[DFUConstants.DFUStatus.FailedInProcess]);
            }
            // Runs after success, failure and caught cancellation; other exceptions propagate
            // without it.
            FinishDFU();
            return hasDfuSucceeded;
        }

        /// <summary>
        /// Works in two phases. First it writes the enter-bootloader byte to the buttonless
        /// characteristic until the device answers ACKSuccess, polling every 100 ms while the
        /// characteristic is missing. Then it scans with Filter and starts the rebooted device
        /// until the status handler confirms readiness. Cancellation throws TaskCanceledException
        /// in the first phase; in the second it ends the loop, returning the last attempt's result.
        /// </summary>
        private async Task<bool> ConnectToDFUAsync(CancellationToken cancellationToken)
        {
            UpdateProgress.Update(ProgressTracker.ProgressStatus.Running, DFUConstants.DFUMessages[DFUConstants.DFUStatus.EnteringDFU]);

            bool connectionSucceeded = false;
            while (!connectionSucceeded)
            {
                if (cancellationToken.IsCancellationRequested)
                    throw new TaskCanceledException("Entering DFU");

                ButtonlessDFUCharacteristic = Device.GetCharacteristic(DFU_ServiceUuid, DFUBL_CharacteristicUuid);
                if (ButtonlessDFUCharacteristic != null)
                {
                    DFUMessage enterDFUMessage = new DFUMessage();
                    // The handler is attached and notifications started before the write so the
                    // reply can't be missed; both are undone after each attempt so handlers don't
                    // pile up across retries.
                    ButtonlessDFUCharacteristic.Notification += enterDFUMessage.OnMessageReceived;
                    await ButtonlessDFUCharacteristic.StartNotificationIndicate();

                    enterDFUMessage.ByteArray = new byte[] { DFUConstants.EnterBootloader };
                    await enterDFUMessage.SendMessageWithResponse(ButtonlessDFUCharacteristic); 

                    if (enterDFUMessage.Response.Status.Equals(DFUConstants.ACKSuccess))
                        connectionSucceeded = true;

                    ButtonlessDFUCharacteristic.Notification -= enterDFUMessage.OnMessageReceived;
                    await ButtonlessDFUCharacteristic.StopNotification();
                }
                else
                    await Task.Delay(100); 
            }

            UpdateProgress.Update(ProgressTracker.ProgressStatus.Running, DFUConstants.DFUMessages[DFUConstants.DFUStatus.ConnectingDFU]);

            // Each discovered device replaces DFUDevice, which also rebuilds FileTransferClient,
            // so if the scan reports several devices the last one wins.
            EventHandler<DeviceStemArgs> onDiscoveredDevice = (object sender, DeviceStemArgs e) => DFUDevice = App.DeviceScanner.BLEManager.GetBleDevice(e.Stem);
            Filter.DiscoveredDevice += onDiscoveredDevice;
            await App.DeviceScanner.BLEManager.ScanAsyncFor(Filter);
            Filter.DiscoveredDevice -= onDiscoveredDevice;

            if (DFUDevice == null)
                return false;

            // Subscribed before StartUpAsync so the Connected transition reaches the handler;
            // FinishDFU removes it.
            DFUDevice.Connection.StatusChanged += OnDfuConnectionStatusChanged;

            bool connectedSuccessfully = false;
            do
            {
                // A fresh completion source is needed per attempt because the previous one has
                // already completed; a false result starts another attempt until the token is
                // cancelled.
                DFUConnectedSuccessfully = new TCS<bool>("DFUConnect", false, 8000);
                await DFUDevice.StartUpAsync();

                connectedSuccessfully = await DFUConnectedSuccessfully.Task;
            } while (!cancellationToken.IsCancellationRequested && !connectedSuccessfully);

            return connectedSuccessfully;
        }

        /// <summary>
        /// This async void handler acts only on Connected. It retries InitClient every 100 ms until
        /// both transfer characteristics are found, and gives up if the link drops or the current
        /// completion source has already finished. Only after InitClient succeeds does it signal
        /// success to ConnectToDFUAsync.
        /// </summary>
        private async void OnDfuConnectionStatusChanged(object sender, EventArgs e)
        {
            if (DFUDevice.Connection.Status == ConnectionStatus.Connected)
            {
                while (!await FileTransferClient.InitClient())
                {
                    if (DFUDevice.Connection.Status != ConnectionStatus.Connected || (DFUConnectedSuccessfully != null && DFUConnectedSuccessfully.Task.IsCompleted))
                        return;
                    await Task.Delay(100);
                }
                if (DFUConnectedSuccessfully != null && !DFUConnectedSuccessfully.Task.IsCompleted) 
                    DFUConnectedSuccessfully?.TrySetResult(true);
            }
        }

        /// <summary>
        /// Sends DataFile (typed Unknown, so it goes as a Command object), then the SoftDevice,
        /// bootloader and application files, in that order; &amp;&amp; stops at the first false.
        /// Null files are skipped inside TransferToDevice, and notifications are stopped only after
        /// all four transfers pass.
        /// </summary>
        private async Task<bool> TransferFilesToDFUAsync(CancellationToken cancellationToken)
        {
            if (await FileTransferClient.TransferToDevice(Firmware.DataFile, DFUConstants.FirmwareType.Unknown, cancellationToken) &&
           await FileTransferClient.TransferToDevice(Firmware.SoftDeviceFile, DFUConstants.FirmwareType.Softdevice, cancellationToken) &&
           await FileTransferClient.TransferToDevice(Firmware.BootloaderFile, DFUConstants.FirmwareType.Bootloader, cancellationToken) &&
           await FileTransferClient.TransferToDevice(Firmware.AppFile, DFUConstants.FirmwareType.Application, cancellationToken))
            {
                await FileTransferClient.StopClient();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Detaching the handler keeps a later run from receiving this device's status events
        /// twice.
        /// </summary>
        private void FinishDFU()
        {
            if (DFUDevice != null)
            {
                DFUDevice.Connection.StatusChanged -= OnDfuConnectionStatusChanged;
                DFUDevice.ShutDown();
            }

        }
    }
}
