/*
 * Holds a sensor's status, enabled flag and measurements, and raises Updated whenever the status
 * or the flag is set.
 */
using Quavatia.Util;
using System;
using System.Collections.Generic;
using Xamarin.Forms.Internals;

namespace Quavatia.Models
{
    public class SensorModelBase
    {
        public event EventHandler Updated;
        protected void OnUpdated() => Updated?.Invoke(this, EventArgs.Empty);

        private SensorStatus _Status;
        public SensorStatus Status
        {
            get
            {
                // A disabled sensor reports NotPresent unless it is Updating, so IsReady is always
                // false for it.
                return (_IsEnabled || _Status == SensorStatus.Updating) ? _Status : SensorStatus.NotPresent;
            }
            set
            {
                _Status = value;
                OnUpdated();
            }
        }

        public bool IsReady => (Status == SensorStatus.Connected) || (Status == SensorStatus.Synchronized) || (Status == SensorStatus.LowBatt);

        private bool _IsEnabled = true;
        public bool IsEnabled 
        {
            get => _IsEnabled;
            set
            {
                _IsEnabled = value;
                // Pushes the flag to every measurement so that the list Procs drop them. Updated
                // is raised even when the value does not change.
                Measurements.ForEach(meas => meas.IsParentEnabled = value);
                OnUpdated();
            }
        }
        public IList<MeasurementModel> Measurements { get; } = new List<MeasurementModel>();
    }
}
