/*
 * Android device that drives a GattWrapper. Connect subscribes to the wrapper's service-discovery,
 * characteristic-change and disconnect events and then connects using the stem; Close unsubscribes
 * and closes it. When services are discovered, each native service is wrapped in a BLEService and
 * stored by its UUID before OnServicesReady is raised. Characteristic changes are routed back to
 * the matching BLECharacteristic.
 */
using System;
using Android.Bluetooth;
using Microsoft.AppCenter.Crashes;
using DalroVex.Bluetooth;

namespace DalroVex.Droid
{
    public class BLEDevice : BLEDeviceBase
    {
        #region PROPERTY

        /// <summary>
        /// Android Native Wrapper Class
        /// </summary>
        private GattWrapper GattW { get; } = new GattWrapper();

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Initiate Device by DeviceStem
        /// </summary>
        public BLEDevice(IDeviceStem stem) : base(stem)
        {
        }
        #endregion

        #region FUNCTION

        protected override void Connect()
        {
            // register all event listener to gatt wrapper object
            GattW.ServicesDiscovered += OnServicesDiscovered;
            GattW.CharacteristicChangedEvent += OnCharacteristicChanged;
            GattW.Disconnected += OnDisconnected;

            // The handlers are attached before connecting so that events raised by the connection
            // already have listeners.
            GattW.Connect(Stem);
        }

        /// <summary>
        /// Event emited by Gatt
        /// </summary>
        private void OnServicesDiscovered(object sender, EventArgs e)
        {
            try
            {
                foreach (BluetoothGattService s in GattW.Services)
                {
                    var service = new BLEService();
                    service.Init(GattW, s);
                    Services.Add(Guid.Parse(s.Uuid.ToString()), service);
                }
                OnServicesReady();
            }
            catch (Exception ex)
            {
                // Any failure while building the service map is reported here, and OnServicesReady
                // is then not raised.
                Crashes.TrackError(new Exception("Initialize Services Exception", ex));
            }
        }

        protected override void Close()
        {
            base.Close();

            GattW.Disconnected -= OnDisconnected;
            GattW.CharacteristicChangedEvent -= OnCharacteristicChanged;
            GattW.ServicesDiscovered -= OnServicesDiscovered;
            GattW.Close();
        }

        protected void OnCharacteristicChanged(object sender, ArgsCharacteristicChanged args)
        {
            // Events whose service or characteristic ID is not in the map, or whose characteristic
            // is not a BLECharacteristic, are ignored.
            if (Services.TryGetValue(args.ServiceId, out var service) &&
                service.Characteristics.TryGetValue(args.CharacteristicId, out var characteristic))
            {
                (characteristic as BLECharacteristic)?.OnValueChange();
            }
        }
        #endregion
    }
}
