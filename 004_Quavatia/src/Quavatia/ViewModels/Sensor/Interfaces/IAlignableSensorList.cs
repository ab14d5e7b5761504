/*
 * A sensor list that also exposes alignment state: its model, check flag, result and minimum
 * accuracy.
 */
namespace Quavatia.ViewModels.Sensor.Interfaces
{
    public interface IAlignableSensorList : ISensorListViewModel
    {
        AlignmentViewModel AlignmentModel { get; }
        bool IsCheckingAlignment { get; set; }
        bool AreSensorsAligned { get; }
        int MinimumAlignmentAccuracy { get; }
    }
}
