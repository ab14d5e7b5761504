/*
 * Switches the device list to offline mode and checks that the title changes and that the two
 * simulated sets follow whatever the scan had already listed.
 */
using System.Linq;
using Quavatia.ViewModels;
using Quavatia.Views;
using Xamarin.Forms;
using Xunit;

namespace Quavatia.Tests.Views
{
    [Collection("App")]
    public class DeviceListTests
    {
        readonly AppFixture fixture;

        public DeviceListTests(AppFixture fixture) => this.fixture = fixture;

        [Fact]
        public void OfflineModeListsTheFakeDevices()
        {
            var widget = fixture.DeviceList;
            var list = (ScanListViewModel)widget.BindingContext;
            var title = widget.FindByName<Label>("Title");
            Assert.Equal("Devices", title.Text);
            // Counted first, so the later assertion checks only the items the toggle appends.
            int scanned = list.DisplayItems.Count;

            list.OfflineModeToggleCommand.Execute(null);

            Assert.Equal("Simulated devices", title.Text);
            // The order is part of the check: QE1008-W comes before QE2008-W.
            Assert.Equal(new[] { "QE1008-W Set", "QE2008-W Set" }, list.DisplayItems.Skip(scanned).Select(item => item.Name.Value).ToArray());
        }
    }
}
