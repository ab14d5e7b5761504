/*
 * A sensor view model that also exposes a read-only list of child sensor view models.
 */
using System.Collections.Generic;

namespace Quavatia.ViewModels.Sensor.Interfaces
{
    public interface ISensorListViewModel : ISensorViewModel
    {
        IReadOnlyList<ISensorViewModel> Children { get; }
    }
}
