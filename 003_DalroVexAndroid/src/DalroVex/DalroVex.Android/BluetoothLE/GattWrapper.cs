/*
 * Wraps an Android BLE GATT connection so callers can await reads, writes and notification setup
 * one at a time. Connect stores the device stem, takes a one-slot semaphore and posts ConnectGatt
 * to the application's synchronization context; the connection callback then starts service
 * discovery and an MTU request. Each read, write, notification and MTU method waits on that
 * semaphore, creates a TCS for its result and issues one GATT request. The matching callback sets
 * the result and releases the semaphore, or the method does both itself when Android refuses the
 * request locally. Failures go to App Center Analytics or Crashes, and events report discovery,
 * disconnection and value changes.
 */
using System;
using Android.App;
using Android.Bluetooth;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using Android.Runtime;
using Android;
using System.Threading;
using System.Runtime.CompilerServices;

namespace DalroVex.Droid
{
    /// <summary>
    /// Serves as the callback object passed to ConnectGatt, so Android calls its overrides for
    /// every result of the connection it opens.
    /// </summary>
    public class GattWrapper : BluetoothGattCallback
    {
        /// <summary>
        /// The standard Client Characteristic Configuration Descriptor (0x2902), which the
        /// notification and indication methods write to switch updates on or off.
        /// </summary>
        static Java.Util.UUID BTLEDescriptorId { get; } = Java.Util.UUID.FromString("00002902-0000-1000-8000-00805f9b34fb");
        BluetoothGatt Gatt { get; set; }
        public IList<BluetoothGattService> Services { get { return Gatt?.Services; } }
        /// <summary>
        /// One-slot semaphore that serializes GATT requests, because only one outstanding request
        /// per connection is handled here; it is created by Connect, so Connect must run before any
        /// other operation.
        /// </summary>
        SemaphoreSlim Mutex { get; set; }
        IDeviceStem Stem { get; set; }
        /// <summary>
        /// Pending result of the current MTU request; OnMtuChanged ignores callbacks while it is
        /// null.
        /// </summary>
        TCS<bool> MTUTCS { get; set; }
        int RequestedMTU = 517;
        /// <summary>
        /// Usable payload per write, kept as the negotiated MTU minus the 3-byte ATT header; the
        /// default 20 corresponds to the BLE minimum MTU of 23.
        /// </summary>
        public int MTU { get; set; } = 20;

        public void Connect(IDeviceStem stem)
        {
            Stem = stem;
            // The semaphore is taken immediately and held until OnServicesDiscovered releases it,
            // so later requests cannot start before discovery finishes.
            Mutex = new SemaphoreSlim(1);
            Mutex.Wait();
            Application.SynchronizationContext.Post(_ =>
            {
                // If the stem is not a DeviceStem or has no device, Gatt stays null and no
                // callbacks will follow.
                Gatt = (Stem as DeviceStem)?.DiscoveredObj?.Device?.ConnectGatt(Application.Context, false, this, BluetoothTransports.Le);
            }, null);
        }

