/*
 * Wraps one Android GATT characteristic and forwards every read, write and notification request to
 * the shared GattWrapper, passing the native characteristic along. Writes are split into chunks no
 * larger than the wrapper's MTU and sent one after another. Incoming value changes arrive through
 * OnValueChange, which BLEDevice calls, and are raised as a BTNotification carrying the native
 * characteristic's current value.
 */
using System;
using System.Threading.Tasks;
using Android.Bluetooth;
using DalroVex.Bluetooth;

namespace DalroVex.Droid
{
    public class BLECharacteristic : AbstractBTCharacteristic
    {
        #region PROPERTY

        public GattWrapper GattWrapper;
        public BluetoothGattCharacteristic NativeCharacteristic;

        /// <summary>
        /// Chunk size for writes, read from the wrapper on each access rather than stored here.
        /// </summary>
        public int DROID_MAX => GattWrapper.MTU;

        #endregion

        #region CONTRUCTOR

        public BLECharacteristic(GattWrapper gatt, BluetoothGattCharacteristic droidCharacteristic)
        {
            GattWrapper = gatt;
            NativeCharacteristic = droidCharacteristic;
        }

        #endregion

        #region METHOD

        public void OnValueChange()
        {
            OnNotification(new BTNotification(NativeCharacteristic.GetValue()));
        }

        public override async Task<bool> StartNotification() => await GattWrapper.StartNotification(NativeCharacteristic);
        public override async Task<bool> StopNotification() => await GattWrapper.StopNotification(NativeCharacteristic);

        /// <summary>
        /// Sends ceil(length / DROID_MAX) chunks in order and stops at the first write that reports
        /// false. Example: 50 bytes with DROID_MAX 20 gives three writes of 20, 20 and 10 bytes; an
        /// empty array sends nothing and returns true.
        /// </summary>
        public override async Task<bool> WriteValueAsync(byte[] bytes)
        {
            for (int iterator = 0; iterator != Math.Ceiling((double)bytes.Length / DROID_MAX); iterator++)
            {
                var subBytes = new byte[Math.Min(DROID_MAX, bytes.Length - iterator * DROID_MAX)];
                Buffer.BlockCopy(bytes, iterator * DROID_MAX, subBytes, 0, subBytes.Length);
                if (!await GattWrapper.WriteValueAsync(NativeCharacteristic, subBytes)) return false;
            }
            return true;
        }

        public override async Task<byte[]> ReadValueAsync() => await GattWrapper.ReadValueAsync(NativeCharacteristic);
        public override async Task<bool> StartNotificationIndicate() => await GattWrapper.StartIndication(NativeCharacteristic);
        /// <summary>
        /// Same chunking and early stop as WriteValueAsync, but each chunk goes through the
        /// wrapper's no-response write.
        /// </summary>
        public override async Task<bool> WriteValueAsyncWithoutResponse(byte[] bytes)
        {
            for (int iterator = 0; iterator != Math.Ceiling((double)bytes.Length / DROID_MAX); iterator++)
            {
                var subBytes = new byte[Math.Min(DROID_MAX, bytes.Length - iterator * DROID_MAX)];
                Buffer.BlockCopy(bytes, iterator * DROID_MAX, subBytes, 0, subBytes.Length);
                if (!await GattWrapper.WriteValueNoResponseAsync(NativeCharacteristic, subBytes)) return false;
            }
            return true;
        }

        #endregion
    }
}
