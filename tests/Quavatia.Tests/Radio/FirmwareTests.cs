using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Android.Bluetooth;
using Quavatia.Devices;
using Quavatia.Models.Devices;
using Quavatia.Util;
using Quavatia.ViewModels;
using Xunit;
using static Quavatia.Tests.Radio.Sensors;

namespace Quavatia.Tests.Radio
{
    /// <summary>The QE2008-W firmware, downloaded from a server on this machine when a sensor connects.</summary>
    [Collection("App")]
    public class FirmwareTests : IDisposable
    {
        static readonly byte[] Application = Encoding.ASCII.GetBytes("application image");
        static readonly byte[] InitPacket = Encoding.ASCII.GetBytes("init packet");

        readonly Peripheral sensor = QE2008W("1.1", "C0:FF:EE:00:50:01");
        readonly HttpListener server = new HttpListener();
        readonly string setting = QE2008WBuilder.FirmwareURL;

        public FirmwareTests(AppFixture fixture)
        {
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            var address = $"http://localhost:{((IPEndPoint)port.LocalEndpoint).Port}/";
            port.Stop();
            server.Prefixes.Add(address);
            server.Start();
            _ = Serve();
            QE2008WBuilder.FirmwareURL = address + "download?product=QE2008W";
            BluetoothRadio.Add(sensor);
        }

        public void Dispose()
        {
            BluetoothRadio.Remove(sensor.Address);
            QE2008WBuilder.FirmwareURL = setting;
            server.Stop();
        }

        /// <summary>Answers every request with a DFU package: its manifest, the application and its init packet.</summary>
        async Task Serve()
        {
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                void Add(string name, byte[] content)
                {
                    using var entry = archive.CreateEntry(name).Open();
                    entry.Write(content, 0, content.Length);
                }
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
                context.Response.OutputStream.Write(zip.ToArray());
                context.Response.Close();
            }
        }

        [Fact]
        public async Task ConnectingFetchesTheNewerFirmwareAndItsManifestNamesTheFilesToFlash()
        {
            var factory = QE2008WBuilder.Factory;
            var found = new TaskCompletionSource<IDeviceViewModel>();
            factory.DiscoveredDevice += (sender, device) => found.TrySetResult(device);
            await App.DeviceScanner.BLEManager.ScanAsyncFor(factory.Filter, 5000);
            var item = new DeviceListItemViewModelBase(((MultiDeviceViewModelBase)await found.Task.WaitAsync(TimeSpan.FromSeconds(5))).StandaloneDevice);
            await item.ActivateAsync();
            var client = (QEStandAloneClient)item.DeviceModel.DeviceClient;
            try
            {
                Assert.False(client.ConfigViewModel.IsFirmwareUptoDate);
                Assert.True(client.ConfigViewModel.FlashFirmwareCommand.CanExecute(null));

                var firmware = new DFUFirmware(client.FirmwareCachePath);

                Assert.Equal(2, firmware.AmountOfFilesToUpdate);
                Assert.Equal(Application, firmware.AppFile);
                Assert.Equal(InitPacket, firmware.DataFile);
            }
            finally
            {
                await item.DeactivateAsync();
            }
        }
    }
}
