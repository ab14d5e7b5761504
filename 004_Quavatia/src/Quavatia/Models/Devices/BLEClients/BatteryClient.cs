/*
 * Tracks battery level and charge state from a two-characteristic BLE service and writes them into
 * battery objects supplied by the owner. InitClient looks up both characteristics, takes a
 * snapshot of the battery list through GetBatteries and hooks the notification handlers. It then
 * pushes one initial read of each value through those same handlers and lets the base start
 * notifications. Each payload carries one byte per battery in list order, and
 * HandledBatteriesStatus is raised after every payload so listeners can refresh. StopClient
 * unhooks the handlers and stops notifications.
 */
using DalroVex.Bluetooth;
using Quavatia.Models.Sensors.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Quavatia.Models.Devices.BLEClients
{
    internal class BatteryClient : BLEClientBase
    {
        public override Guid ServiceUuid { get; set; } = System.Guid.Parse("214d1400-5681-4d6e-8f0a-3cf936fa14de");

        /// <summary>
        /// Derived from the service UUID: 214d1400-... becomes 214d1402-... here and 214d1403-...
        /// for the status characteristic.
        /// </summary>
        public virtual Guid BatteryLevelCharacteristicUuid { get => GetGuidFromServiceByIndex(2); }

        public virtual Guid BatteryStatusCharacteristicUuid { get => GetGuidFromServiceByIndex(3); }

        protected AbstractBTCharacteristic BatteryLevelCharacteristic;
        protected AbstractBTCharacteristic BatteryStatusCharacteristic;

        /// <summary>
        /// Snapshot taken by ReadBatteriesList; while it is null both handlers ignore incoming
        /// data.
        /// </summary>
        private IEnumerable<IBatteryStatus> Batteries;
        public Func<IEnumerable<IBatteryStatus>> GetBatteries { get; set; }

        public void ReadBatteriesList()
        {
            Batteries = GetBatteries?.Invoke();
            // All() is true for an empty sequence, so an empty list is treated like a list of
            // nulls and disables handling.
            if (Batteries != null && Batteries.All(battery => battery == null)) Batteries = null;
        }


        public override async Task<bool> InitClient()
        {
            BatteryLevelCharacteristic = Device.GetCharacteristic(ServiceUuid, BatteryLevelCharacteristicUuid);
            BatteryStatusCharacteristic = Device.GetCharacteristic(ServiceUuid, BatteryStatusCharacteristicUuid);
            // The list is read before the initial values are handled, so those values have
            // batteries to land on.
            ReadBatteriesList();

            // Returning here skips both subscription and notification start, so a later StopClient
            // has nothing to undo.
            if (BatteryLevelCharacteristic == null || BatteryStatusCharacteristic == null) return false;
            BatteryLevelCharacteristic.Notification += HandleBatteryLevel;
            BatteryStatusCharacteristic.Notification += HandleBatteryStatus;

            if (BatteryLevelCharacteristic != null)
            {
                var battLevel = await BatteryLevelCharacteristic?.ReadValueAsync();
                // Feeding the read through the notification handler gives the batteries a value at
                // once, without waiting for the device's first notification.
                if (battLevel != null) HandleBatteryLevel(this, new BTNotification(battLevel));
            }
            if (BatteryStatusCharacteristic != null)
            {
                var battStatus = await BatteryStatusCharacteristic?.ReadValueAsync();
                if (battStatus != null) HandleBatteryStatus(this, new BTNotification(battStatus));
            }

            return await base.InitClient();
        }

        public override async Task StopClient()
        {
            if (BatteryLevelCharacteristic != null) BatteryLevelCharacteristic.Notification -= HandleBatteryLevel;
            if (BatteryStatusCharacteristic != null) BatteryStatusCharacteristic.Notification -= HandleBatteryStatus;
            await base.StopClient();
        }

        public override async Task<bool> StartNotifications()
        {
            var startOK = await base.StartNotifications();
            var levelOK = await BatteryLevelCharacteristic.StartNotification();
            var statusOK = await BatteryStatusCharacteristic.StartNotification();
            // Both StartNotification calls are awaited before the results are combined, so a
            // failed step does not stop the next one; the result is true only if all three
            // succeeded.
            return startOK & levelOK & statusOK;
        }

        public override async Task StopNotifications()
        {
            await base.StopNotifications();
            if (BatteryLevelCharacteristic != null) await BatteryLevelCharacteristic.StopNotification();
            if (BatteryStatusCharacteristic != null) await BatteryStatusCharacteristic.StopNotification();
        }

        public event EventHandler HandledBatteriesStatus;

        #region HandlingResults

        /// <summary>
        /// Bytes are consumed in battery order. A 2-byte payload with three batteries updates the
        /// first two; the read for the third throws EndOfStreamException, which ends the loop.
        /// Bytes beyond the last battery are ignored, and the event fires either way.
        /// </summary>
        protected void HandleBatteryLevel(object sender, BTNotification notification)
        {
            if (Batteries == null) return;

            BinaryReader reader = BTNotification.GetReader(notification.Bytes);
            foreach (var battery in Batteries)
            {
                try
                {
                    ProcBatteryLevel(battery, reader);
                }
                catch (EndOfStreamException)
                {
                    //no more data
                    break;
                }
            }

            HandledBatteriesStatus?.Invoke(this, EventArgs.Empty);
        }


        private void ProcBatteryLevel(IBatteryStatus battery, BinaryReader reader)
        {
            var batteryLevel = reader.ReadByte();
            // A value above 100 counts as invalid, so that battery keeps its previous level. The
            // byte is still consumed, which keeps later batteries aligned.
            if (batteryLevel > 100) return;
            battery.BatteryLevel = batteryLevel;
        }

        protected void HandleBatteryStatus(object sender, BTNotification notification)
        {
            if (Batteries == null) return;

            BinaryReader reader = BTNotification.GetReader(notification.Bytes);
            foreach (var battery in Batteries)
            {
                try
                {
                    ProcBatteryStatus(battery, reader);
                }
                catch (EndOfStreamException)
                {
                    //no more data
                    break;
                }
            }

            HandledBatteriesStatus?.Invoke(this, EventArgs.Empty);
        }

        private void ProcBatteryStatus(IBatteryStatus battery, BinaryReader reader)
        {
            var batteryStatus = reader.ReadByte();
            // Only the two exact patterns change the state; 0x00 and any other byte leave it as it
            // was.
            switch(batteryStatus)
            {
                case 0x30: //...00110000
                    battery.BatteryChargeState = StatusEnum.Charging;
                    break;
                case 0x0C: //...00001100
                    battery.BatteryChargeState = StatusEnum.Discharging;
                    break;
                case 0x00:
                    //can't access the status -> don't change it to not affect the device state view
                    break;
            }
        }
        #endregion
    }
}
