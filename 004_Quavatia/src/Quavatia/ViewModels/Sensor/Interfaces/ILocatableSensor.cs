/*
 * A sensor whose locating state can be read and set by views.
 */
namespace Quavatia.ViewModels.Sensor.Interfaces
{
    public interface ILocatableSensor
    {
        bool IsLocating { get; set; }
    }
}
