/*
 * Wraps a SensorModelBase for binding: builds a measurement view model for each model measurement,
 * exposes them by MeasurementType, and derives readiness, status and damage flags from the model.
 * IsEnabled reads and writes the model's flag and keeps the last requested value so RefreshEnable
 * can push it back later. MeasurementsUpdated refreshes one measurement's text and then copies the
 * model's status, which raises notifications for the dependent flags.
 */
using System;
using System.Linq;
using Quavatia.Models;
using Quavatia.Util;
using System.Collections;
using System.Collections.Generic;
using Quavatia.ViewModels.Sensor.Interfaces;
namespace Quavatia.ViewModels.Sensor
{
    public class SensorViewModelBase : ViewModelBase, ISensorViewModel
    {
        public string ID { get; set; }
        public SensorViewModelBase(SensorModelBase sensor) 
        {
            Sensor = sensor;
            if (Sensor.Measurements != null)
            {
                // List measurements get a MeasurementListViewModel and all others a plain
                // MeasurementViewModel; when the model has no measurements, the initializer's
                // empty list stays.
                Measurements = Sensor.Measurements
                    .Select(meas => meas is MeasurementListModel 
                        ? new MeasurementListViewModel(meas) as MeasurementViewModel
                        : new MeasurementViewModel(meas))
                    .ToList();
            }
        }   
        public SensorModelBase Sensor { get;  }
        public IList<MeasurementViewModel> Measurements { get; } = new List<MeasurementViewModel>();

        private XAMLAccesibleDictionary<MeasurementType, MeasurementViewModel> _GetMeasurement;
        public XAMLAccesibleDictionary<MeasurementType, MeasurementViewModel> GetMeasurement 
        {
            get
            {
                // Rebuilt only on a count change; replacing an item in Measurements without
                // changing the count keeps the old lookup entry.
                if (_GetMeasurement == null || Measurements.Count != _GetMeasurement.Count)
                {
                    _GetMeasurement = new XAMLAccesibleDictionary<MeasurementType, MeasurementViewModel> ();
                    foreach (var measurement in Measurements) 
                        _GetMeasurement.Add(measurement.Type, measurement);
                }
                return _GetMeasurement;
            }
        }
        string _Label;
        public virtual string Label
        {
            get { return _Label; }
            set
            {
                if (value != _Label)
                {
                    _Label = value;
                    OnPropertyChanged();
                }
            }
        }
        SensorStatus _Status;
        public SensorStatus Status
        {
            get
            {
                return _Status;
            }
            set
            { 
                if (value != _Status)
                {
                    _Status = value;
                    // The derived flags are notified before Status itself, including IsEnabled,
                    // which reads the model.
                    OnPropertyChanged(nameof(IsReady));
                    OnPropertyChanged(nameof(IsDisconnected));
                    OnPropertyChanged(nameof(IsLowBatt));
                    OnPropertyChanged(nameof(IsDamaged));
                    OnPropertyChanged(nameof(IsEnabled));
                    OnPropertyChanged();
                }
            }
        }

        bool _IsSelected;
        public bool IsSelected
        {
            get => _IsSelected;
            set
            {
                if (value != _IsSelected)
                {
                    _IsSelected = value;
                    OnPropertyChanged();
                }
            }
        }

        bool _IsEnabled = true;
        public bool IsEnabled
        {
            get  => Sensor.IsEnabled;
            set  
            {
                // Recorded even when the value equals the model's, so RefreshEnable later restores
                // the last requested value.
                _IsEnabled = value; // Cache for refreshing
                if (value != Sensor.IsEnabled) 
                {
                    Sensor.IsEnabled = value;
                    // Any change of enablement clears the selection.
                    IsSelected = false;
                    OnPropertyChanged(nameof(IsReady));
                    OnPropertyChanged(nameof(IsDisconnected));
                    OnPropertyChanged(nameof(IsLowBatt));
                    OnPropertyChanged(nameof(IsDamaged));
                    OnPropertyChanged(nameof(IsEnabled));
                }
            }
        }
        /// <summary>
        /// Writes the model directly, bypassing the setter, so no change notifications are raised
        /// and IsSelected is left as is; with the default true, a sensor never set through this
        /// view model gets enabled.
        /// </summary>
        public virtual void RefreshEnable() => Sensor.IsEnabled = _IsEnabled;
        public bool IsReady => Sensor.IsReady;

        public bool IsDisconnected => Status == SensorStatus.Disconnected;
        public bool IsLowBatt => Status == SensorStatus.LowBatt;
        /// <summary>
        /// Damage includes DamagedAndLowBatt, whereas IsLowBatt is true only for LowBatt itself.
        /// </summary>
        public bool IsDamaged => Status == SensorStatus.Damaged || Status == SensorStatus.DamagedAndLowBatt;

        public virtual void MeasurementsUpdated(MeasurementType type, MeasurementFormatter formatter)
        {
            // Types this sensor doesn't have are ignored, and status isn't refreshed for them.
            if (!GetMeasurement.TryGetValue(type, out MeasurementViewModel meas)) return;

            // When not ready, the value text is cleared and the formatter left unchanged.
            if (!IsReady) meas.ValueString = null;
            else
            {
                meas.Formatter = formatter;
                meas.Update();
            }
            // Runs for every handled type; the Status setter raises nothing if the model's status
            // is unchanged.
            StatusUpdated();
        }

        public virtual void StatusUpdated()
        {
            Status = Sensor.Status;
        }
    }
}
