using Quavatia.Models;
using Quavatia.ViewModels.Sensor.Interfaces;

namespace Quavatia.ViewModels
{
    /// <summary>A chart series and the sensor and measurement it shows.</summary>
    public struct Pair
    {
        public ISensorViewModel DataSource;
        public SeriesViewModel Series;
        public MeasurementType MeasurementType;
    }
}
