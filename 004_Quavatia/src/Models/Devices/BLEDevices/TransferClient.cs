/*
 * Base BLE client for a data transfer service. It resolves the write, read and data-info
 * characteristics and turns notifications from the read and data-info ones into items on two
 * unbounded channels, which consumers drain at their own pace. InitClient must succeed before
 * StartNotifications or StopNotifications, because those use the read and data-info
 * characteristics without null checks. The write characteristic only carries the two
 * communication-mode commands.
 */
using System;
using System.Threading.Tasks;
using DalroVex.Bluetooth;
using System.Threading.Channels;
using static DalroVex.Bluetooth.AbstractBTCharacteristic;

namespace Quavatia.Models.Devices.BLEClients
{
    internal abstract class TransferClient : BLEClientBase
    {
        public static byte[] SET_FAST_MODE_OFF = new byte[] { 0x02, 0x00 };
        public static byte[] SET_FAST_MODE_ON = new byte[] { 0x02, 0x01 };

        public Guid WriteCharacteristicUuid => GetGuidFromServiceByIndex(2);
        public Guid ReadCharacteristicUuid => GetGuidFromServiceByIndex(3);
        public Guid DataInfoCharacteristicUuid => GetGuidFromServiceByIndex(4);

        public override Guid ServiceUuid { get; set; } = Guid.Parse("fb431400-6939-43cd-b0ea-82c8fdab7994");

        //------------------------------------------------------
        protected TransferClient()
        {
        }

        protected AbstractBTCharacteristic WriteCharacteristic;
        protected AbstractBTCharacteristic ReadCharacteristic;
        protected AbstractBTCharacteristic DataInfoCharacteristic;

        public override async Task<bool> InitClient()
        {
            // set active devCharacteristics
            WriteCharacteristic = Device?.GetCharacteristic(ServiceUuid, WriteCharacteristicUuid);
            ReadCharacteristic = Device?.GetCharacteristic(ServiceUuid, ReadCharacteristicUuid);
            DataInfoCharacteristic = Device?.GetCharacteristic(ServiceUuid, DataInfoCharacteristicUuid);

            // The write characteristic is optional here; the mode setters check it themselves and
            // return false when it is missing.
            if (ReadCharacteristic == null || DataInfoCharacteristic == null)
                return false;

            // Fresh channels are made on each init; being unbounded, they let TryWrite in the
            // notification handlers accept every item.
            InfoDataChannel = Channel.CreateUnbounded<BTNotification>();
            StreamChannel = Channel.CreateUnbounded<BTNotification>();

            // Subscribed only after the channels exist, so the handlers always have a channel to
            // write to.
            ReadCharacteristic.Notification += OnStreamReceived;
            DataInfoCharacteristic.Notification += OnStructureInfoReceived;

            return await base.InitClient();
        }

        public override async Task StopClient()
        {
            if (ReadCharacteristic != null)
                ReadCharacteristic.Notification -= OnStreamReceived;

            if (DataInfoCharacteristic != null)
                DataInfoCharacteristic.Notification -= OnStructureInfoReceived;

            await base.StopClient();
        }

        public override async Task<bool> StartNotifications()
        {
            // All three starts are awaited even if an earlier one fails; the result is true only
            // when all succeed.
            var startOK = await base.StartNotifications();
            var readOK = await ReadCharacteristic.StartNotification();
            var dataInfoOK = await DataInfoCharacteristic.StartNotification();

            return startOK && readOK && dataInfoOK;
        }

        public override async Task StopNotifications()
        {
            await base.StopNotifications();
            await ReadCharacteristic.StopNotification();
            await DataInfoCharacteristic.StopNotification();
        }

        public Channel<BTNotification> InfoDataChannel { get; private set; }
        public Channel<BTNotification> StreamChannel { get; private set; }

        private void OnStructureInfoReceived(object sender, BTNotification notification)
        {
            // Runs in the notification callback; TryWrite does not block, so the callback returns
            // at once.
            InfoDataChannel?.Writer.TryWrite(notification);
        }

        private void OnStreamReceived(object sender, BTNotification notification)
        {
            StreamChannel?.Writer.TryWrite(notification);
        }

        internal async Task<bool> SetCommunicationModeSlow()
        {
            if (WriteCharacteristic == null)
                return false;
            // Returns false without writing when no write characteristic was resolved.
            return await WriteCharacteristic.WriteValueAsync(SET_FAST_MODE_OFF);
        }

        internal async Task<bool> SetCommunicationModeFast()
        {
            if (WriteCharacteristic == null)
                return false;
            return await WriteCharacteristic.WriteValueAsync(SET_FAST_MODE_ON);
        }
    }
}
