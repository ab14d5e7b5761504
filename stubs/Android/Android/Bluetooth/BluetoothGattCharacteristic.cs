// Stand-in for Mono.Android's Android.Bluetooth.BluetoothGattCharacteristic: the client's copy of a characteristic.
// Its value is the local cache: set by SetValue before a write, by a read and by a notification.
using System.Collections.Generic;

namespace Android.Bluetooth
{
    public sealed class BluetoothGattCharacteristic : Java.Lang.Object
    {
        private readonly List<BluetoothGattDescriptor> descriptors = new List<BluetoothGattDescriptor>();
        private readonly object gate = new object();
        private byte[] value;

        internal BluetoothGattCharacteristic(BluetoothGattService service, Java.Util.UUID uuid)
        {
            Service = service;
            Uuid = uuid;
        }

        public Java.Util.UUID Uuid { get; }

        public BluetoothGattService Service { get; }

        /// <summary>
        /// Always starts as Default here; on Android a write-without-response characteristic starts
        /// as NoResponse.
        /// </summary>
        public GattWriteType WriteType { get; set; } = GattWriteType.Default;

        public byte[] GetValue()
        {
            lock (gate)
            {
                return value;
            }
        }

        public bool SetValue(byte[] value)
        {
            lock (gate)
            {
                this.value = value;
            }
            return true;
        }

        public BluetoothGattDescriptor GetDescriptor(Java.Util.UUID uuid) => descriptors.Find(d => d.Uuid.Equals(uuid));

        internal void Add(BluetoothGattDescriptor descriptor) => descriptors.Add(descriptor);
    }
}
