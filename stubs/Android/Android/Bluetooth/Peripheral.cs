// Part of the stand-in for Mono.Android's Bluetooth: a peripheral of the in-memory radio, as a test or the host
// describes it (name, address, advertised manufacturer data, GATT services with their characteristics' values). It
// knows no device protocol: it stores what clients write, and the value set from its side is sent to every
// connection that enabled notifications (SetCharacteristicNotification and the 0x2902 descriptor).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Bluetooth
{
    public sealed class Peripheral
    {
        internal static readonly Guid ClientConfigurationUuid = Guid.Parse("00002902-0000-1000-8000-00805f9b34fb");

        private readonly object gate = new object();
        private readonly SortedDictionary<int, byte[]> manufacturerData = new SortedDictionary<int, byte[]>();
        private readonly List<RemoteService> services = new List<RemoteService>();
        private readonly List<BluetoothGatt> connections = new List<BluetoothGatt>();

        public Peripheral(string name, string address)
        {
            Name = name;
            Address = address ?? throw new ArgumentNullException(nameof(address));
        }

        public string Name { get; }

        public string Address { get; }

        /// <summary>
        /// Raised on a radio thread when a client writes a characteristic: service id, characteristic id, value.
        /// </summary>
        public event Action<Guid, Guid, byte[]> CharacteristicWritten;

        /// <summary>
        /// Advertises data under a Bluetooth SIG company id (the bytes after the 2-byte company id).
        /// </summary>
        public void SetManufacturerData(int companyId, byte[] data)
        {
            lock (gate)
            {
                manufacturerData[companyId] = (byte[])data.Clone();
            }
        }

        /// <summary>
        /// Adds a characteristic (and its service when new) with its initial value; a notifying characteristic
        /// carries the Client Characteristic Configuration descriptor (0x2902).
        /// </summary>
        public void AddCharacteristic(Guid service, Guid characteristic, byte[] value, bool notifies = true)
        {
            lock (gate)
            {
                var remoteService = services.Find(s => s.Uuid == service);
                if (remoteService == null)
                {
                    remoteService = new RemoteService(service);
                    services.Add(remoteService);
                }
                remoteService.Characteristics.RemoveAll(c => c.Uuid == characteristic);
                remoteService.Characteristics.Add(new RemoteCharacteristic(characteristic, Copy(value), notifies));
            }
        }

        /// <summary>
        /// The characteristic's current value on the peripheral (what a client wrote last, or what was set).
        /// </summary>
        public byte[] GetValue(Guid service, Guid characteristic)
        {
            lock (gate)
            {
                return Copy(FindCharacteristic(service, characteristic).Value);
            }
        }

        /// <summary>
        /// Changes the characteristic's value from the peripheral's side; every connection that enabled
        /// notifications or indications on it receives OnCharacteristicChanged.
        /// </summary>
        public void SetValue(Guid service, Guid characteristic, byte[] value)
        {
            BluetoothGatt[] receivers;
            lock (gate)
            {
                FindCharacteristic(service, characteristic).Value = Copy(value);
                receivers = connections.ToArray();
            }
            foreach (var gatt in receivers)
            {
                gatt.Notify(service, characteristic, Copy(value));
            }
        }

        private RemoteCharacteristic FindCharacteristic(Guid service, Guid characteristic)
        {
            var found = services.Find(s => s.Uuid == service)?.Characteristics.Find(c => c.Uuid == characteristic);
            if (found == null)
            {
                throw new KeyNotFoundException($"Peripheral {Address} has no characteristic {characteristic} in service {service}.");
            }
            return found;
        }

        private static byte[] Copy(byte[] value) => value == null ? null : (byte[])value.Clone();

        internal Util.SparseArray GetManufacturerData()
        {
            var array = new Util.SparseArray();
            lock (gate)
            {
                foreach (var pair in manufacturerData)
                {
                    array.Put(pair.Key, new Java.Lang.ByteArray((byte[])pair.Value.Clone()));
                }
            }
            return array;
        }

        internal bool HasCharacteristic(Guid service, Guid characteristic)
        {
            lock (gate)
            {
                return services.Find(s => s.Uuid == service)?.Characteristics.Any(c => c.Uuid == characteristic) == true;
            }
        }

        internal bool HasClientConfiguration(Guid service, Guid characteristic)
        {
            lock (gate)
            {
                return services.Find(s => s.Uuid == service)?.Characteristics.Find(c => c.Uuid == characteristic)?.Notifies == true;
            }
        }

        internal byte[] Read(Guid service, Guid characteristic) => GetValue(service, characteristic);

        internal void Write(Guid service, Guid characteristic, byte[] value)
        {
            lock (gate)
            {
                // Every write is stored. A real GATT server can refuse a write that its properties
                // or permissions forbid.
                FindCharacteristic(service, characteristic).Value = Copy(value);
            }
            CharacteristicWritten?.Invoke(service, characteristic, Copy(value));
        }

        /// <summary>
        /// The services as a client discovers them: fresh client-side objects for one connection.
        /// </summary>
        internal List<BluetoothGattService> Discover()
        {
            var result = new List<BluetoothGattService>();
            lock (gate)
            {
                foreach (var remoteService in services)
                {
                    var service = new BluetoothGattService(new Java.Util.UUID(remoteService.Uuid));
                    foreach (var remoteCharacteristic in remoteService.Characteristics)
                    {
                        var characteristic = new BluetoothGattCharacteristic(service, new Java.Util.UUID(remoteCharacteristic.Uuid));
                        if (remoteCharacteristic.Notifies)
                        {
                            characteristic.Add(new BluetoothGattDescriptor(characteristic, new Java.Util.UUID(ClientConfigurationUuid)));
                        }
                        service.Add(characteristic);
                    }
                    result.Add(service);
                }
            }
            return result;
        }

        internal void Attach(BluetoothGatt gatt)
        {
            lock (gate)
            {
                connections.Add(gatt);
            }
        }

        internal void Detach(BluetoothGatt gatt)
        {
            lock (gate)
            {
                connections.Remove(gatt);
            }
        }

        internal BluetoothGatt[] Connections()
        {
            lock (gate)
            {
                return connections.ToArray();
            }
        }

        private sealed class RemoteService
        {
            public RemoteService(Guid uuid) => Uuid = uuid;

            public Guid Uuid { get; }

            public List<RemoteCharacteristic> Characteristics { get; } = new List<RemoteCharacteristic>();
        }

        private sealed class RemoteCharacteristic
        {
            public RemoteCharacteristic(Guid uuid, byte[] value, bool notifies)
            {
                Uuid = uuid;
                Value = value;
                Notifies = notifies;
            }

            public Guid Uuid { get; }

            public byte[] Value { get; set; }

            public bool Notifies { get; }
        }
    }
}
