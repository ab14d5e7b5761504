/*
 * Carries battery state and LED settings, keeping a default LED configuration apart from the
 * current one.
 */
using Quavatia.Models.Sensors.Interfaces;
using System;
using Xamarin.Forms;

namespace Quavatia.Models.Sensors
{
    class QE2008Sensor : SensorModelBase, ILEDConfigurableSensor, IBatteryStatus
    {
        public ILEDConfiguration DefaultLEDConfig { get; set; }
        private ILEDConfiguration _CurrentLEDConfig;
        public ILEDConfiguration CurrentLEDConfig { 
            set
            {
                // The interface type compares by reference, so reassigning the same object raises
                // no LEDColorChanged.
                if (_CurrentLEDConfig != value) 
                {
                    _CurrentLEDConfig = value;
                    LEDColorChanged?.Invoke(this, EventArgs.Empty);
                }
            }
            get => _CurrentLEDConfig; }
        public event EventHandler LEDColorChanged;
        public StatusEnum BatteryChargeState { get; set; }
        public byte BatteryLevel { get; set; }
    }
}
