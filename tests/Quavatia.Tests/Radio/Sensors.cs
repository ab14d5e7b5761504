using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Bluetooth;
using Quavatia.ViewModels;
using Quavatia.Views;
using static Quavatia.Tests.AppFixture;

namespace Quavatia.Tests.Radio
{
    /// <summary>Peripherals of the in-memory radio laid out as the app's clients read them: the profile in the
    /// manufacturer data (the maker's company id, the 4-byte model id, then the advertised info) and the services and
    /// characteristics the clients ask for, with values in the format their parsers read.</summary>
    static class Sensors
    {
        /// <summary>
        /// Key of the manufacturer data under which the model id and the advertised info are
        /// placed.
        /// </summary>
        public const int CompanyId = 0x0BE8;

        /// <summary>
        /// Each service id's first group ends in 00, which At replaces with the characteristic's
        /// index. For example, At(Config, 3) is 21041403-63f9-4bf6-afa9-95eb6f5210a1.
        /// </summary>
        public static readonly Guid Config = Guid.Parse("21041400-63f9-4bf6-afa9-95eb6f5210a1");
        public static readonly Guid Battery = Guid.Parse("214d1400-5681-4d6e-8f0a-3cf936fa14de");
        public static readonly Guid Strain = Guid.Parse("889d1400-1f62-49a9-8ea2-84906cb278d5");
        public static readonly Guid Motion = Guid.Parse("a3ef1400-8744-11eb-8dcd-0242ac130003");
        public static readonly Guid UI = Guid.Parse("de371400-498f-429d-aabe-49027b53ecdb");
        public static readonly Guid Aggregator = Guid.Parse("58ba1400-3bb4-4755-9109-c972d4712624");
        /// <summary>
        /// A 16-bit service id written out on the Bluetooth base UUID.
        /// </summary>
        public static readonly Guid Dfu = Guid.Parse("0000fe59-0000-1000-8000-00805f9b34fb");
        /// <summary>
        /// The DFU characteristics have fixed ids of their own and are never built with At.
        /// </summary>
        public static readonly Guid DfuControlPoint = Guid.Parse("8ec90001-f315-4f60-9fb8-838830daea50");
        public static readonly Guid DfuPacket = Guid.Parse("8ec90002-f315-4f60-9fb8-838830daea50");
        public static readonly Guid DfuButtonless = Guid.Parse("8ec90003-f315-4f60-9fb8-838830daea50");

        /// <summary>The characteristic of a service at an index (the service id with its 4th byte replaced).</summary>
        public static Guid At(Guid service, int index) =>
            Guid.Parse(service.ToString().Substring(0, 6) + index.ToString("X2") + service.ToString().Substring(8));

        /// <summary>A peripheral advertising a model id and info under the maker's company id.</summary>
        public static Peripheral Advertising(string name, string address, string model, byte[] info)
        {
            var peripheral = new Peripheral(name, address);
            // The model's ASCII bytes come first, so a model id that is not 4 characters long
            // shifts the info the clients read after it.
            peripheral.SetManufacturerData(CompanyId, Encoding.ASCII.GetBytes(model).Concat(info).ToArray());
            return peripheral;
        }

