using System;
using System.Linq;


namespace Quavatia.Models
{
    /// <summary>
    /// Contains the metadata concerning the data to be received in a burst measurement operation.
    /// </summary>
    class DataInfo
    {
        /// <summary>
        /// Byte layout: [0] sensor index, [1] selected type, [2..5] start index, [6..9] end index,
        /// both read in host byte order, so ten bytes total.
        /// </summary>
        public static readonly int NotificationLength = 10;

        private byte[] Info;


        public DataInfo(byte[] dataInfo)
        {
            Info = dataInfo;
        }

        public int SensorIndex
        {
            get { return Info[0]; }
        }

        public int SelectedType
        {
            get { return Info[1]; }
        }

        public UInt32 StartIndex
        {
            get { return BitConverter.ToUInt32(Info.Skip(2).Take(4).ToArray(), 0); }
        }

        public UInt32 EndIndex
        {
            get { return BitConverter.ToUInt32(Info.Skip(6).Take(4).ToArray(), 0); }
        }
    }
}
