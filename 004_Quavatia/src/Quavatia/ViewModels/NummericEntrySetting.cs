/*
 * Numeric-entry setting that keeps optional minimum and maximum bounds as untyped objects and
 * hands them back converted to T, along with a limit on decimal digits. A bound that is already a
 * T is returned unchanged. Any other bound goes through Convert.ChangeType. A bound that raises
 * InvalidCastException, such as null when T is a value type, reads as null. Changing the digit
 * limit also raises a notification for SettingValue, so bound views re-read and re-format the
 * current value.
 */
using System;
using System.Runtime.CompilerServices;

namespace Quavatia.ViewModels
{
    public class NummericEntrySetting<T> : SettingViewModelBase<T>
    {
        private object _MinimumValue = null;
        private object _MaximumValue;
        private int _MaxNumDecimalDigits;

        public NummericEntrySetting(T defaultValue, string persistentStorageKey = null, [CallerMemberName] string settingName = null) : base(defaultValue, persistentStorageKey, settingName)
        {
            Type = SettingType.NumericEntry;
        }

        public object MinimumValue
        {
            get
            {
                // A bound stored as a T, for example a boxed int when T is int, skips conversion.
                // A bound stored as a double 2.0 for T int is converted to 2 below.
                if (_MinimumValue is T tValue)
                    return tValue;
                try
                {
                    return (T)Convert.ChangeType(_MinimumValue, typeof(T));
                }
                catch (InvalidCastException)
                {
                    return null;
                }
            }
            set
            {
                // This compares object references. Two separately boxed equal numbers count as
                // different, so assigning the same number again still raises a notification.
                if (value != _MinimumValue)
                {
                    _MinimumValue = value;
                    OnPropertyChanged();
                }
            }
        }
        public object MaximumValue
        {
            get
            {
                if (_MaximumValue is T tValue)
                    return tValue;
                try
                {
                    return (T)Convert.ChangeType(_MaximumValue, typeof(T));
                }
                catch (InvalidCastException)
                {
                    return null;
                }
            }
            set
            {
                if (value != _MaximumValue)
                {
                    _MaximumValue = value;
                    OnPropertyChanged();
                }
            }
        }
        public int MaxNumDecimalDigits
        {
            get => _MaxNumDecimalDigits;
            set
            {
                if (value != _MaxNumDecimalDigits)
                {
                    _MaxNumDecimalDigits = value;
                    OnPropertyChanged();
                    // The shown value depends on the digit limit, so views bound to SettingValue
                    // are told to refresh as well.
                    OnPropertyChanged(nameof(SettingValue));
                }
            }
        }
    }
}