        /// <summary>A QE2008-W sensor: its network key, firmware 1.2.3 and battery 80 % advertised; configuration,
        /// battery, strain, motion, LED, aggregator and buttonless DFU services.</summary>
        public static Peripheral QE2008W(string name, string address, string model = "QE2W", string network = "NETWORK001")
        {
            // The info is the network's ASCII bytes followed by firmware 1, 2, 3 and battery 80.
            // With the defaults that is 10 + 4 = 14 bytes, or 18 bytes after the model.
            var sensor = Advertising(name, address, model, Encoding.ASCII.GetBytes(network).Concat(new byte[] { 1, 2, 3, 80 }).ToArray());
            // Config indices 1 to 15 all exist and start empty unless given a value below. The
            // reset test relies on index 12 starting empty.
            for (int i = 1; i <= 15; i++)
                sensor.AddCharacteristic(Config, At(Config, i), new byte[0], false);
            sensor.AddCharacteristic(Config, At(Config, 2), Encoding.ASCII.GetBytes(name), false);
            sensor.AddCharacteristic(Config, At(Config, 3), Encoding.ASCII.GetBytes(model), false);
            sensor.AddCharacteristic(Config, At(Config, 4), Encoding.ASCII.GetBytes(network), false);
            sensor.AddCharacteristic(Config, At(Config, 5), Encoding.ASCII.GetBytes("SN-0000000001"), false);
            // These bytes are what the connected client shows as firmware "1.2.3".
            sensor.AddCharacteristic(Config, At(Config, 7), new byte[] { 1, 2, 3 }, false);
            sensor.AddCharacteristic(Battery, At(Battery, 1), new byte[0], false);
            // Matches the battery level of 80 advertised above.
            sensor.AddCharacteristic(Battery, At(Battery, 2), new byte[] { 80 });
            sensor.AddCharacteristic(Battery, At(Battery, 3), new byte[] { 0 });
            for (int i = 1; i <= 7; i++)
                sensor.AddCharacteristic(Strain, At(Strain, i), new byte[0], i == 2);
            for (int i = 1; i <= 9; i++)
                sensor.AddCharacteristic(Motion, At(Motion, i), new byte[0], i >= 2 && i <= 4);
            sensor.AddCharacteristic(UI, At(UI, 2), new byte[0], false);
            for (int i = 1; i <= 5; i++)
                sensor.AddCharacteristic(Aggregator, At(Aggregator, i), new byte[0], i == 5);
            sensor.AddCharacteristic(Dfu, DfuButtonless, new byte[0]);
            return sensor;
        }

        /// <summary>A sensor restarted in its bootloader: it advertises as "DfuTarg" with the Secure DFU control point
        /// and packet characteristics.</summary>
        public static Peripheral Bootloader(string address)
        {
            // It has no manufacturer data, so it carries no model id or info.
            var bootloader = new Peripheral("DfuTarg", address);
            bootloader.AddCharacteristic(Dfu, DfuControlPoint, new byte[0]);
            bootloader.AddCharacteristic(Dfu, DfuPacket, new byte[0]);
            return bootloader;
        }

        /// <summary>Values as the measurement clients read them: little-endian floats.</summary>
        public static byte[] Floats(params float[] values) => values.SelectMany(BitConverter.GetBytes).ToArray();

        /// <summary>Connects a sensor of a set as a user does: scans from the device list, holds the set's item to open
        /// its sensor list, selects the sensor there and taps its Connect.</summary>
        public static async Task<DeviceListItemViewModelBase> ConnectStandAlone(AppFixture fixture, Peripheral sensor)
        {
            var scan = Find<ScanListView>(fixture.DeviceList);
            if (!scan.IsRefreshing)
                scan.RefreshCommand.Execute(null);   // the list pulled down, unless it is already scanning
            // The sets are only searched once the scan has ended.
            await Until(() => !scan.IsRefreshing, 20);
            var sets = (DeviceListView)scan.PullableContent;
            // Holds the set whose stand-alone list contains this sensor's address, which opens
            // that set's sensor list.
            sets.HoldCommand.Execute((await Select(sets, item => item.DeviceModel is IMultiDeviceViewModel set
                && set.StandaloneDevicesList.Any(device => device.Key == sensor.Address))).BindingContext);
            // Within the popup's list, the sensor is matched by its address.
            var shown = await Select(Find<DeviceListView>(Newest<MultiDevicePopup>(fixture.App.MainPage)), item => item.Key == sensor.Address);
            Find<Quavatia.CustomControls.Button>(shown).Command.Execute(null);
            var item = (DeviceListItemViewModelBase)shown.BindingContext;
            // Only an item that has become active is returned.
            await Until(() => item.State == ActivityState.Active, 10);
            return item;
        }

        /// <summary>Selects an item once the list shows it, as a touch does.</summary>
        static async Task<DeviceListItem> Select(DeviceListView list, Func<DeviceListItemViewModelBase, bool> which)
        {
            DeviceListItem shown = null;
            // The match is captured inside the condition, so the view that is selected is the one
            // that satisfied it.
            await Until(() => (shown = All<DeviceListItem>(list).FirstOrDefault(view => which((DeviceListItemViewModelBase)view.BindingContext))) != null);
            list.SelectedItem = shown.BindingContext;
            return shown;
        }
    }
}
