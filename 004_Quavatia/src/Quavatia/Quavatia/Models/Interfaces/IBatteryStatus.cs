/*
 * Declares two battery charge states and an internal contract with a settable charge state and a
 * byte battery level, ranging 0 to 255.
 */
namespace Quavatia.Models.Sensors.Interfaces
{
    public enum StatusEnum { Discharging, Charging }

    internal interface IBatteryStatus
    {
        #region Properties

        StatusEnum BatteryChargeState { get; set; }

        byte BatteryLevel { get; set; }

        #endregion
    }
}
