// Stand-in for Mono.Android's Android.Bluetooth.BluetoothGatt: a GATT client connection to a peripheral of the
// in-memory radio. Requests return at once (false when Android would refuse them); their results come back through
// the BluetoothGattCallback on a thread-pool thread, in order, one at a time, as Android's binder thread does.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Android.Bluetooth
{
    public sealed class BluetoothGatt : Java.Lang.Object
    {
        // Time a connection takes to come up over the air.
        private const int ConnectDelay = 20;
        // The largest ATT MTU.
        private const int MaxMtu = 517;

        private readonly object gate = new object();
        private readonly BluetoothDevice device;
        private readonly BluetoothGattCallback callback;
        private readonly HashSet<(Guid, Guid)> localNotifications = new HashSet<(Guid, Guid)>();
        private readonly HashSet<(Guid, Guid)> remoteNotifications = new HashSet<(Guid, Guid)>();
        private List<BluetoothGattService> services = new List<BluetoothGattService>();
        private Peripheral peripheral;
        private Task callbacks = Task.CompletedTask;
        private bool connected;
        private bool closed;

        internal BluetoothGatt(BluetoothDevice device, BluetoothGattCallback callback)
        {
            this.device = device;
            this.callback = callback;
        }

        public IList<BluetoothGattService> Services
        {
            get
            {
                lock (gate)
                {
                    return new List<BluetoothGattService>(services);
                }
            }
        }

        internal void Connect()
        {
            Enqueue(() =>
            {
                Thread.Sleep(ConnectDelay);
                var found = BluetoothRadio.Find(device.Address);
                if (found == null)
                {
                    // Android gives up on an absent device with GATT_ERROR (133).
                    callback.OnConnectionStateChange(this, (GattStatus)133, ProfileState.Disconnected);
                    return;
                }
                lock (gate)
                {
                    peripheral = found;
                    connected = true;
                }
                found.Attach(this);
                callback.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Connected);
            });
        }

        public bool DiscoverServices()
        {
            var remote = Remote();
            if (remote == null)
            {
                return false;
            }
            Enqueue(() =>
            {
                var discovered = remote.Discover();
                lock (gate)
                {
                    services = discovered;
                }
                callback.OnServicesDiscovered(this, GattStatus.Success);
            });
            return true;
        }

        public bool RequestMtu(int mtu)
        {
            if (Remote() == null || mtu < 23)
            {
                return false;
            }
            Enqueue(() => callback.OnMtuChanged(this, Math.Min(mtu, MaxMtu), GattStatus.Success));
            return true;
        }

        public bool ReadCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            var remote = Remote();
            // Android also returns false when the characteristic lacks the read property. This
            // check only asks whether the peripheral has the characteristic and never looks at its
            // properties.
            if (remote == null || !Knows(remote, characteristic))
            {
                return false;
            }
            var (service, id) = Key(characteristic);
            Enqueue(() =>
            {
                characteristic.SetValue(remote.Read(service, id));
                callback.OnCharacteristicRead(this, characteristic, GattStatus.Success);
            });
            return true;
        }

        public bool WriteCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            var remote = Remote();
            var value = characteristic?.GetValue();
            // Android also returns false when the characteristic has neither write property. This
            // check does not look at properties, and the write type it names is ignored here.
            if (remote == null || value == null || !Knows(remote, characteristic))
            {
                return false;
            }
            var (service, id) = Key(characteristic);
            value = (byte[])value.Clone();
            Enqueue(() =>
            {
                remote.Write(service, id, value);
                callback.OnCharacteristicWrite(this, characteristic, GattStatus.Success);
            });
            return true;
        }

        public bool SetCharacteristicNotification(BluetoothGattCharacteristic characteristic, bool enable)
        {
            var remote = Remote();
            if (remote == null || !Knows(remote, characteristic))
            {
                return false;
            }
            lock (gate)
            {
                if (enable)
                {
                    localNotifications.Add(Key(characteristic));
                }
                else
                {
                    localNotifications.Remove(Key(characteristic));
                }
            }
            return true;
        }

        public bool WriteDescriptor(BluetoothGattDescriptor descriptor)
        {
            var remote = Remote();
            var value = descriptor?.GetValue();
            // Only the Client Characteristic Configuration descriptor of a characteristic that has
            // one can be written in this stub. Android writes any descriptor.
            if (remote == null || value == null || !Knows(remote, descriptor.Characteristic)
                || !descriptor.Uuid.Value.Equals(Peripheral.ClientConfigurationUuid)
                || !remote.HasClientConfiguration(Key(descriptor.Characteristic).Item1, Key(descriptor.Characteristic).Item2))
            {
                return false;
            }
            var key = Key(descriptor.Characteristic);
            // Bit 0 asks for notifications, bit 1 for indications.
            var enabled = value.Length > 0 && (value[0] & 0x03) != 0;
            Enqueue(() =>
            {
                lock (gate)
                {
                    if (enabled)
                    {
                        remoteNotifications.Add(key);
                    }
                    else
                    {
                        remoteNotifications.Remove(key);
                    }
                }
                callback.OnDescriptorWrite(this, descriptor, GattStatus.Success);
            });
            return true;
        }

        public void Disconnect()
        {
            Enqueue(() =>
            {
                Peripheral remote;
                lock (gate)
                {
                    if (!connected)
                    {
                        return;
                    }
                    connected = false;
                    remote = peripheral;
                }
                remote.Detach(this);
                callback.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Disconnected);
            });
        }

        /// <summary>
        /// Ends the connection for good: no callback comes after it.
        /// </summary>
        public void Close()
        {
            Peripheral remote;
            lock (gate)
            {
                closed = true;
                connected = false;
                remote = peripheral;
            }
            remote?.Detach(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
            base.Dispose(disposing);
        }

        // Android's hidden refresh(): forgets the discovered services, so the next discovery reads them again.
        private bool Refresh()
        {
            lock (gate)
            {
                services = new List<BluetoothGattService>();
            }
            return true;
        }

        /// <summary>
        /// The peripheral changed a value: sent when this client enabled notifications on it at both ends.
        /// </summary>
        internal void Notify(Guid service, Guid id, byte[] value)
        {
            Enqueue(() =>
            {
                BluetoothGattCharacteristic characteristic;
                lock (gate)
                {
                    if (!connected || !localNotifications.Contains((service, id)) || !remoteNotifications.Contains((service, id)))
                    {
                        return;
                    }
                    characteristic = services.Find(s => s.Uuid.Value == service)?.Find(id);
                }
                if (characteristic == null)
                {
                    return;
                }
                characteristic.SetValue(value);
                callback.OnCharacteristicChanged(this, characteristic);
            });
        }

        /// <summary>
        /// The peripheral went out of range: the link drops with a supervision timeout (status 8).
        /// </summary>
        internal void Drop()
        {
            Enqueue(() =>
            {
                Peripheral remote;
                lock (gate)
                {
                    if (!connected)
                    {
                        return;
                    }
                    connected = false;
                    remote = peripheral;
                }
                remote.Detach(this);
                callback.OnConnectionStateChange(this, (GattStatus)8, ProfileState.Disconnected);
            });
        }

        private Peripheral Remote()
        {
            lock (gate)
            {
                return connected && !closed ? peripheral : null;
            }
        }

        private static (Guid, Guid) Key(BluetoothGattCharacteristic characteristic) =>
            (characteristic.Service.Uuid.Value, characteristic.Uuid.Value);

        private static bool Knows(Peripheral remote, BluetoothGattCharacteristic characteristic) =>
            characteristic?.Service != null && remote.HasCharacteristic(characteristic.Service.Uuid.Value, characteristic.Uuid.Value);

        /// <summary>
        /// Requests queue here and run one after another, each in turn. Android instead returns
        /// false for a request made while an earlier GATT operation is still pending, so a caller
        /// that works here can be refused there.
        /// </summary>
        private void Enqueue(Action action)
        {
            lock (gate)
            {
                callbacks = callbacks.ContinueWith(_ =>
                {
                    lock (gate)
                    {
                        if (closed)
                        {
                            return;
                        }
                    }
                    action();
                }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
            }
        }
    }
}
