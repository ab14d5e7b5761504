// Stand-in for Mono.Android's Android.Bluetooth.BluetoothGattDescriptor: the client's copy of a descriptor, and the
// values a client writes to the Client Characteristic Configuration descriptor (0x2902).
using System.Collections.Generic;

namespace Android.Bluetooth
{
    public sealed class BluetoothGattDescriptor : Java.Lang.Object
    {
        private byte[] value;

        internal BluetoothGattDescriptor(BluetoothGattCharacteristic characteristic, Java.Util.UUID uuid)
        {
            Characteristic = characteristic;
            Uuid = uuid;
        }

        public static IList<byte> EnableNotificationValue => new byte[] { 0x01, 0x00 };

        public static IList<byte> EnableIndicationValue => new byte[] { 0x02, 0x00 };

        public static IList<byte> DisableNotificationValue => new byte[] { 0x00, 0x00 };

        internal Java.Util.UUID Uuid { get; }

        internal BluetoothGattCharacteristic Characteristic { get; }

        public bool SetValue(byte[] value)
        {
            this.value = value;
            return true;
        }

        internal byte[] GetValue() => value;
    }
}
