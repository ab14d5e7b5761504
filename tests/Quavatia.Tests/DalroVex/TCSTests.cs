/*
 * Checks TCS<T>. When its timeout passes without a result, its task ends with the given default
 * value and an Analytics "Task Timed Out" event is tracked with its name, type and time. A result
 * set in time leaves no such event. Each test looks for its event by its own Name property,
 * because Analytics.TrackedEvents is shared.
 */
using System.Linq;
using System.Threading.Tasks;
using DalroVex;
using Microsoft.AppCenter.Analytics;
using Xunit;

namespace Quavatia.Tests.DalroVex
{
    public class TCSTests
    {
        [Fact]
        public async Task TimeOutEndsWithDefaultValueAndIsReported()
        {
            // The arguments are a name, the default value 42 and a timeout of 50, which the report
            // shows as "50 ms".
            var tcs = new TCS<int>("Read Battery Level", 42, timeout: 50);

            Assert.Equal(42, await tcs.Task.WaitAsync(System.TimeSpan.FromSeconds(5)));

            // The event may be tracked after the task has completed, so WaitFor polls for it.
            var reported = await WaitFor(() => Analytics.TrackedEvents.LastOrDefault(e =>
                e.Name == "Task Timed Out" && e.Properties["Name"] == "Read Battery Level"));
            Assert.Equal("Int32", reported.Properties["Type"]);
            Assert.Equal("50 ms", reported.Properties["Time"]);
        }

        [Fact]
        public async Task AnswerInTimeIsNotReportedAsTimeOut()
        {
            var tcs = new TCS<int>("Read Firmware Version", 0, timeout: 50);
            tcs.SetResult(7);

            // Waiting 300 ms, six times the timeout, gives a timer that kept running the chance to
            // report.
            await Task.Delay(300);
            Assert.DoesNotContain(Analytics.TrackedEvents, e => e.Name == "Task Timed Out" && e.Properties["Name"] == "Read Firmware Version");
        }

        static async Task<(string Name, System.Collections.Generic.IDictionary<string, string> Properties)> WaitFor(
            System.Func<(string Name, System.Collections.Generic.IDictionary<string, string> Properties)> find)
        {
            // Polls up to 100 times at 20 ms, about two seconds, and stops as soon as find returns
            // an entry; the default tuple from LastOrDefault has a null Name.
            for (var i = 0; i < 100 && find().Name == null; i++) await Task.Delay(20);
            return find();
        }
    }
}
