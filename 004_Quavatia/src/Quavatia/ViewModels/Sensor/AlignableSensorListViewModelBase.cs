/*
 * A sensor-list view model that also tracks whether its sensors are aligned. Both constructors
 * build an AlignmentViewModel over the child sensors. After each angle measurement update,
 * AreSensorsAligned is recomputed by comparing the angle measurement's Ticks with
 * MinimumAlignmentAccuracy, and that flag only moves while IsCheckingAlignment is true.
 */
using System;
using System.Linq;
using Quavatia.Models;
using Quavatia.Util;
using System.Collections.Generic;
using Quavatia.ViewModels.Sensor.Interfaces;
using System.Runtime.CompilerServices;

namespace Quavatia.ViewModels.Sensor
{
    class AlignableSensorListViewModelBase : SensorListViewModel, IAlignableSensorList
    {
        /// <summary>
        /// Children are converted with "as", so a child that isn't an IOrientableSensor becomes a
        /// null entry and the Sensors list keeps the same length and order as Children.
        /// </summary>
        public AlignableSensorListViewModelBase(SensorListModel sensor, Func<SensorModelBase, ISensorViewModel> getViewModel = null) : base(sensor, getViewModel)
            => AlignmentModel = new AlignmentViewModel(this)
            {
                Sensors = Children.Select(s => s as IOrientableSensor).ToList()
            };
        public AlignableSensorListViewModelBase(SensorListModel sensor, IReadOnlyList<ISensorViewModel> children) : base(sensor, children)
            => AlignmentModel = new AlignmentViewModel(this)
            {
                Sensors = Children.Select(s => s as IOrientableSensor).ToList()
            };
        public AlignmentViewModel AlignmentModel { get; }
        /// <summary>
        /// Threshold compared with the angle measurement's Ticks; the comparison is strict, so
        /// Ticks of 7 counts as not aligned.
        /// </summary>
        public const int DefaultAlignmentAccuracy = 7;
        int _MinimumAlignmentAccuracy = DefaultAlignmentAccuracy;
        public int MinimumAlignmentAccuracy
        {
            get => _MinimumAlignmentAccuracy;
            set
            {
                if (value != _MinimumAlignmentAccuracy)
                {
                    _MinimumAlignmentAccuracy = value;
                    OnPropertyChanged();
                }
            }
        }

        bool _IsCheckingAlignment;
        public bool IsCheckingAlignment
        {
            get => _IsCheckingAlignment;
            set
            {
                if (value != _IsCheckingAlignment)
                {
                    _IsCheckingAlignment = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Starts true, so before any checking the list reads as aligned.
        /// </summary>
        bool _AreSensorsAligned = true;
        public bool AreSensorsAligned
        {
            get => _AreSensorsAligned;
            set
            {
                // Writes are ignored while not checking; turning checking off freezes the last
                // value, which changes again only on the next Angle update after checking resumes.
                if (value != _AreSensorsAligned && IsCheckingAlignment)
                {
                    _AreSensorsAligned = value;
                    OnPropertyChanged();
                }
            }
        }
        public override void MeasurementsUpdated(MeasurementType type, MeasurementFormatter formatter)
        {
            // The base call updates the measurement first, so the Ticks read below are the fresh
            // value.
            base.MeasurementsUpdated(type, formatter);
            // Example: Ticks 5 with the default 7 gives aligned; Ticks 7 or more gives not
            // aligned.
            if (type == MeasurementType.Angle) AreSensorsAligned = GetMeasurement[MeasurementType.Angle].Measurement.Ticks < MinimumAlignmentAccuracy;
        }
    }
}
