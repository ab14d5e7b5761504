/*
 * Runs a virgin QE2008-W through AddSensorToMultiDevicePopupViewModel. In the first test it is
 * assigned position 2.1 in network NETWORK009, then reset back to virgin through its stand-alone
 * settings. In the second it drops off the radio before being added, which must leave nothing
 * assigned and ask to try again. The tests read the sensor's characteristics directly as ASCII to
 * see what the app wrote.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Bluetooth;
using Quavatia.Devices;
using Quavatia.Models.Devices;
using Quavatia.ViewModels;
using Xunit;
using static Quavatia.Tests.AppFixture;
using static Quavatia.Tests.Radio.Sensors;

namespace Quavatia.Tests.Radio
{
    /// <summary>Adding a new (virgin) QE2008-W to a network and removing it again.</summary>
    [Collection("App")]
    public class NetworkTests : IDisposable
    {
        readonly Peripheral sensor = QE2008W(QE2008WBuilder.VirginDeviceIdentifier, "C0:FF:EE:00:30:01", network: "0000000000");

        public NetworkTests(AppFixture fixture) => BluetoothRadio.Add(sensor);

        public void Dispose() => BluetoothRadio.Remove(sensor.Address);

        /// <summary>
        /// Decodes the whole value as ASCII, so any trailing zero bytes would become part of the
        /// string and fail the equality checks.
        /// </summary>
        string Value(Guid service, int index) => Encoding.ASCII.GetString(sensor.GetValue(service, At(service, index)));

        async Task<MultiDeviceViewModelBase> DiscoverVirgin()
        {
            var factory = QE2008WBuilder.Factory;
            var found = new TaskCompletionSource<IDeviceViewModel>();
            factory.DiscoveredDevice += (sender, device) => found.TrySetResult(device);
            await App.DeviceScanner.BLEManager.ScanAsyncFor(factory.Filter, 5000);
            return (MultiDeviceViewModelBase)await found.Task.WaitAsync(TimeSpan.FromSeconds(5));
        }

        [Fact]
        public async Task JoiningWritesTheNetworkIdAndPositionAndLeavingWritesTheVirginName()
        {
            var virgin = await DiscoverVirgin();
            Assert.False(virgin.BelongsToANetwork);

            // Network id, the single candidate and the two positions offered.
            var popup = new AddSensorToMultiDevicePopupViewModel("NETWORK009", new[] { virgin }, new[] { "1.1", "2.1" });
            popup.LoopThroughUnassignedDevicesCommand.Execute(null);
            // The loop command has picked a candidate once the popup is idle and has one set.
            await Until(() => !popup.IsBusy && popup.UnassignedDeviceCandidate != null, 10);
            popup.SelectedNewPosition.Value = "2.1";
            popup.AddToNetworkCommand.Execute(null);
            await Until(() => popup.AssignedDevices.Contains(virgin), 10);

            // Joining writes the network id to both the config and the aggregator services.
            Assert.Equal("NETWORK009", Value(Config, 4));
            Assert.Equal("NETWORK009", Value(Aggregator, 4));
            Assert.Equal("2.1", Value(Config, 2));

            // Leaving goes through the stand-alone client: it is started, the reset is confirmed
            // with Yes, and it shuts down once the position is the virgin name again.
            await virgin.StandaloneDevice.StartUpAsync();
            var settings = ((QEStandAloneClient)virgin.StandaloneDevice.DeviceClient).ConfigViewModel;
            settings.NetResetDialogPopup.YesCommand.Execute(null);
            await Until(() => Value(Config, 2) == QE2008WBuilder.VirginDeviceIdentifier, 10);
            await virgin.StandaloneDevice.ShutDownAsync();
        }
    
        [Fact]
        public async Task JoiningASensorThatWentOutOfRangeFailsAndAsksToTryAgain()
        {
            var virgin = await DiscoverVirgin();
            var popup = new AddSensorToMultiDevicePopupViewModel("NETWORK009", new[] { virgin }, new[] { "1.1", "2.1" });
            popup.LoopThroughUnassignedDevicesCommand.Execute(null);
            await Until(() => !popup.IsBusy && popup.UnassignedDeviceCandidate != null, 10);

            // Taken off the radio after it became the candidate, so adding targets a device that
            // is gone.
            BluetoothRadio.Remove(sensor.Address);
            // Waits for the client to see the loss before trying to add.
            await Until(() => virgin.StandaloneDevice.DeviceClient.Connection.Status == global::DalroVex.ConnectionStatus.Offline, 10);
            popup.SelectedNewPosition.Value = "2.1";
            popup.AddToNetworkCommand.Execute(null);
            await Until(() => !popup.IsBusy, 30);

            Assert.Empty(popup.AssignedDevices);
            Assert.Equal(Resx.AppResources.SomethingWentWrongAlarm + ". " + Resx.AppResources.TryAgainQuestion, popup.DialogViewModel.MessageText);
        }
    }
}
