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
            list = (ScanListViewModel)fixture.DeviceList.BindingContext;
        }

        static Task<IPCMessage> GetClampingMeasurements() =>
            Controller.ProcessIncomeRequests(new Dictionary<string, object> { { "ACTION", "GetClampingMeasurements" }, { "IPC Version", "1.0" } });

        [Fact]
        public async Task ConnectedFakeQE2008WAnswersWithItsLiveClampingValues()
        {
            var qe2 = list.OfflineQE2008W;
            await qe2.ActivateAsync();
            try
            {
                await Task.Delay(500);   // the fake replays a value every 100 ms

                var reply = await GetClampingMeasurements();

                Assert.Equal(IPCStatus.OK, reply.Status);
                var status = JObject.Parse((string)reply.Message["ClampingMeasurementsStatus"]);
                Assert.Equal(8, status["Sensors"].Count());
                Assert.All(status["Sensors"], sensor =>
                {
                    Assert.Equal("Connected", (string)sensor["Status"]);
                    Assert.True(double.TryParse((string)sensor["Value"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out _));
                });
                Assert.Equal(4, status["TieBars"].Count());

                await qe2.DeactivateAsync();
                Assert.Equal(IPCStatus.Conflict, (await GetClampingMeasurements()).Status);
            }
            finally
            {
                Controller.Pop();   // the app leaves the set's state pushed after a disconnect
            }
        }
    }
}
