/*
 * Checks whether a set of orientable sensors sits at evenly spaced angles around a full circle.
 * InitAlignmentCheck resets every sensor's orientation and subscribes to updates of the list-level
 * angle measurement. Each update runs CheckAlignment. On its first successful pass, CheckAlignment
 * estimates which sensors read a mirrored angle. On every pass it marks each sensor's IsAligned
 * and publishes AllAligned. StopMountingCheck, which also runs on a curtain touch, unsubscribes
 * and turns IsCheckingAlignment off again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Quavatia.Models;
using Quavatia.Models.Devices.BLEClients;
using Quavatia.ViewModels.Sensor.Interfaces;

namespace Quavatia.ViewModels
{
    public class AlignmentViewModel : PopupViewModelBase
    {
        public AlignmentViewModel(IAlignableSensorList sensorListVM)
        {
            // Stays off until IsCheckingAlignment turns true, which happens only once orientations
            // have been estimated.
            CancelOnCurtainTouch = false;
            SensorListVM = sensorListVM;
            // The list-level angle measurement whose Updated event drives every alignment pass.
            MaximumAngleDeviation = SensorListVM.GetMeasurement[MeasurementType.Angle];
        }

        public IAlignableSensorList SensorListVM { get; }

        IList<IOrientableSensor> _Sensors;

        public IList<IOrientableSensor> Sensors
        {
            get => _Sensors;
            set
            {
                if (value != _Sensors)
                {
                    _Sensors = value;
                    OnPropertyChanged(nameof(Sensors));
                }
            }
        }

        public MeasurementViewModel MaximumAngleDeviation { get; set; }

        public int Accuracy => SensorListVM.MinimumAlignmentAccuracy;

        bool _AllAligned;

        public bool AllAligned
        {
            get => _AllAligned;
            set
            {
                if (value != _AllAligned)
                {
                    _AllAligned = value;
                    OnPropertyChanged(nameof(AllAligned));
                }
            }
        }

        bool _IsCheckingAlignment;

        /// <summary>
        /// Holds one swap flag per sensor, in Sensors order; null means the next update must try
        /// the estimate again.
        /// </summary>
        private bool[] SensorsOrientation;
        /// <summary>
        /// Guards only the one-time orientation estimate, so overlapping updates cannot both
        /// estimate and apply it.
        /// </summary>
        private object _lockingObject = new object();

        public bool IsCheckingAlignment
        {
            get => _IsCheckingAlignment;
            set
            {
                if (value != _IsCheckingAlignment)
                {
                    _IsCheckingAlignment = value;
                    // Mirrors the state to the sensor list and to the popup's curtain-touch cancel
                    // flag.
                    SensorListVM.IsCheckingAlignment = value;
                    CancelOnCurtainTouch = value;
                    OnPropertyChanged(nameof(IsCheckingAlignment));
                }
            }
        }

        /// <summary>
        /// Sensors must already be set. Clearing SensorsOrientation forces a fresh estimate on the
        /// next angle update.
        /// </summary>
        public void InitAlignmentCheck()
        {
            for (int i = 0; i < Sensors.Count; i++)
            {
                Sensors[i].SwappedOrientation = false;
            }

            SensorsOrientation = null;
            MaximumAngleDeviation.Measurement.Updated += AnglesUpdated;
        }

        public void StopMountingCheck()
        {
            MaximumAngleDeviation.Measurement.Updated -= AnglesUpdated;
            IsCheckingAlignment = false;
        }

        /// <summary>
        /// Publishes false on every update for which orientation estimation is not yet possible.
        /// </summary>
        private void AnglesUpdated(object sender, EventArgs e) => AllAligned = CheckAlignment();

        private bool CheckAlignment()
        {
            lock (_lockingObject)
            {
                if (SensorsOrientation is null)
                {
                    var orientations = EstimateOrientations();
                    if (orientations != null)
                    {
                        SetOrientations(orientations);
                    }
                    else
                    {
                        // Leaves every IsAligned flag untouched while angle or acceleration
                        // readings are still missing.
                        return false;
                    }
                }
            }

            var sensors = Sensors.ToList();

            // For example, 4 sensors give 90 degrees of expected spacing.
            double expectedAngleDifference = 360.0 / sensors.Count();

            bool[] alignedSensorsCheck = new bool[sensors.Count()];

            var orderedSensors = sensors.OrderBy(sensor => sensor.GetMeasurement[MeasurementType.Angle].Measurement.Ticks).ToList();//Ordering to minimize the basic differrence

            // Each sorted sensor in turn serves as the reference. Walking forward with
            // wrap-around, the k-th sensor is expected at reference + k·spacing mod 360 and counts
            // if it lies within Accuracy degrees. For example, with angles 10, 100, 195, 280 and
            // Accuracy 3, starting at 10 gives expected angles 10, 100, 190, 280, so three sensors
            // match.
            for (int startSensor = 0; startSensor < orderedSensors.Count(); startSensor++)
            {
                bool[] checkedSensorsIndex = new bool[sensors.Count()];

                int alignedSensorsCount = 0;

                var firstSensor = orderedSensors.ElementAt(startSensor);

                double angleAssumption = firstSensor.GetMeasurement[MeasurementType.Angle].Measurement.Ticks;

                for (int sensorCounted = 0; sensorCounted < orderedSensors.Count(); sensorCounted++)
                {
                    double similarAngleAssumption = (angleAssumption + sensorCounted * expectedAngleDifference) % 360;

                    var tempSensor = orderedSensors.ElementAt((sensorCounted + startSensor) % sensors.Count());

                    // Stores the raw angle on the sensor itself.
                    tempSensor.Angle = tempSensor.GetMeasurement[MeasurementType.Angle].Measurement.Ticks;

                    double angleDifference = Math.Abs(tempSensor.Angle - similarAngleAssumption);

                    if (angleDifference < Accuracy)
                    {
                        // Indexed by position in the unsorted list, so that the flags map back to
                        // the Sensors order.
                        checkedSensorsIndex[sensors.IndexOf(tempSensor)] = true;

                        alignedSensorsCount++;
                    }
                }

                // Keeps a start only when it has strictly more matches than the best so far, so
                // ties keep the earlier start. A count of 1 means only the reference matched
                // itself (its difference is zero for angles in [0,360)), so that count is ignored.
                if (alignedSensorsCheck.Where(aligned => aligned).Count() < alignedSensorsCount && alignedSensorsCount != 1)
                {
                    alignedSensorsCheck = checkedSensorsIndex;
                }
            }

            for (int i = 0; i < alignedSensorsCheck.Count(); i++)
            {
                sensors.ElementAt(i).IsAligned = alignedSensorsCheck[i];
            }

            // True only when every sensor belongs to the single best pattern.
            return alignedSensorsCheck.All(aligned => aligned);
        }

        private void SetOrientations(bool[] orientations)
        {
            SensorsOrientation = orientations;

            for (int i = 0; i < Sensors.Count; i++)
            {
                Sensors[i].SwappedOrientation = orientations[i];
            }

            // Once this is on, later updates skip estimation because SensorsOrientation is no
            // longer null.
            IsCheckingAlignment = true;
        }

        /// <summary>
        /// Returns null if any angle is NaN or any acceleration axis is still uninitialized.
        /// Otherwise it tries all 2^n combinations of replacing a sensor's angle with its mirror
        /// 180 − a, and picks the one whose sorted angles have adjacent gaps closest to 360/n.
        /// </summary>
        private bool[] EstimateOrientations()
        {
            var bases = new double[Sensors.Count];

            for (int i = 0; i < Sensors.Count; i++)
            {
                bases[i] = Sensors.ElementAt(i).GetMeasurement[MeasurementType.Angle].Measurement.Ticks;
            }

            if (bases.Any(value => double.IsNaN(value))) return null;


            foreach (var sensor in Sensors)
            {
                if (sensor.GetMeasurement[MeasurementType.XAcceleration].Measurement.Ticks == MotionMeasurementClient.UninitializedMeasurementValue ||
                    sensor.GetMeasurement[MeasurementType.YAcceleration].Measurement.Ticks == MotionMeasurementClient.UninitializedMeasurementValue ||
                    sensor.GetMeasurement[MeasurementType.ZAcceleration].Measurement.Ticks == MotionMeasurementClient.UninitializedMeasurementValue)
                {
                    return null;
                }
            }

            var swapEstimations = new List<bool[]>();

            // The count doubles with each sensor, since every combination is scored.
            double estimeationsCount = Math.Pow(2, Sensors.Count);

            for (int i = 0; i < estimeationsCount; i++)
            {
                // The first element is the highest bit. For example, n=3 and i=5 give "101", which
                // becomes [true,false,true].
                var boolArray = Convert.ToString(i, 2).PadLeft(Sensors.Count, '0').Select(x => x == '1').ToArray();

                swapEstimations.Add(boolArray);
            }

            double expectedAngleDifference = 360.0 / Sensors.Count;

            double bestSpacings = 360;

            var bestSwaps = new bool[Sensors.Count];

            foreach (var swaps in swapEstimations)
            {
                var estimations = new double[Sensors.Count];

                double measuredSpacings = 0;

                for (int i = 0; i < swaps.Length; i++)
                {
                    double coarseAngleOfInterest = (180 - bases[i]) % 360;

                    // Brings the mirror into [0,360). For example, a base of 200 gives -20, which
                    // becomes 340.
                    double refinedAngleOfInterest = coarseAngleOfInterest < 0 ? 360 + coarseAngleOfInterest : coarseAngleOfInterest;

                    estimations[i] = swaps[i] ? refinedAngleOfInterest : bases[i];
                }

                var orderedAngles = estimations.OrderBy(angle => angle).ToArray();

                // Sums the deviation of the n−1 inner gaps only; the wrap-around gap from the last
                // angle back to the first is not scored.
                for (int i = 0; i < orderedAngles.Length - 1; i++)
                {
                    measuredSpacings += Math.Abs(orderedAngles[i + 1] - orderedAngles[i] - expectedAngleDifference);
                }

                // Because the comparison is strict, ties keep the earlier combination, and if
                // nothing scores below 360 the all-false default stays. For example, with two
                // sensors both at 10 degrees, "01" scores |170−10−180| = 20 and wins first.
                if (measuredSpacings < bestSpacings)
                {
                    bestSpacings = measuredSpacings;

                    bestSwaps = swaps;
                }
            }

            return bestSwaps;
        }

        protected override Task OnCurtainTouched()
        {
            // Stops the check before the base curtain handling runs.
            StopMountingCheck();
            return base.OnCurtainTouched();
        }
    }
}
