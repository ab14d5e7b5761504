/*
 * Combines several sensors into one status. The status is recomputed when the child list is
 * replaced or any child raises Updated, and each new status raises this model's own Updated.
 */
using System.Collections.Generic;
using System.Linq;
using static Quavatia.Models.SensorModelBase;

namespace Quavatia.Models
{
    public class SensorListModel : SensorModelBase
    {
        private List<SensorModelBase> _Children;
        public List<SensorModelBase> Children 
        {
            get => _Children; 
            set 
            {
                if (_Children != null)
                {
                    foreach (var ch in _Children) ch.Updated -= Sensor_Updated;
                }
                _Children = value;
                Status = UpdateStatus();
                if (_Children != null) 
                {
                    foreach (var ch in _Children) ch.Updated += Sensor_Updated;
                }
            }
        }

        private void Sensor_Updated(object sender, System.EventArgs e) => Status = UpdateStatus();

        /// <summary>
        /// No children gives Disconnected, and a single child's status passes straight through.
        /// With more children, disabled ones are skipped and any enabled child that is not ready
        /// gives Disconnected; otherwise, including when all are disabled, the result is Connected.
        /// </summary>
        private SensorStatus UpdateStatus()
        {
            switch (Children?.Count() ?? 0)
            {
                case 0: 
                    return SensorStatus.Disconnected;
                case 1: 
                    return Children.ElementAt(0).Status;
                default:
                    foreach (SensorModelBase sensor in Children.Where(s => s.IsEnabled))
                    {
                        if (!sensor.IsReady) return SensorStatus.Disconnected;
                    }
                    return SensorStatus.Connected;
            }
        }
    }
}
