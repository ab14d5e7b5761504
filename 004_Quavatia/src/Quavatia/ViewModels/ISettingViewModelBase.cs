using System.ComponentModel;

namespace Quavatia.ViewModels
{
    public interface ISettingViewModelBase : INotifyPropertyChanged
    {
        SettingType Type { get; }
        bool IsEnabled { get; set; }
        string Hint { get; set; }

        string GetStringValue();
    }
}
