/*
 * Scans with a simulated location in São Paulo and checks which of eight fake peripherals the list
 * shows. Each device family appears once, and of the two GPS-locked sets only the South American
 * one is visible. The location and the radio are reset in finally.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Bluetooth;
using Quavatia.ViewModels;
using Quavatia.Views;
using Xamarin.Essentials;
using Xunit;
using static Quavatia.Tests.AppFixture;
using static Quavatia.Tests.Radio.Sensors;

namespace Quavatia.Tests.Radio
{
    [Collection("App")]
    public class ScanTests
    {
        readonly ScanListViewModel list;

        public ScanTests(AppFixture fixture)
        {
            list = (ScanListViewModel)fixture.DeviceList.BindingContext;
        }

        [Fact]
        public async Task EachFactoryListsItsDeviceAndTheGPSLockedOnesOnlyInsideTheirRegion()
        {
            // One battery value shared by the two peripherals that only advertise.
            var battery = new byte[] { 75 };
            var peripherals = new[]
            {
                Advertising("QE Booster", "C0:FF:EE:00:20:01", "QE B", battery),
                QE2008W("1.1", "C0:FF:EE:00:20:02", "QE2W", "NETWORK002"),
                QE2008W("1.1", "C0:FF:EE:00:20:03", "QEW+", "NETWORK003"),
                QE2008W("1.1", "C0:FF:EE:00:20:04", "QE2S", "NETWORK004"),
                QE2008W("1.1", "C0:FF:EE:00:20:05", "QE2D", "NETWORK005"),
                Advertising("Beam", "C0:FF:EE:00:20:06", "BEAM", battery),
            };
            var gpsLocked = new[]
            {
                QE2008W("1.1", "C0:FF:EE:00:20:07", "QEGA", "NETWORK007"),   // South America
                QE2008W("1.1", "C0:FF:EE:00:20:08", "QEGS", "NETWORK008"),   // Asia
            };
            Geolocation.SimulatedLocation = new Location(-23.55, -46.63);   // São Paulo
            foreach (var peripheral in peripherals.Concat(gpsLocked))
                BluetoothRadio.Add(peripheral);
            try
            {
                // Waits out any scan already running before starting a new one.
                await Until(() => !list.IsScanning, 20);
                list.ScanCommand.Execute(null);
                // The GPS-locked sensors advertise again while the phone gets its fix and checks the region.
                while (list.IsScanning)
                {
                    // The GPS-locked sets are re-added every 500 ms until the scan ends.
                    await Task.Delay(500);
                    foreach (var peripheral in gpsLocked)
                        BluetoothRadio.Add(peripheral);
                }

                // Hidden items are left out of the comparison.
                var models = list.DisplayItems.Where(item => item.IsVisible).Select(item => item.DeviceModel.Model).ToList();
                // Sorted ordinally so that list order doesn't matter; a space sorts before digits,
                // so "QE B" comes before "QE2D".
                Assert.Equal(new[] { "BEAM", "QE B", "QE2D", "QE2S", "QE2W", "QEGA", "QEW+" }, models.OrderBy(m => m, StringComparer.Ordinal));
                // The South American GPS-locked set is named as an A set.
                Assert.Equal("QE2008-W-A Set", list.DisplayItems.Single(item => item.DeviceModel.Model == "QEGA").Name.Value);
            }
            finally
            {
                // Clears the simulated location for later tests.
                Geolocation.SimulatedLocation = null;
                foreach (var peripheral in peripherals.Concat(gpsLocked))
                    BluetoothRadio.Remove(peripheral.Address);
            }
        }
    }
}
