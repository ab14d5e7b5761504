/*
 * Connects the offline QE2008-W from the device list and checks that the IPC controller offers
 * GetClampingMeasurements only while the device is active. The reply carries a JSON string with
 * one entry per sensor and tie bar. Disconnecting removes the action, and reconnecting the same
 * list item brings it back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Quavatia.IPC;
using Quavatia.ViewModels;
using Quavatia.Views;
using Xunit;

namespace Quavatia.Tests.IPC
{
    [Collection("App")]
    public class QE2008WStateTests
    {
        readonly ScanListViewModel list;

        public QE2008WStateTests(AppFixture fixture)
        {
            // The device list's view model, which holds the offline devices and the scanning flag.
            list = (ScanListViewModel)fixture.DeviceList.BindingContext;
        }

        static Task<IPCMessage> Request(string action) =>
            Controller.ProcessIncomeRequests(new Dictionary<string, object> { { "ACTION", action }, { "IPC Version", "1.0" } });

        [Fact]
        public async Task ConnectedFakeQE2008WAnswersWithItsLiveClampingValuesUntilDisconnected()
        {
            var qe2 = list.OfflineQE2008W;
            // Toggle waits for the state change before the IPC request is sent.
            await AppFixture.Toggle(qe2, ActivityState.Active);
            await Task.Delay(500);   // the fake replays a value every 100 ms

            var reply = await Request("GetClampingMeasurements");

            Assert.Equal(IPCStatus.OK, reply.Status);
            // The status arrives as a JSON string inside the message and is parsed with
            // Newtonsoft's JObject.
            var status = JObject.Parse((string)reply.Message["ClampingMeasurementsStatus"]);
            Assert.Equal(8, status["Sensors"].Count());
            Assert.All(status["Sensors"], sensor =>
            {
                Assert.Equal("Connected", (string)sensor["Status"]);
                // Each value must parse as a number in the current culture, the culture it is
                // formatted in.
                Assert.True(double.TryParse((string)sensor["Value"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out _));
            });
            // Four tie bars are reported next to the eight sensors.
            Assert.Equal(4, status["TieBars"].Count());

            await AppFixture.Toggle(qe2, ActivityState.Inactive);
            var actions = (string)(await Controller.ProcessIncomeRequests(new Dictionary<string, object> { { "ACTION", "GetActions" } })).Message["Actions"];
            Assert.Contains("Action: ScanForDevices", actions);
            // After disconnecting, the device's action must be gone from the list.
            Assert.DoesNotContain("GetClampingMeasurements", actions);
            // This starts a real scan, which is why the test waits for it to end before finishing.
            Assert.Equal(IPCStatus.OK, (await Request("ScanForDevices")).Status);

            await AppFixture.Toggle(qe2, ActivityState.Active);   // the same list item: its menu is not built again
            Assert.Equal(IPCStatus.OK, (await Request("GetClampingMeasurements")).Status);
            await AppFixture.Toggle(qe2, ActivityState.Inactive);
            // Waits up to 20 s so the scan does not run into the next test.
            await AppFixture.Until(() => !list.IsScanning, 20);   // the scan asked for lasts 15 s
        }
    }
}
