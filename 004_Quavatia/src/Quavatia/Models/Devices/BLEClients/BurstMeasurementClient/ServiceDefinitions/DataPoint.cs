using DalroVex.Bluetooth;
using System;


namespace Quavatia.Models
{
    /// <summary>
    /// Holds the finished data points to be presented in the charts.
    /// </summary>
    struct DataPoint
    {
        public int SensorIndex { get; set; }

        /// <summary>
        /// Nullable, so a point may carry no value or timestamp.
        /// </summary>
        public double? Value { get; set; }

        public UInt32? Timestamp { get; set; }
    }
}
