/*
 * Puts a fake QE2008-W set into the fake Bluetooth radio, starts a scan over IPC and reads back
 * the list of found devices. The peripheral is removed in finally so later scans do not see it.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Android.Bluetooth;
using Quavatia.Devices;
using Quavatia.IPC;
using Xunit;

namespace Quavatia.Tests.IPC
{
    [Collection("App")]
    public class ScanTests
    {
        public ScanTests(AppFixture fixture)
        {
        }

        static Task<IPCMessage> Request(string action) =>
            Controller.ProcessIncomeRequests(new Dictionary<string, object> { { "ACTION", action }, { "IPC Version", "1.0" } });

        [Fact]
        public async Task ScanListsTheQE2008WSetInRange()
        {
            // A fake peripheral with a name and a MAC-style address.
            var sensor = new Peripheral("QE2008-W Set", "C0:FF:EE:00:00:31");
            // The advertised payload is the ASCII text of QE2008WBuilder.DeviceModelID followed by
            // the network key, which the list is expected to show.
            sensor.SetManufacturerData(0x0BE8, Encoding.ASCII.GetBytes(QE2008WBuilder.DeviceModelID + "NETWORK001"));
            // Added to the fake radio before the scan starts, so the scan can find it.
            BluetoothRadio.Add(sensor);
            try
            {
                Assert.Equal(IPCStatus.OK, (await Request("ScanForDevices")).Status);
                await Task.Delay(16000);   // the scan lasts 15 s

                var devices = (string)(await Request("GetListOfDevices")).Message["FoundDevices"];

                // The first found device is printed with index 0.
                Assert.StartsWith("[0] ", devices);
                Assert.Contains("Network Key: NETWORK001", devices);
            }
            finally
            {
                // Removed by address even if an assertion fails.
                BluetoothRadio.Remove(sensor.Address);
            }
        }
    }
}
