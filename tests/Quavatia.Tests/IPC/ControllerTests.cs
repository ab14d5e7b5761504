/*
 * Sends IPC requests straight to Controller.ProcessIncomeRequests as dictionaries with ACTION,
 * "IPC Version" and PARAMETERS keys. The tests check the reply status and the named entries of its
 * Message dictionary.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Quavatia.IPC;
using Xamarin.Forms;
using Xunit;

namespace Quavatia.Tests.IPC
{
    [Collection("App")]
    public class ControllerTests
    {
        /// <summary>
        /// The fixture is taken only so that xUnit builds the shared app before these tests run; it
        /// is not kept.
        /// </summary>
        public ControllerTests(AppFixture fixture)
        {
        }

        /// <summary>
        /// Parameters are passed as strings, such as "7" or "true", which the controller has to
        /// parse.
        /// </summary>
        static Task<IPCMessage> Request(string action, object parameters = null) =>
            Controller.ProcessIncomeRequests(new Dictionary<string, object>
            {
                { "ACTION", action }, { "IPC Version", "1.0" }, { "PARAMETERS", parameters }
            });

        [Fact]
        public async Task GetActionsListsTheStartedAppsActions()
        {
            // Sent with ACTION alone and no version, which is still expected to be answered with
            // OK.
            var reply = await Controller.ProcessIncomeRequests(new Dictionary<string, object> { { "ACTION", "GetActions" } });

            Assert.Equal(IPCStatus.OK, reply.Status);
            var actions = (string)reply.Message["Actions"];
            // Only these four names are required; the list may hold more.
            foreach (var name in new[] { "ScanForDevices", "GetListOfDevices", "ConnectTo", "SetLengthsInInches" })
                Assert.Contains("Action: " + name, actions);
        }

        [Fact]
        public async Task UnknownActionIsNotFound()
        {
            Assert.Equal(IPCStatus.MethodNotFound, (await Request("Levitate")).Status);
        }

        [Fact]
        public async Task ConnectToAnIndexPastTheListIsABadRequest()
        {
            // Index 7 is expected to lie past the end of the found-devices list, which gives
            // BadRequest instead of a connection attempt.
            var reply = await Request("ConnectTo", "7");

            Assert.Equal(IPCStatus.BadRequest, reply.Status);
            Assert.Contains("bigger than the length", (string)reply.Message["Error Description"]);
        }

        [Fact]
        public async Task LengthsInInchesAreSetAndKeptInTheAppsProperties()
        {
            var reply = await Request("SetLengthsInInches", "true");

            Assert.Equal("Inches", reply.Message["Length Unit"]);
            // The choice is stored as a bool under "UsesInches" in the app's properties, so it
            // persists beyond the request.
            Assert.Equal(true, Application.Current.Properties["UsesInches"]);

            // "maybe" does not parse as a boolean, so the request is rejected.
            Assert.Equal(IPCStatus.BadRequest, (await Request("SetLengthsInInches", "maybe")).Status);
            // The test ends by switching back to millimetres, leaving later tests in the default
            // unit.
            Assert.Equal("Millimeters", (await Request("SetLengthsInInches", "false")).Message["Length Unit"]);
        }
    }
}
