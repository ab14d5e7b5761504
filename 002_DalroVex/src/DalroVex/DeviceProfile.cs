using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace DalroVex
{
    /// <summary>
    /// Metadata based on advertisement
    /// </summary>
    public class DeviceProfile
    {
        /// <summary>
        /// Maps advertised 16-bit company ids to Manufacturer; ids not listed have no entry here.
        /// </summary>
        public static Dictionary<ushort, Manufacturer> ManufacturerIds { get; } = new Dictionary<ushort, Manufacturer>()
        {
            { 0x0059, Manufacturer.Nordic}, // 89
            { 0x0BE8, Manufacturer.Quavatia }, // 3048
        };
        public enum Manufacturer
        {
            /// <summary>
            /// Alias names share the value of their target, so Daytum == Quavatia and Intrummit ==
            /// Nordic.
            /// </summary>
            Nordic, Quavatia,
            // The names the app's device filters use: its sensors advertise under the maker's company id, the DFU
            // bootloader under Nordic's.
            Alrania = Quavatia, BelvoVo = Quavatia, Daytum = Quavatia, QE = Quavatia, Intrummit = Nordic
        }
        /// <summary>
        /// Null is a value of its own: a DeviceProfileFilter with null matches only advertisements
        /// whose ManufacturerID is also null.
        /// </summary>
        public Manufacturer? ManufacturerID { get; set; } = null;
        byte[] _DeviceModelID {get;set;}
        public byte[] DeviceModelID { get { return _DeviceModelID; } set { _DeviceModelID = value; } }
        public byte[] Info { get; set; }
        public PhysicalAddress MacAddress { get; set; }

    }
}
