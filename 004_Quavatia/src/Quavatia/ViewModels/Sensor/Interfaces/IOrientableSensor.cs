/*
 * A sensor whose swapped orientation, angle and alignment flag can be set, with its measurements
 * looked up by measurement type.
 */
using Quavatia.Models;
using Quavatia.Util;

namespace Quavatia.ViewModels.Sensor.Interfaces
{
    public interface IOrientableSensor
    {
        bool SwappedOrientation { get; set; }
        double Angle { get; set; }
        bool IsAligned { get; set; }
        XAMLAccesibleDictionary<MeasurementType, MeasurementViewModel> GetMeasurement { get; }
    }
}
