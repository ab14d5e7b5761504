/*
 * Event arguments naming the service and characteristic GUIDs of a changed value; BLEDevice uses
 * this pair to find the BLECharacteristic to notify.
 */
using System;
using Android.Bluetooth;

namespace DalroVex.Droid
{
    /// <summary>
    /// Characteristics Changed event to propagate to BLE Device level 
    /// </summary>
    public class ArgsCharacteristicChanged : EventArgs
    {
        #region PROPERTY

        public Guid ServiceId { get; protected set; }
        public Guid CharacteristicId { get; protected set; }
        #endregion

        #region CONSTRUCTOR

        public ArgsCharacteristicChanged(Guid service, Guid characteristic)
        {
            ServiceId = service;
            CharacteristicId = characteristic;
        }

        #endregion
    }
}
