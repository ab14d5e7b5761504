/*
 * Per-sensor view model for QE2008 sensors. It adds alignment, orientation, angle, locate mode and
 * battery state, each raising change notices only when the value changes. The IsAligned and
 * IsLocating setters also write the sensor's LED configuration through the ILEDConfigurableSensor
 * cast, so the LED reflects whichever of the two was set last. The SwappedOrientation setter
 * rewires the angle measurement's orientation-swap filter.
 */
using Newtonsoft.Json.Linq;
using Quavatia.Models;
using Quavatia.Models.Sensors;
using Quavatia.Models.Sensors.Interfaces;
using Quavatia.Styles;
using Quavatia.ViewModels.Sensor;
using Quavatia.ViewModels.Sensor.Interfaces;
using System.Linq;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

#nullable enable
namespace Quavatia.ViewModels.SystemSpecific.QE.QE2008
{
    public class QE2008SensorViewModel : SensorViewModelBase, IOrientableSensor, ILocatableSensor, IBatteryStatusViewModel
    {
        bool _IsAligned;

        bool _SwappedOrientation;

        double _Angle;

        bool _IsLocating;

        /// <summary>
        /// Stays Discharging until UpdateBatteryStatus first copies the sensor's state.
        /// </summary>
        StatusEnum _BatteryChargeState = StatusEnum.Discharging;

        byte _BatteryLevel;

        public QE2008SensorViewModel(SensorModelBase sensor) : base(sensor)
        {
        }

        ILEDConfigurableSensor LEDConfigurableSensor => Sensor as ILEDConfigurableSensor;

        public bool IsAligned
        {
            get => _IsAligned;
            set
            {
                // The LED is rewritten on a change, and also while it still shows the default
                // config. So the first assignment paints it green or red even when the value is
                // unchanged, for example setting false at start gives red.
                if (value != _IsAligned || LEDConfigurableSensor.CurrentLEDConfig == LEDConfigurableSensor.DefaultLEDConfig)
                    LEDConfigurableSensor.CurrentLEDConfig = value ? new LEDStatic{ Color = Colors.Success } : new LEDStatic { Color = Colors.Error };

                if (value != _IsAligned)
                {
                    _IsAligned = value;
                    OnPropertyChanged(nameof(IsAligned));
                }
            }
        }

        public bool SwappedOrientation
        {
            get => _SwappedOrientation;
            set
            {
                if (value != _SwappedOrientation)
                {
                    _SwappedOrientation = value;
                    OnPropertyChanged(nameof(SwappedOrientation));
                }

                //  this is to update the filter's getFilter delegate.
                var filter = GetMeasurement[MeasurementType.Angle].Measurement.Filters.FirstOrDefault(filter => filter is QE2WSetModel.QEAngleOrientationSwap)!;

                (filter as QE2WSetModel.QEAngleOrientationSwap)!.GetFilterStatus = () => SwappedOrientation;
            }    
        }

        public double Angle
        {
            get => _Angle;
            set
            {
                if (value != _Angle)
                {
                    _Angle = value;
                    OnPropertyChanged(nameof(Angle));
                }
            }
        }

        public bool IsLocating
        {
            get => _IsLocating;
            set
            {
                if (value != _IsLocating)
                {
                    _IsLocating = value;
                    // Turning locate on sets an orange blink with on and off times of 100. Turning
                    // it off restores the default config, not the alignment colour.
                    LEDConfigurableSensor.CurrentLEDConfig = _IsLocating ? new LEDBlink { Color = System.Drawing.Color.Orange, OnTime = 100, OffTime = 100 } : LEDConfigurableSensor.DefaultLEDConfig;
                    OnPropertyChanged(nameof(IsLocating));
                }
            }
        }

        public StatusEnum BatteryChargeState
        {
            get => _BatteryChargeState;
            set
            {
                if (value != _BatteryChargeState)
                {
                    _BatteryChargeState = value;
                    OnPropertyChanged(nameof(BatteryChargeState));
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
                    OnPropertyChanged(nameof(BatteryLevel));
                }
            }
        }

        /// <summary>
        /// Copies both battery values from the sensor, so notices fire only for values that
        /// changed.
        /// </summary>
        public void UpdateBatteryStatus()
        {
            BatteryChargeState = (Sensor as IBatteryStatus).BatteryChargeState;
            BatteryLevel = (Sensor as IBatteryStatus).BatteryLevel;
        }
    }
}
