using DalroVex.Bluetooth;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Quavatia.Models.Devices.BLEClients
{
    /// <summary>
    /// Base for a client bound to one GATT service on Device. Characteristic UUIDs are derived from
    /// ServiceUuid, so subclasses set the service and ask for characteristics by index.
    /// </summary>
    public abstract class BLEClientBase
    {
        public abstract Guid ServiceUuid { get; set; }

        //characteristic 1 is an aggregating characteristic to which you can subscribe/unsubscribe multiple characteristics
        private Guid AggregatingCharacteristicUuid { get => GetGuidFromServiceByIndex(1); }
        private AbstractBTCharacteristic AggregatingCharacteristic { get => Device?.GetCharacteristic(ServiceUuid, AggregatingCharacteristicUuid); }

        public BLEDeviceBase Device { get; set; }
        protected bool IsAggregating = false;

        public virtual Task<bool> InitClient() => StartNotifications();

        public virtual Task StopClient()
        {
            IsAggregating = false;
            return StopNotifications();
        }

        public virtual Task<bool> StartNotifications() => Task.FromResult(true);

        public virtual Task StopNotifications() => Task.CompletedTask;

        public virtual async Task<bool> AggregateCharacteristics(IList<Guid> characteristics)
        {
            var aggregatingCharacteristic = AggregatingCharacteristic;
            if (aggregatingCharacteristic == null) return false;

            // Bit i stands for characteristic id i+2, so ids 0x02 to 0x11 fit in the 16-bit mask.
            var bitMaskMessage = new BitArray(16, false); //16 possible characteristics
            foreach (var characteristic in characteristics)
            {
                //the characteristics' uuid has the format xxxxxxyy-xxxx-xxxx-xxxx-xxxxxxxxxxxx
                //where yy is the characteristic id we need to build the mask
                int index = Convert.ToInt32(characteristic.ToString().Substring(6, 2), 16); //hex string -> int
                bitMaskMessage.Set(index - 2, true); //0x03 needs to be true at position 1
            }

            //array of bits to string
            string bitString = "";
            // BitArray enumerates from bit 0, so bit 0 becomes the leftmost character and then the
            // most significant bit of the first byte. Example: ids 0x02 and 0x03 set bits 0 and 1,
            // giving "1100000000000000" and bytes 0xC0, 0x00.
            foreach (var bit in bitMaskMessage)
                bitString += ((bool)bit ? 1 : 0).ToString();
            var byteMaskMessage = new byte[2] { Convert.ToByte(bitString.Substring(0, 8), 2), Convert.ToByte(bitString.Substring(8, 8), 2) };
            // IsAggregating is set only on a successful write; a failed write leaves the previous
            // value.
            if (await aggregatingCharacteristic?.WriteValueAsync(byteMaskMessage)) IsAggregating = true;

            return IsAggregating;
        }

        public Guid GetGuidFromServiceByIndex(int characteristicID)
        {
            //e.g. service 12345678-9876-af68-54df-bac9e12fff20
            //     index 1 -> 12345601-9876-af68-54df-bac9e12fff20
            var guidString = ServiceUuid.ToString();
            // characteristicID must be 0 to 255, so it is exactly two hex digits and the string
            // stays a valid GUID.
            var charIDString = characteristicID.ToString("X2");
            return Guid.Parse(guidString.Substring(0, 6) + charIDString + guidString.Substring(8));
        }
    }
}
