// Part of the stand-in for Mono.Android's Bluetooth: the in-memory radio's air, the peripherals in range. A test or
// the host adds them; the LE scanner reports them and BluetoothDevice.ConnectGatt connects to them by address.
using System;
using System.Collections.Generic;

namespace Android.Bluetooth
{
    public static class BluetoothRadio
    {
        private static readonly object gate = new object();
        private static readonly List<Peripheral> peripherals = new List<Peripheral>();

        internal static event Action<Peripheral> PeripheralAdded;

        /// <summary>
        /// Brings a peripheral into range (replacing one at the same address); running scans report it.
        /// </summary>
        public static void Add(Peripheral peripheral)
        {
            if (peripheral == null)
            {
                throw new ArgumentNullException(nameof(peripheral));
            }
            Remove(peripheral.Address);
            lock (gate)
            {
                peripherals.Add(peripheral);
            }
            PeripheralAdded?.Invoke(peripheral);
        }

        /// <summary>
        /// Takes the peripheral at this address out of range; its connections drop.
        /// </summary>
        public static bool Remove(string address)
        {
            Peripheral peripheral;
            lock (gate)
            {
                peripheral = Find(address);
                if (peripheral == null)
                {
                    return false;
                }
                peripherals.Remove(peripheral);
            }
            foreach (var gatt in peripheral.Connections())
            {
                gatt.Drop();
            }
            return true;
        }

        internal static Peripheral Find(string address)
        {
            lock (gate)
            {
                return peripherals.Find(p => string.Equals(p.Address, address, StringComparison.OrdinalIgnoreCase));
            }
        }

        internal static Peripheral[] InRange()
        {
            lock (gate)
            {
                return peripherals.ToArray();
            }
        }
    }
}
