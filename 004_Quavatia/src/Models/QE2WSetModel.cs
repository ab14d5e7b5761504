/*
 * Builds the sensor set for this setup. Each sensor from CreateQE2WSensor carries a strain
 * measurement, X/Y/Z acceleration and an angle derived from the acceleration values. The init,
 * stop, burst and plotting delegates are write-once: the first assignment sticks and later ones
 * are ignored. Init and stop are wrapped so that MotionClientStatus passes through a transitional
 * state while the supplied function is awaited. Unlike QEBSetModel, the constructor adds no
 * sensors.
 */
using Quavatia.Models.Sensors;
using Quavatia.ViewModels.SystemSpecific.QE;
using Quavatia.ViewModels.SystemSpecific.QE.QE2008;
using System;
using System.Threading.Tasks;
using static Quavatia.Models.MeasurementListModel;
using static Quavatia.Models.QEBSetModel;
using static Quavatia.Models.SensorModelBase;

namespace Quavatia.Models
{
    public class QE2WSetModel : QESetModelBase
    {
        public QE2WSetModel() : base(CreateQE2WSensor) { }

        #region MotionClientStaric
        public static Func<SensorModelBase> CreateQE2WSensor = () => 
        {
            MeasurementModel x = new MeasurementModel { Type = MeasurementType.XAcceleration };
            MeasurementModel y = new MeasurementModel { Type = MeasurementType.YAcceleration };
            MeasurementModel z = new MeasurementModel { Type = MeasurementType.ZAcceleration };
            var sensor = new QE2008Sensor();
            sensor.Measurements.Add(new MeasurementModel { Type = MeasurementType.Strain });
            sensor.Measurements.Add(x);
            sensor.Measurements.Add(y);
            sensor.Measurements.Add(z);
            // The angle list shares the x, y and z instances added above, so their updates drive
            // it. The swap filter's status function always returns false, so Map leaves angles
            // unchanged.
            sensor.Measurements.Add(new MeasurementListModel { Type = MeasurementType.Angle, Proc = MeasurementListModel.AngleRespectFromGravity, Children = new System.Collections.Generic.List<MeasurementModel> { x, y, z }, Filters = { new QEAngleOrientationSwap { GetFilterStatus = () => false } } });
            sensor.DefaultLEDConfig = new LEDBlink { Color = System.Drawing.Color.Blue, OnTime = 100, OffTime = 3000 };
            return sensor;
        };

        public class QEAngleOrientationSwap : IFilter 
        {
            public Func<bool> GetFilterStatus { get; set; }
            public bool IsEnabled => GetFilterStatus?.Invoke() ?? false;
            /// <summary>
            /// Mirrors an angle about 90 degrees and brings the result into 0..360, because C# %
            /// keeps the dividend's sign. For example, 30 gives 150, and 200 gives -20 and then
            /// 340.
            /// </summary>
            public double Map(double value)
            {
                var valueMapped = value;
                if (IsEnabled)
                {
                    valueMapped = (180 - value) % 360;
                    valueMapped = valueMapped >= 0 ? valueMapped : 360 + valueMapped;
                };
                return valueMapped;
            }
        }

        #endregion


        private ClientStatus _MotionClientStatus;
        public event EventHandler MotionClientStatusChanged;
        public ClientStatus MotionClientStatus
        {
            get { return _MotionClientStatus; }
            set
            {
                // Assigning the same status again raises no event, so listeners are notified only
                // of real transitions.
                if (value != _MotionClientStatus) 
                {
                    _MotionClientStatus = value;
                    MotionClientStatusChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private Func<Task> _InitMotionClient;
        public Func<Task> InitMotionClient 
        { 
            get => _InitMotionClient;
            set 
            { 
                // The getter returns this wrapper, not the assigned function. If the awaited task
                // faults, the status stays StartingUp and the exception reaches the caller.
                if (_InitMotionClient == null) _InitMotionClient = async () => 
                {
                    MotionClientStatus = ClientStatus.StartingUp;
                    await value();
                    MotionClientStatus = ClientStatus.On;
                }; 
            } 
        }

        private Func<Task> _StopMotionClient;
        public Func<Task> StopMotionClient
        {
            get => _StopMotionClient;
            set
            {
                // Follows the same pattern as init: the status is ShuttingDown while the function
                // is awaited and Off once it completes.
                if (_StopMotionClient == null) _StopMotionClient = async () =>
                {
                    MotionClientStatus = ClientStatus.ShuttingDown;
                    await value();
                    MotionClientStatus = ClientStatus.Off;
                };
            }
        }

        private Func<int, Task<bool>> _AcquireBurst;
        public Func<int, Task<bool>> AcquireBurst
        {
            get => _AcquireBurst;
            set
            {
                if(_AcquireBurst == null) _AcquireBurst = value;
            }
        }

        private Func<BurstStatus, double?, Task<bool>> _ReadAndPlotBurstMeasurements;
        public Func<BurstStatus, double?, Task<bool>> ReadAndPlotBurstMeasurements 
        {
            get => _ReadAndPlotBurstMeasurements;
            set
            {
                if (_ReadAndPlotBurstMeasurements == null) _ReadAndPlotBurstMeasurements = value;
            }
        }

        public enum ClientStatus
        {
            Off = 0,
            ShuttingDown = 1,
            StartingUp = 2,
            On = 3,
        }
    }
}
