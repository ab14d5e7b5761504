using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace Quavatia.ViewModels
{
    public class SwitchSetting : SettingViewModelBase<bool>
    {
        public ObservableCollection<ISettingViewModelBase> Children { get; set; }
        
        public SwitchSetting(bool defaultValue, string persistentStorageKey = null, [CallerMemberName] string settingName = null) : base(defaultValue, persistentStorageKey, settingName)
        {
            Type = SettingType.Switch;
        }
    }
}
