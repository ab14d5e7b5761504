/*
 * Common contract of setting view models: their kind, enablement, hint and value as text, with
 * change notification.
 */
using System.ComponentModel;

namespace Quavatia.ViewModels
{
    public interface ISettingViewModelBase : INotifyPropertyChanged
    {
        SettingType Type { get; }
        bool IsEnabled { get; set; }
        string Hint { get; set; }
        bool IsFatherEnabled { get; set; }

        string GetStringValue();
    }
}
