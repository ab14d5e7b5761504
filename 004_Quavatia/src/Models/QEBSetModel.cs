/*
 * QESetModelBase keeps a sensor list and a factory that IncreaseSensorList calls to append one
 * sensor. Without a factory, each new sensor holds a single strain measurement. QEBSetModel uses
 * that default and starts with eight sensors, and its delegates keep only their first assigned
 * value.
 */
using System;
using System.Threading.Tasks;
using Quavatia.Models.Sensors;
using static Quavatia.Models.SensorModelBase;

namespace Quavatia.Models
{
    public class QEBSetModel : QESetModelBase
    {
        public QEBSetModel() : base()
        {
            for (int i = 0; i < 8; i++) IncreaseSensorList();
        }

        private Func<SensorModelBase, Task<bool>> _MapSensor;
        public Func<SensorModelBase, Task<bool>> MapSensor 
        { 
            get => _MapSensor;
            set 
            {
                // Later assignments are silently ignored, so the first handler wired up stays in
                // place.
                if(_MapSensor == null) _MapSensor = value;
            } 
        }
        private Action _CancelMapping;
        public Action CancelMapping 
        {
            get => _CancelMapping;
            set
            {
                if (_CancelMapping == null) _CancelMapping = value;
            }
        }
    }

    public class QESetModelBase 
    {
        private Func<Task> _Reset;
        private Func<SensorModelBase>  CreateNewSensor;
        public QESetModelBase(Func<SensorModelBase> createNewSensor = null)
        {
            Sensors = new System.Collections.Generic.List<SensorModelBase>();
            CreateNewSensor = createNewSensor ?? CreateBaseSensor;
        }

        public System.Collections.Generic.List<SensorModelBase> Sensors { get; }
        /// <summary>
        /// The factory runs on every call, so each added sensor gets its own measurement objects.
        /// </summary>
        public void IncreaseSensorList() => Sensors.Add(CreateNewSensor());
        public Func<Task> Reset 
        { 
            get => _Reset;
            set 
            {
                if (_Reset == null) _Reset = value;
            } 
        }

        private static Func<SensorModelBase> CreateBaseSensor = () => 
        { 
            SensorModelBase sensor = new SensorModelBase();
            sensor.Measurements.Add(new MeasurementModel { Type = MeasurementType.Strain });
            return sensor;
        };
    }
}
