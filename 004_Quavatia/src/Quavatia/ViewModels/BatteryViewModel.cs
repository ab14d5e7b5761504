/*
 * Holds a battery charge state and charge level for binding. Each setter raises a change
 * notification only when the new value differs from the stored one. The charge state starts as
 * discharging and the level starts at zero.
 */
namespace Quavatia.ViewModels
{
    public class BatteryViewModel : ViewModelBase, Models.Sensors.Interfaces.IBatteryStatus
    {
        Models.Sensors.Interfaces.StatusEnum _BatteryChargeState = Models.Sensors.Interfaces.StatusEnum.Discharging;
        /// <summary>
        /// A byte, so the level is limited to 0–255; no further range check is made here.
        /// </summary>
        byte _BatteryLevel;

        public Models.Sensors.Interfaces.StatusEnum BatteryChargeState
        {
            get => _BatteryChargeState;
            set
            {
                // The equality check keeps repeated identical readings from re-notifying bound
                // views.
                if (value != _BatteryChargeState)
                {
                    _BatteryChargeState = value;
                    OnPropertyChanged();
                }
            }
        }
        public byte BatteryLevel
        {
            get => _BatteryLevel;
            set
            {
                if (value != _BatteryLevel)
                {
                    _BatteryLevel = value;
                    OnPropertyChanged();
                }
            }
        }
    }
}
