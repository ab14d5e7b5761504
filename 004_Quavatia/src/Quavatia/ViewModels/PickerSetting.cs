/*
 * Picker setting that holds the list of choices offered for a value of type T. Replacing the
 * Options collection raises a change notification. Adding or removing items is reported by the
 * ObservableCollection itself.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace Quavatia.ViewModels
{
    public class PickerSetting<T> : SettingViewModelBase<T>
    {
        private ObservableCollection<T> _Options;

        public PickerSetting(T defaultValue, string persistentStorageKey = null, [CallerMemberName] string settingName = null) : base(defaultValue, persistentStorageKey, settingName)
        {
            Type = SettingType.Picker;
        }

        public ObservableCollection<T> Options
        {
            get => _Options;
            set
            {
                // This is a reference check, so only assigning a different collection instance
                // notifies.
                if (value != _Options)
                {
                    _Options = value;
                    OnPropertyChanged();
                }
            }
        }
    }
}
