/*
 * Battery client bound to a fixed service UUID and to fixed level and status characteristic UUIDs.
 * The static BatteryServiceUuid holds the same value as ServiceUuid, so it can be read without an
 * instance, and InitClient and StopClient only forward to BatteryClient.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Quavatia.Models.Devices.BLEClients
{
    class QEBatteryClient : BatteryClient
    {
        public static Guid BatteryServiceUuid { get; set; } = Guid.Parse("0000180f-0000-1000-8000-00805f9b34fb");
        public override Guid ServiceUuid { get; set; } = Guid.Parse("0000180f-0000-1000-8000-00805f9b34fb");
        public override Guid BatteryLevelCharacteristicUuid { get; } = Guid.Parse("00002a19-0000-1000-8000-00805f9b34fb");
        public override Guid BatteryStatusCharacteristicUuid { get; } = Guid.Parse("00002a1a-0000-1000-8000-00805f9b34fb");

        public override async Task<bool> InitClient()
        {
            return await base.InitClient();
        }

        public override async Task StopClient()
        {
            await base.StopClient();
        }
    }
}
