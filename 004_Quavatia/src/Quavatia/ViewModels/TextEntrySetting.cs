/*
 * Free-text setting of type TextEntry. The IsTracked setter ignores this type, so text entries are
 * never reported to analytics. The parameterless constructor starts with an empty, unpersisted
 * value.
 */
using System.Runtime.CompilerServices;

namespace Quavatia.ViewModels
{
    public class TextEntrySetting : SettingViewModelBase<string>
    {
        public TextEntrySetting(): base("")
        {
            Type = SettingType.TextEntry;
        }

        public TextEntrySetting(string defaultValue, string persistentStorageKey = null, [CallerMemberName] string settingName = null) : base(defaultValue, persistentStorageKey, settingName)
        {
            Type = SettingType.TextEntry;
        }
    }
}
