// Stand-in for Mono.Android's Android.Bluetooth.BluetoothGattService: a service found by service discovery on one
// connection, with that connection's copies of its characteristics.
using System.Collections.Generic;

namespace Android.Bluetooth
{
    public sealed class BluetoothGattService : Java.Lang.Object
    {
        private readonly List<BluetoothGattCharacteristic> characteristics = new List<BluetoothGattCharacteristic>();

        internal BluetoothGattService(Java.Util.UUID uuid) => Uuid = uuid;

        public Java.Util.UUID Uuid { get; }

        public IList<BluetoothGattCharacteristic> Characteristics => new List<BluetoothGattCharacteristic>(characteristics);

        internal void Add(BluetoothGattCharacteristic characteristic) => characteristics.Add(characteristic);

        internal BluetoothGattCharacteristic Find(System.Guid uuid) => characteristics.Find(c => c.Uuid.Value == uuid);
    }
}
