using Quavatia.Models;
using Quavatia.Models.Devices;
using Quavatia.ViewModels;

namespace Quavatia
{
    //root of the settings tree which is presented as options page tiles//
    public class AppSettings //used by SettingsPage//(need to be public for the new Settings to work!)
    {
        /// <summary>
        /// Defaults to on. It reads App.User.QESettings while the object is built, so App.User must
        /// exist before AppSettings is created.
        /// </summary>
        public SwitchSetting ShowSignificantFiguresOnly { get; set; } = new SwitchSetting(true, null, nameof(ShowSignificantFiguresOnly))
        {
            IsMainSetting = true,
            Hint = Resx.AppResources.ShowSigFigsOnly,
            HasPermission = App.User.QESettings["SignificantFigures"],
            TipGetter = d => null,
            Children = null,
            IsEnabled = true,
            IsTracked = true,
        };

        /// <summary>
        /// Defaults to inches in non-metric regions. It needs App.Localizer and its platform
        /// culture to be ready first.
        /// </summary>
        public SwitchSetting UseInches { get; set; } = new SwitchSetting(!App.Localizer.GetCurrentRegionInfo().IsMetric, nameof(QeInfo.UsesInches), nameof(UseInches))
        {
            IsMainSetting = true,
            Hint = Resx.AppResources.UseInches,
            IsEnabled = true,
            IsTracked = true,
        };
    }
}
