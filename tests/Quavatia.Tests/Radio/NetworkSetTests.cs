/*
 * Connects a QE2008-W set whose aggregating master exposes two sensor positions. It checks that
 * activation brings the set online and that strain floats written to the master reach the client's
 * sensor models. The constructor prepares the master's config, aggregator and transfer
 * characteristics, and a write handler answers the aggregator's read-all command.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Bluetooth;
using Quavatia.Devices;
using Quavatia.Models;
using Quavatia.Models.Devices;
using Quavatia.Models.Devices.BLEClients;
using Quavatia.ViewModels;
using Xamarin.Forms;
using Xunit;
using static Quavatia.Tests.Radio.Sensors;

namespace Quavatia.Tests.Radio
{
    /// <summary>A QE2008-W set connected through its aggregating sensor, streaming the strain of its sensors.</summary>
    [Collection("App")]
    public class NetworkSetTests : IDisposable
    {
        static readonly Guid Transfer = Guid.Parse("fb431400-6939-43cd-b0ea-82c8fdab7994");

        readonly Peripheral master = QE2008W("1.1", "C0:FF:EE:00:60:01", network: "NETWORK060");

        public NetworkSetTests(AppFixture fixture)
        {
            master.AddCharacteristic(Aggregator, At(Aggregator, 5), new byte[] { 1, 1, 0, 0, 0, 0, 0, 0 });
            // Two null-terminated ASCII positions, "1.1" and "1.2", which the client reads back as
            // the devices' names.
            master.AddCharacteristic(Config, At(Config, 2), new byte[] { (byte)'1', (byte)'.', (byte)'1', 0, (byte)'1', (byte)'.', (byte)'2', 0 }, false);
            for (int i = 1; i <= 4; i++)
                master.AddCharacteristic(Transfer, At(Transfer, i), new byte[0], i >= 3);
            // The aggregator answers the read-all command once it has gathered its sensors' values.
            master.CharacteristicWritten += (service, characteristic, value) =>
            {
                // Only the exact bytes 0x00, 0xFF trigger the reply; other writes go unanswered.
                if (characteristic == At(Config, 15) && value.SequenceEqual(new byte[] { 0x00, 0xFF }))
                    master.SetValue(Config, At(Config, 15), new byte[] { 0x00, 0xFE });
            };
            BluetoothRadio.Add(master);
        }

        public void Dispose() => BluetoothRadio.Remove(master.Address);

        [Fact]
        public async Task ConnectedSetGoesOnlineAndSendsItsSensorsStrain()
        {
            var factory = QE2008WBuilder.Factory;
            var found = new TaskCompletionSource<IDeviceViewModel>();
            factory.DiscoveredDevice += (sender, device) => found.TrySetResult(device);
            await App.DeviceScanner.BLEManager.ScanAsyncFor(factory.Filter, 5000);
            // TrySetResult keeps the first discovered device, and WaitAsync throws after 5 seconds
            // if there is none.
            var set = (MultiDeviceViewModelBase)await found.Task.WaitAsync(TimeSpan.FromSeconds(5));
            var item = new DeviceListItemViewModelBase(set);
            var strain = new TaskCompletionSource<bool>();
            // Completes on the first strain update message that any device client sends.
            MessagingCenter.Subscribe<DeviceClientBase, MeasurementArgs>(this, "OnStrainValuesUpdated", (s, args) => strain.TrySetResult(true));
            try
            {
                await item.ActivateAsync();

                // Activation returns with the item already active and the set online.
                Assert.Equal(ActivityState.Active, item.State);
                Assert.Equal(NetworkConnectionStatus.Online, set.NetworkConnectionStatus);
                var client = (BLEQEAggregatorClient)set.DeviceClient;
                Assert.Equal(new[] { "1.1", "1.2" }, client.SystemInfo.DevicesInfo.Select(info => info.Name.Value).ToArray());

                // Two floats, 12.5 for the first sensor and -3.5 for the second, in that order.
                master.SetValue(Strain, At(Strain, 2), Floats(12.5f, -3.5f));

                await strain.Task.WaitAsync(TimeSpan.FromSeconds(5));
                var sensors = client.GetSensorsModels().ToList();
                // Ticks must match to 3 decimal places.
                Assert.Equal(12.5, sensors[0].Measurements.First(m => m.Type == MeasurementType.Strain).Ticks, 3);
                Assert.Equal(-3.5, sensors[1].Measurements.First(m => m.Type == MeasurementType.Strain).Ticks, 3);
            }
            finally
            {
                // Unsubscribed before deactivation, also when an assertion has failed.
                MessagingCenter.Unsubscribe<DeviceClientBase, MeasurementArgs>(this, "OnStrainValuesUpdated");
                await item.DeactivateAsync();
            }
        }
    }
}
