/*
 * A view model with a readiness flag and a call that refreshes its battery status.
 */
namespace Quavatia.ViewModels.Sensor.Interfaces
{
    public interface IBatteryStatusViewModel
    {
        bool IsReady { get; }

        void UpdateBatteryStatus();
    }
}
