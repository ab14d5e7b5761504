/*
 * Wraps a native GATT service: Init stores it and adds a BLECharacteristic for each of its
 * characteristics, keyed by the GUID parsed from the characteristic's UUID and sharing the given
 * GattWrapper; Dispose releases the native service.
 */
using System;
using Android.Bluetooth;
using DalroVex.Bluetooth;

namespace DalroVex.Droid
{
    public class BLEService : AbstractBTService
    {
        #region PROPERTY
        public BluetoothGattService NativeService { get; protected set; }

        #endregion

        #region CONSTRUCTOR

        #endregion

        #region ACCESSOR


        #endregion

        #region FUNCTION

        public void Init(GattWrapper gatt, BluetoothGattService service)
        {
            NativeService = service;

            foreach (BluetoothGattCharacteristic c in NativeService.Characteristics)
            {
                Characteristics.Add(Guid.Parse(c.Uuid.ToString()), new BLECharacteristic(gatt, c));
            }
        }

        public override void Dispose() => NativeService.Dispose();

        #endregion
    }
}
