using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DalroVex
{
    /// <summary>
    /// Subclasses should have a more convenient way to parse, and access thid info
    /// </summary>
    public class AdvertisementInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Raw advertisement bytes from the stem; parsed only when Info is read or Update sees
        /// changed bytes.
        /// </summary>
        byte[] BinaryAdvertisementInfo { get; set; }
        Dictionary<string, object> _Info;
        /// <summary>
        /// Parses lazily on first read. While ParseBinaryInfo is unset or returns null, Info stays
        /// null and every read parses again.
        /// </summary>
        public Dictionary<string, object> Info { get {
                if (_Info == null) Parse();
                return _Info;
            } set {
                _Info = value;
            } }

        /// <summary>
        /// Assign to interpret raw bytes from a device advertisement when someone accesses the Info, or Update()
        /// </summary>
        public Func<byte[], Dictionary<string, object>> ParseBinaryInfo { get; set; }

        void Parse()
        {
            Info = ParseBinaryInfo?.Invoke(BinaryAdvertisementInfo);
        }

        /// <summary>
        /// Updates info maintained here
        /// </summary>
        /// <param name="stem"></param>
        public void Update(IDeviceStem stem)
        {
            // Identical bytes skip the reparse, so a parsed Info survives repeated advertisements.
            bool update = !BinaryAdvertisementInfo.SequenceEqual(stem.AdvertisementInfo);
            if (update)
            {
                BinaryAdvertisementInfo = stem.AdvertisementInfo;
                Parse();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Keeps the stem's bytes without parsing, so ParseBinaryInfo can still be assigned after
        /// construction.
        /// </summary>
        public AdvertisementInfo(IDeviceStem stem)
        {
            BinaryAdvertisementInfo = stem.AdvertisementInfo;
        }
    }
}