        #region Connect
        /// <summary>
        /// Runs on a binder thread; exceptions are caught here because an async void method would
        /// otherwise crash the process.
        /// </summary>
        public override async void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
        {
            base.OnConnectionStateChange(gatt, status, newState);

            try
            {
                switch (newState)
                {
                    case ProfileState.Disconnected:
                        OnDisconnected();
                        break;
                    case ProfileState.Connected:
                        Gatt.DiscoverServices();
                        // RequestMTUAsync blocks on the semaphore still held from Connect, so the
                        // MTU request is only sent after OnServicesDiscovered releases it.
                        await RequestMTUAsync();
                        break;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(new Exception("Discover Services Exception", ex));
            }
        }

        public event EventHandler ServicesDiscovered;
        public override void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
        {
            base.OnServicesDiscovered(gatt, status);
            OnServicesDiscovered();
        }
        protected void OnServicesDiscovered()
        {
            ServicesDiscovered?.Invoke(this, EventArgs.Empty);
            // Releases the slot taken in Connect (or after a reconnect), letting the queued MTU
            // request proceed.
            Mutex.Release();
        }

        public async Task<bool> RequestMTUAsync()
        {
            await Mutex.WaitAsync();
            // The 5000 passed here is larger than the 1000 used by reads and writes.
            MTUTCS = new TCS<bool>("Set MTU", false, 5000);

            while (!Gatt?.RequestMtu(RequestedMTU) == true);

            return await MTUTCS.Task;
        }

        public override void OnMtuChanged(BluetoothGatt gatt, int mtu, [GeneratedEnum] GattStatus status)
        {
            base.OnMtuChanged(gatt, mtu, status);

            if (MTUTCS == null) return;

            // Status 133 is handled by reconnecting: the slot is released, the connection is
            // closed and reopened, the slot is taken again and a fresh MTU request is posted,
            // leaving MTUTCS pending for a later callback.
            if (status == (GattStatus)133)
            {
                Mutex.Release();

                ReconnectAfterFailure();

                // Blocking Wait rather than WaitAsync, because this override is synchronous.
                Mutex.Wait();

                Application.SynchronizationContext.Post(_ =>
                {
                    Gatt?.RequestMtu(RequestedMTU);
                }, null);
            }
            else
            {
                var success = true;
                // A result under 100 bytes is reported as failure, though MTU is still updated;
                // for example mtu 23 gives MTU 20 and false, while 517 gives 514 and true.
                if (mtu < 100 || MTUTCS.Task.IsCompleted)
                    success = false;

                MTU = mtu - 3;
                MTUTCS.TrySetResult(success);
                Mutex.Release();
            }
        }

        /// <summary>
        /// Closes the current connection and opens a new one on the application context, reusing
        /// this object as the callback so OnConnectionStateChange repeats discovery.
        /// </summary>
        private void ReconnectAfterFailure()
        {
            Gatt?.Close();

            Application.SynchronizationContext.Post(_ =>
            {
                Gatt = (Stem as DeviceStem)?.DiscoveredObj?.Device?.ConnectGatt(Application.Context, false, this, BluetoothTransports.Le);
            }, null);

            return;
        }

        public void Close()
        {
            if (Gatt == null) return;
            try
            {
                // Locks on the Gatt instance so concurrent Close calls do not dispose it twice;
                // the null check before the lock is outside it.
                lock (Gatt)
                {
                    // Looks up a method named refresh through Java reflection and invokes it only
                    // if the runtime exposes one.
                    var localRefresh = Gatt.Class.GetMethod("refresh");
                    if (localRefresh != null)
                        localRefresh.Invoke(Gatt);

                    Gatt.Disconnect();
                    Gatt.Close();

                    Gatt.Dispose();
                    Gatt = null;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            // Releases the semaphore so a caller waiting on it can continue once the connection is
            // gone.
            Mutex?.Release();
        }

        #endregion

        #region Reading & Writing

        TCS<byte[]> ReadTCS;
        TCS<bool> WriteTCS;
        TCS<bool> WriteDescriptorTCS;

        public async Task<byte[]> ReadValueAsync(BluetoothGattCharacteristic characteristic)
        {
            await Mutex?.WaitAsync();
            // Fallback value is an empty array, the same value set when the read request is
            // refused.
            ReadTCS = new TCS<byte[]>("Read BTLE Characteristic", new byte[0], 1000);

            try
            {
                // A false return means Android did not queue the read, so no callback will come
                // and the slot is released here instead.
                var success = Gatt.ReadCharacteristic(characteristic);
                if (!success)
                {
                    ReadTCS.TrySetResult(new byte[0]);
                    TrackFailure(characteristic, "Read Request");
                    Mutex?.Release();
                }
            }
            catch (Exception ex)
            {
                Mutex?.Release();
                Crashes.TrackError(new Exception("BTLE Read Characteristic Exception", ex));
            }

            return await ReadTCS.Task;
        }

        public override void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
        {
            base.OnCharacteristicRead(gatt, characteristic, status);
            // Completes with the characteristic's current value whatever the status, then frees
            // the slot for the next request.
            ReadTCS?.TrySetResult(characteristic.GetValue());
            Mutex?.Release();
        }

        public async Task<bool> WriteValueAsync(BluetoothGattCharacteristic characteristic, byte[] bytes)
        {
            await Mutex?.WaitAsync();
            WriteTCS = new TCS<bool>("Write BTLE Characteristic", false, 1000);
            try
            {
                // SetValue only changes the local copy; the remote write is sent by
                // WriteCharacteristic afterwards.
                var success = characteristic.SetValue(bytes);
                if (success == false)
                {
                    WriteTCS.TrySetResult(false);
                    TrackFailure(characteristic, "Set Local");
                    Mutex?.Release();
                }
                else
                {
                    if (Gatt.WriteCharacteristic(characteristic) == false)
                    {
                        WriteTCS.TrySetResult(false);
                        TrackFailure(characteristic, "Write Request");
                        Mutex?.Release();
                    }
                }
            }
            catch (Exception ex)
            {
                Mutex?.Release();
                Crashes.TrackError(new Exception("BTLE Write Characteristic Exception", ex));
            }

            return await WriteTCS.Task;
        }

        public async Task<bool> WriteValueNoResponseAsync(BluetoothGattCharacteristic characteristic, byte[] bytes)
        {
            await Mutex?.WaitAsync();
            WriteTCS = new TCS<bool>("Write BTLE Characteristic", false, 1000);
            try
            {
                // NoResponse writes still get an OnCharacteristicWrite callback on Android, which
                // completes WriteTCS and releases the slot.
                characteristic.WriteType = GattWriteType.NoResponse;
                var success = characteristic.SetValue(bytes);
                if (success == false)
                {
                    WriteTCS.TrySetResult(false);
                    TrackFailure(characteristic, "Set Local");
                    Mutex?.Release();
                }
                else
                {
                    if (Gatt.WriteCharacteristic(characteristic) == false)
                    {
                        WriteTCS.TrySetResult(false);
                        TrackFailure(characteristic, "Write Request");
                        Mutex?.Release();
                    }
                }
            }
            catch (Exception ex)
            {
                Mutex?.Release();
                Crashes.TrackError(new Exception("BTLE Write Characteristic Exception", ex));
            }

            return await WriteTCS.Task;
        }

        public override void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
        {
            base.OnCharacteristicWrite(gatt, characteristic, status);
            WriteTCS?.TrySetResult(status == GattStatus.Success);
            Mutex?.Release();
        }

        public async Task<bool> StartNotification(BluetoothGattCharacteristic characteristic)
        {
            await Mutex?.WaitAsync();
            WriteDescriptorTCS = new TCS<bool>("Write BTLE Start Notification Descriptor", false, 5000);
            try
            {
                var descriptor = characteristic.GetDescriptor(BTLEDescriptorId);
                // The descriptor write enables notifications on the remote device;
                // SetCharacteristicNotification only enables local delivery of them, so both are
                // done.
                descriptor.SetValue(BluetoothGattDescriptor.EnableNotificationValue.ToArray());
                var success = Gatt.SetCharacteristicNotification(characteristic, true);
                if (success == false)
                {
                    WriteDescriptorTCS.TrySetResult(false);
                    TrackFailure(characteristic, "SetNotification");
                    Mutex?.Release();
                }
                else
                {
                    if (Gatt.WriteDescriptor(descriptor) == false)
                    {
                        WriteDescriptorTCS.TrySetResult(false);
                        TrackFailure(characteristic, "WriteDescriptor");
                        Mutex?.Release();
                    }
                }
            }
            catch (Exception ex)
            {
                Mutex?.Release();
                Crashes.TrackError(new Exception("BTLE Start Notification Exception", ex));
            }

            return await WriteDescriptorTCS.Task;
        }

        public async Task<bool> StartIndication(BluetoothGattCharacteristic characteristic)
        {
            await Mutex?.WaitAsync();
            WriteDescriptorTCS = new TCS<bool>("Write BTLE Start Notification Descriptor", false, 1000);
            try
            {
                var descriptor = characteristic.GetDescriptor(BTLEDescriptorId);
                // Same sequence as StartNotification but writes the indication value, so the
                // remote device sends acknowledged updates.
                descriptor.SetValue(BluetoothGattDescriptor.EnableIndicationValue.ToArray());
                var success = Gatt.SetCharacteristicNotification(characteristic, true);
                if (success == false)
                {
                    WriteDescriptorTCS.TrySetResult(false);
                    TrackFailure(characteristic, "SetNotification");
                    Mutex?.Release();
                }
                else
                {
                    if (Gatt.WriteDescriptor(descriptor) == false)
                    {
                        WriteDescriptorTCS.TrySetResult(false);
                        TrackFailure(characteristic, "WriteDescriptor");
                        Mutex?.Release();
                    }
                }
            }
            catch (Exception ex)
            {
                Mutex?.Release();
                Crashes.TrackError(new Exception("BTLE Start Notification Exception", ex));
            }

            return await WriteDescriptorTCS.Task;
        }

        public async Task<bool> StopNotification(BluetoothGattCharacteristic characteristic)
        {
            await Mutex?.WaitAsync();
            WriteDescriptorTCS = new TCS<bool>("Write BTLE Stop Notification Descriptor", false, 1000);
            try
            {
                var descriptor = characteristic.GetDescriptor(BTLEDescriptorId);
                descriptor.SetValue(BluetoothGattDescriptor.DisableNotificationValue.ToArray());
                // Turns off local delivery before writing the disable value to the remote
                // descriptor.
                var success = Gatt.SetCharacteristicNotification(characteristic, false);
                if (success == false)
                {
                    WriteDescriptorTCS.TrySetResult(false);
                    TrackFailure(characteristic, "SetNotification");
                    Mutex?.Release();
                }
                else
                {
                    if (Gatt.WriteDescriptor(descriptor) == false)
                    {
                        WriteDescriptorTCS.TrySetResult(false);
                        TrackFailure(characteristic, "WriteDescriptor");
                        Mutex?.Release();
                    }
                }
            }
            catch (Exception ex)
            {
                Mutex?.Release();
                Crashes.TrackError(new Exception("BTLE Stop Notification Exception", ex));
            }

            return await WriteDescriptorTCS.Task;
        }

        public override void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status)
        {
            base.OnDescriptorWrite(gatt, descriptor, status);
            // Shared by the start and stop methods, since all three complete WriteDescriptorTCS.
            WriteDescriptorTCS?.TrySetResult(status == GattStatus.Success);
            Mutex?.Release();
        }

        public override void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
        {
            base.OnCharacteristicChanged(gatt, characteristic);
            CharacteristicChangedHandler(characteristic);
        }

        public event EventHandler<ArgsCharacteristicChanged> CharacteristicChangedEvent;
        protected void CharacteristicChangedHandler(BluetoothGattCharacteristic characteristic)
        {
            // Carries only the service and characteristic UUIDs parsed as Guids; the new value is
            // not passed in the event arguments.
            CharacteristicChangedEvent?.Invoke(this, new ArgsCharacteristicChanged(Guid.Parse(characteristic.Service?.Uuid?.ToString()), Guid.Parse(characteristic.Uuid?.ToString())));
        }

        #endregion

        public event EventHandler Disconnected;
        void OnDisconnected()
        {
            Disconnected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// CallerMemberName fills func with the calling method's name, for example WriteValueAsync,
        /// so each event shows which operation and step failed.
        /// </summary>
        static void TrackFailure(BluetoothGattCharacteristic characteristic, string step, [CallerMemberName] string func = null)
        {
            string analyticsName = "BTLE Communication Failure";
            var metaData = new Dictionary<string, string>
            {
                { "Characteristic", characteristic.Uuid.ToString() },
                { "Function", func },
                { "Step", step },
            };

            Analytics.TrackEvent(analyticsName, metaData);
        }
    }
}
