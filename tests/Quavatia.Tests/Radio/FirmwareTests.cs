/*
 * Tests the QE2008-W firmware update path end to end on this machine. An HttpListener on a free
 * loopback port serves the same zip DFU package for every request, and QE2008WBuilder.FirmwareURL
 * points at it until Dispose restores it. The fake sensor and bootloader peripherals swap places
 * on the simulated radio: a buttonless DFU write turns the sensor into the bootloader, and
 * executing the image object turns it back. The bootloader handler records what each object type
 * received, so the flash test can compare it byte for byte with the package.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Android.Bluetooth;
using Force.Crc32;
using Quavatia.Devices;
using Quavatia.Models.Devices;
using Quavatia.Util;
using Quavatia.ViewModels;
using Xunit;
using static Quavatia.Tests.AppFixture;
using static Quavatia.Tests.Radio.Sensors;

namespace Quavatia.Tests.Radio
{
    /// <summary>The QE2008-W firmware, downloaded from a server on this machine when a sensor connects, and flashed to
    /// the sensor's bootloader over Secure DFU (the test answers for the sensor and its bootloader).</summary>
    [Collection("App")]
    public class FirmwareTests : IDisposable
    {
        static readonly byte[] Application = Encoding.ASCII.GetBytes("application image");
        static readonly byte[] InitPacket = Encoding.ASCII.GetBytes("init packet");

        readonly Peripheral sensor = QE2008W("1.1", "C0:FF:EE:00:50:01");
        readonly Peripheral bootloader = Bootloader("C0:FF:EE:00:50:02");
        /// <summary>What the bootloader's packet characteristic received, by object type (1 init packet, 2 image).</summary>
        readonly Dictionary<byte, List<byte>> received = new Dictionary<byte, List<byte>> { [1] = new List<byte>(), [2] = new List<byte>() };
        /// <summary>
        /// Object type of the last Create or Select command; packets that arrive afterwards are
        /// filed under it.
        /// </summary>
        byte objectType;
        readonly HttpListener server = new HttpListener();
        /// <summary>
        /// The URL in use before the test, put back in Dispose.
        /// </summary>
        readonly string setting = QE2008WBuilder.FirmwareURL;
        readonly AppFixture fixture;

        public FirmwareTests(AppFixture fixture)
        {
            this.fixture = fixture;
            // Port 0 lets the system pick a free port; the TcpListener is stopped so that
            // HttpListener can bind the same port number.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            var address = $"http://localhost:{((IPEndPoint)port.LocalEndpoint).Port}/";
            port.Stop();
            server.Prefixes.Add(address);
            server.Start();
            // Runs in the background until the listener stops.
            _ = Serve();
            QE2008WBuilder.FirmwareURL = address + "download?product=QE2008W";
            BluetoothRadio.Add(sensor);
            sensor.CharacteristicWritten += EnterBootloader;
            bootloader.CharacteristicWritten += AnswerControlPoint;
        }

        public void Dispose()
        {
            BluetoothRadio.Remove(sensor.Address);
            BluetoothRadio.Remove(bootloader.Address);
            QE2008WBuilder.FirmwareURL = setting;
            // Stopping makes GetContextAsync throw, which ends Serve.
            server.Stop();
        }

        /// <summary>Answers every request with a DFU package: its manifest, the application and its init packet.</summary>
        async Task Serve()
        {
            var zip = new MemoryStream();
            // leaveOpen keeps the MemoryStream usable, and disposing the archive writes the zip's
            // central directory before ToArray reads it.
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                void Add(string name, byte[] content)
                {
                    using var entry = archive.CreateEntry(name).Open();
                    entry.Write(content, 0, content.Length);
                }
                // The manifest names the two entries added next, so their file names must match
                // it.
                Add("manifest.json", Encoding.ASCII.GetBytes("{\"manifest\":{\"application\":{\"bin_file\":\"qe2008w.bin\",\"dat_file\":\"qe2008w.dat\"}}}"));
                Add("qe2008w.bin", Application);
                Add("qe2008w.dat", InitPacket);
            }
            while (server.IsListening)
            {
                HttpListenerContext context;
                try { context = await server.GetContextAsync(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                context.Response.AddHeader("Content-Disposition", "attachment; filename=\"QE2008W_1.3.0.zip\"");
                // The same package goes out for every request, whatever the path or query.
                context.Response.OutputStream.Write(zip.ToArray());
                context.Response.Close();
            }
        }

        /// <summary>The buttonless DFU command: the sensor acknowledges it and restarts as its bootloader.</summary>
        void EnterBootloader(Guid service, Guid characteristic, byte[] value)
        {
            if (characteristic != DfuButtonless || value[0] != 0x01)
                return;
            // Buttonless response: response code 0x20, the request's opcode 0x01 and result 0x01
            // success, sent before the sensor leaves the radio.
            sensor.SetValue(Dfu, DfuButtonless, new byte[] { 0x20, 0x01, 0x01 });
            BluetoothRadio.Remove(sensor.Address);
            BluetoothRadio.Add(bootloader);
        }

        /// <summary>The bootloader's Secure DFU: packets are kept by object type; each control point command is
        /// answered with success (select: the maximum object size, then the offset and CRC32 of what the type received,
        /// as the checksum command); executing the application restarts it as the sensor.</summary>
        void AnswerControlPoint(Guid service, Guid characteristic, byte[] value)
        {
            if (characteristic == DfuPacket)
            {
                received[objectType].AddRange(value);
                return;
            }
            // Reply layout: 0x60 response code, the request's opcode, 0x01 result, then any fields
            // added below.
            var answer = new List<byte> { 0x60, value[0], 0x01 };
            // Create (0x01) and Select (0x06) carry the object type in their second byte.
            if (value[0] == 0x01 || value[0] == 0x06)
                objectType = value[1];
            if (value[0] == 0x06)
                answer.AddRange(BitConverter.GetBytes(4096));
            // Offset and CRC32 of everything received for the type: after the 11-byte init packet,
            // offset 11 and the CRC of those bytes.
            if (value[0] == 0x03 || value[0] == 0x06)
                answer.AddRange(BitConverter.GetBytes(received[objectType].Count).Concat(BitConverter.GetBytes(Crc32Algorithm.Compute(received[objectType].ToArray()))));
            bootloader.SetValue(Dfu, DfuControlPoint, answer.ToArray());
            // Executing the image, not the init packet, ends the update.
            if (value[0] == 0x04 && objectType == 2)
            {
                BluetoothRadio.Remove(bootloader.Address);
                BluetoothRadio.Add(sensor);
            }
        }

        [Fact]
        public async Task ConnectingFetchesTheNewerFirmwareAndItsManifestNamesTheFilesToFlash()
        {
            var item = await ConnectStandAlone(fixture, sensor);
            var client = (QEStandAloneClient)item.DeviceModel.DeviceClient;
            try
            {
                // Connecting has already fetched the package and marked the firmware as outdated.
                Assert.False(client.ConfigViewModel.IsFirmwareUptoDate);
                Assert.True(client.ConfigViewModel.FlashFirmwareCommand.CanExecute(null));

                // Reads the package cached during connection.
                var firmware = new DFUFirmware(client.FirmwareCachePath);

                // The application image and its init packet.
                Assert.Equal(2, firmware.AmountOfFilesToUpdate);
                Assert.Equal(Application, firmware.AppFile);
                Assert.Equal(InitPacket, firmware.DataFile);
            }
            finally
            {
                await item.DeactivateAsync();
            }
        }

        [Fact]
        public async Task FlashingTheFirmwareSendsTheInitPacketAndTheApplicationToTheBootloader()
        {
            var item = await ConnectStandAlone(fixture, sensor);
            var settings = ((QEStandAloneClient)item.DeviceModel.DeviceClient).ConfigViewModel;
            var statuses = new List<ProgressTracker.ProgressStatus>();
            // Records each Status change, in order.
            settings.FirmwareUpdateResult.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(ProgressTracker.Status))
                    statuses.Add(settings.FirmwareUpdateResult.Status);
            };
            try
            {
                settings.FlashFirmwareCommand.Execute(null);

                // Flashing runs until the settings report that they are not busy.
                await Until(() => !settings.IsBusy, 70);
                // Exact bytes per object type: the init packet as type 1 and the image as type 2.
                Assert.Equal(InitPacket, received[1]);
                Assert.Equal(Application, received[2]);
                // Status passes through Running and Completed, then returns to Standby.
                Assert.Equal(new[] { ProgressTracker.ProgressStatus.Running, ProgressTracker.ProgressStatus.Completed, ProgressTracker.ProgressStatus.Standby }, statuses);
                Assert.Equal(DFUConstants.DFUMessages[DFUConstants.DFUStatus.FWUptoDate], settings.FirmwareUpdateResult.ProgressMessage);
            }
            finally
            {
                await item.DeactivateAsync();
            }
        }
    }
}
