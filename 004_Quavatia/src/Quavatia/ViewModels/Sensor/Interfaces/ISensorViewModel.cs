/*
 * A sensor as views bind to it: label, enabled and ready state, status, the underlying sensor
 * model, and its measurements both by type and as a list. Bindings are notified through
 * INotifyPropertyChanged, and RefreshEnable, MeasurementsUpdated and StatusUpdated are the calls
 * that feed it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Quavatia.Models;
using Quavatia.Util;

namespace Quavatia.ViewModels.Sensor.Interfaces
{
    public interface ISensorViewModel : INotifyPropertyChanged
    {
        string Label { get; set; }
        bool IsEnabled { get; set; }
        bool IsReady { get; }
        SensorStatus Status { get; }
        SensorModelBase Sensor { get; }
        XAMLAccesibleDictionary<MeasurementType, MeasurementViewModel> GetMeasurement { get; }
        IList<MeasurementViewModel> Measurements { get; }

        void RefreshEnable();
        void MeasurementsUpdated(MeasurementType type, MeasurementFormatter formatter);
        void StatusUpdated();
    }
}
