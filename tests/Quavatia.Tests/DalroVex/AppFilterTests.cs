/*
 * Checks that the filter built by QE2008WBuilder finds an advertising sensor during a scan run by
 * the app's own BLE manager. The class joins the App collection so that the shared AppFixture has
 * already started the app and App.DeviceScanner exists. The constructor takes the fixture only for
 * that reason.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Bluetooth;
using DalroVex;
using Quavatia.Devices;
using Xunit;

namespace Quavatia.Tests.DalroVex
{
    [Collection("App")]
    public class AppFilterTests
    {
        public AppFilterTests(AppFixture fixture)
        {
        }

        [Fact]
        public async Task QE2008WFilterMatchesASensorAdvertisingUnderTheMakersCompanyId()
        {
            var sensor = new Peripheral("QE2008-W", "C0:FF:EE:00:00:21");
            // The manufacturer data pairs a company ID with the ASCII device model ID as its
            // payload, the same model ID the filter is built with.
            sensor.SetManufacturerData(0x0BE8, Encoding.ASCII.GetBytes(QE2008WBuilder.DeviceModelID));
            BluetoothRadio.Add(sensor);
            try
            {
                var filter = QE2008WBuilder.Filter(DeviceProfile.Manufacturer.Alrania, QE2008WBuilder.DeviceModelID);
                var found = new List<IDeviceStem>();
                filter.DiscoveredDevice += (sender, args) => found.Add(args.Stem);

                await App.DeviceScanner.BLEManager.ScanAsyncFor(filter, 3000);

                Assert.Equal(sensor.Address, Assert.Single(found).Key);
            }
            finally
            {
                // Removing the sensor in finally keeps it out of later scans even when an assert
                // fails.
                BluetoothRadio.Remove(sensor.Address);
            }
        }
    }
}
