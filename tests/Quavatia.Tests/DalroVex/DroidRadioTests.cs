/*
 * Exercises DalroVex.Droid's BLEManager against peripherals registered on the static
 * BluetoothRadio: scanning with filters, reading advertisement info, and connecting to read, write
 * and receive notifications. xUnit makes a new instance for each test, so the constructor adds two
 * peripherals and Dispose removes them by address. The class sits in its own Radio collection.
 * Discover hooks a filter's DiscoveredDevice event to a list and returns that list once a scan
 * with a 3000 limit ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Bluetooth;
using DalroVex;
using DalroVex.Bluetooth;
using DalroVex.Droid;
using Xunit;

namespace Quavatia.Tests.DalroVex
{
    /// <summary>DalroVex on Android Bluetooth (DalroVex.Droid), over the stand-in's in-memory radio.</summary>
    [Collection("Radio")]
    public class DroidRadioTests : IDisposable
    {
        static readonly Guid Service = Guid.Parse("889d1400-0000-1000-8000-00805f9b34fb");
        static readonly Guid Strain = Guid.Parse("889d1401-0000-1000-8000-00805f9b34fb");

        /// <summary>
        /// This manager is created directly and marked allowed at construction; these scans run on
        /// it rather than on the app's manager.
        /// </summary>
        readonly BLEManager manager = new BLEManager { IsAllowed = true };
        readonly Peripheral qe = new Peripheral("QE2008W-1", "C0:FF:EE:00:00:01");
        readonly Peripheral other = new Peripheral("Other", "C0:FF:EE:00:00:02");

        public DroidRadioTests()
        {
            // The payload is the ASCII model ID followed by the bytes 7 and 9. The profile filter
            // matches on the model ID, and the trailing bytes come back as AdvertisementInfo.
            qe.SetManufacturerData(0x0BE8, Encoding.ASCII.GetBytes("2008").Concat(new byte[] { 7, 9 }).ToArray());
            qe.AddCharacteristic(Service, Strain, new byte[] { 0x10, 0x20 });
            // The other peripheral differs in both company ID and model ID, so a profile filter
            // must pass over it.
            other.SetManufacturerData(0x0059, Encoding.ASCII.GetBytes("1008"));
            BluetoothRadio.Add(other);
            BluetoothRadio.Add(qe);
        }

        public void Dispose()
        {
            BluetoothRadio.Remove(qe.Address);
            BluetoothRadio.Remove(other.Address);
        }

        async Task<List<IDeviceStem>> Discover(DeviceFilterBase filter)
        {
            var found = new List<IDeviceStem>();
            // The lock guards the list in case discoveries are raised on more than one thread
            // during the scan.
            filter.DiscoveredDevice += (sender, args) => { lock (found) found.Add(args.Stem); };
            await manager.ScanAsyncFor(filter, 3000);
            return found;
        }

        [Fact]
        public async Task FiltersTakeTheMatchingAdvertisementAndPassOverTheOther()
        {
            var byProfile = await Discover(new DeviceProfileFilter(manager, new DeviceProfile
            {
                ManufacturerID = DeviceProfile.Manufacturer.Quavatia,
                DeviceModelID = Encoding.ASCII.GetBytes("2008")
            }));
            Assert.Equal(qe.Address, Assert.Single(byProfile).Key);
            // Only the bytes after the model ID remain: "2008" followed by 7, 9 leaves { 7, 9 }.
            Assert.Equal(new byte[] { 7, 9 }, byProfile[0].AdvertisementInfo);

            var byKey = await Discover(new DeviceKeyFilter(manager, other.Address));
            Assert.Equal("Other", Assert.Single(byKey).Name);
        }

        [Fact]
        public async Task AdvertisementInfoFollowsANewAdvertisement()
        {
            var filter = new DeviceProfileFilter(manager, new DeviceProfile
            {
                ManufacturerID = DeviceProfile.Manufacturer.Quavatia,
                DeviceModelID = Encoding.ASCII.GetBytes("2008")
            });
            var info = new AdvertisementInfo((await Discover(filter)).First())
            {
                // The parser turns the two info bytes into a version string, so 7 and 9 read as
                // "7.9".
                ParseBinaryInfo = binary => new Dictionary<string, object> { { "Version", $"{binary[0]}.{binary[1]}" } }
            };
            Assert.Equal("7.9", info.Info["Version"]);

            // Changing the advertisement and scanning again yields a new stem, and Update must
            // parse it afresh, giving "8.0".
            qe.SetManufacturerData(0x0BE8, Encoding.ASCII.GetBytes("2008").Concat(new byte[] { 8, 0 }).ToArray());
            info.Update((await Discover(filter)).First());

            Assert.Equal("8.0", info.Info["Version"]);
        }

        [Fact]
        public async Task ConnectedDeviceReadsWritesAndIsNotified()
        {
            var stem = (await Discover(new DeviceKeyFilter(manager, qe.Address))).First();
            var device = (BLEDeviceBase)manager.GetBleDevice(stem);

            await device.StartUpAsync();
            Assert.Equal(ConnectionStatus.Online, device.Connection.Status);

            var strain = device.GetCharacteristic(Service, Strain);
            Assert.Equal(new byte[] { 0x10, 0x20 }, await strain.ReadValueAsync());

            Assert.True(await strain.WriteValueAsync(new byte[] { 1, 2, 3 }));
            // The write is checked on the peripheral's side rather than by reading it back through
            // the characteristic.
            Assert.Equal(new byte[] { 1, 2, 3 }, qe.GetValue(Service, Strain));

            var notified = new TaskCompletionSource<byte[]>();
            // TrySetResult keeps the first notification; any later ones are ignored instead of
            // throwing.
            strain.Notification += (sender, notification) => notified.TrySetResult(notification.Bytes);
            Assert.True(await strain.StartNotification());
            qe.SetValue(Service, Strain, new byte[] { 0xBE, 0xEF });
            // WaitAsync bounds the wait to five seconds, so a missing notification fails the test
            // instead of hanging it.
            Assert.Equal(new byte[] { 0xBE, 0xEF }, await notified.Task.WaitAsync(TimeSpan.FromSeconds(5)));

            device.ShutDown();
        }
    }

    [CollectionDefinition("Radio")]
    public class RadioCollection
    {
    }
}
