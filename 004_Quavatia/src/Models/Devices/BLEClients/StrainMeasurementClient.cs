/*
 * Binds the shared single-value measurement client to the strain service and sets each model's
 * Resolution to 0.1 before the base class reads and rounds the value.
 */
using DalroVex.Bluetooth;
using Quavatia.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Quavatia.Models.Devices.BLEClients
{
    public class StrainMeasurementClient : MeasurementClientBase
    {
        public override Guid ServiceUuid { get; set; } = Guid.Parse("889d1400-1f62-49a9-8ea2-84906cb278d5");

        /// <summary>
        /// Writes the single byte 0x01 to the reset characteristic, or does nothing if that
        /// characteristic was not found.
        /// </summary>
        public async Task ResetAll()
        {
            if (ResetCharacteristic != null)
                await ResetCharacteristic.WriteValueAsync(new byte[] { 0x01 });
        }
        
        public override void ReadValue(MeasurementModel measurement, System.IO.BinaryReader reader)
        {
            // Strain sensor does NOT send its resolution, it is hardcoded
            measurement.Resolution = 0.1;
            base.ReadValue(measurement, reader);
        }
    }
}
