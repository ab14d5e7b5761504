/*
 * Generic base for one row of a settings list, built on the stored Value of StorageModelSync.
 * SettingValue is the value as presented: when a Converter is set, reading applies ConvertBack to
 * Value and writing stores Convert of the input. Visibility and enabling are worked out from a
 * parent switch through IsFatherEnabled, an optional permission, and caller-supplied conditions.
 * Every Value change calls OnValueUpdated and re-announces SettingValue. IsTracked can register
 * the setting with the analytics manager.
 */
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Quavatia.ViewModels
{
    public class SettingViewModelBase<T> : StorageModelSync<T>, ISettingViewModelBase
    {
        public SettingViewModelBase(T defaultValue, string persistentStorageKey = null, [CallerMemberName] string settingName = null) : base(defaultValue, persistentStorageKey)
        {
            SettingName = settingName;
        }
        public T SettingValue
        {
            // For example, a converter that multiplies by 10 in Convert and divides by 10 in
            // ConvertBack would store 50 when 5 is written and show 5 again here.
            get => Converter is not null ? (T)Converter.ConvertBack(Value, typeof(T), ConverterParameter, null) : Value;
            set
            {
                Value = Converter is not null ? (T)Converter.Convert(value, typeof(T), ConverterParameter, null) : value;
                OnPropertyChanged();
            }
        }
        public Func<SettingViewModelBase<T>, bool> VisibilityCondition { get; set; }
        public Func<SettingViewModelBase<T>, bool> EnableCondition { get; set; }
        public SettingType Type { get; set; }
        public bool IsMainSetting { get; set; }
        /// <summary>
        /// The text comes from the presented value, not the stored one.
        /// </summary>
        public string GetStringValue() => SettingValue.ToString();
        private string SettingName { get; }
        private bool _IsFatherEnabled;
        public bool IsFatherEnabled
        {
            get => _IsFatherEnabled;
            set
            {
                // The conditions receive this setting, so they can read the new IsFatherEnabled.
                // They are re-evaluated only when there is no permission object or when it grants
                // access.
                _IsFatherEnabled = value;
                if (HasPermission == null || HasPermission.Value)
                {
                    // A missing condition leaves the current visibility or enabled state as it is.
                    IsVisible = VisibilityCondition?.Invoke(this) ?? IsVisible;
                    // Setting IsEnabled to false also resets Value to DefaultValue in the base
                    // class.
                    IsEnabled = EnableCondition?.Invoke(this) ?? IsEnabled;
                }
            }
        }
        private Permission<bool> _HasPermission;
        public Permission<bool> HasPermission
        {
            get => _HasPermission; 
            set
            { 
                if (value != _HasPermission)
                { 
                    _HasPermission = value;
                    // A granted or denied permission directly sets visibility. Clearing the
                    // permission to null leaves visibility unchanged. HasPermission itself raises
                    // no change notification.
                    IsVisible = HasPermission?.Value ?? IsVisible;
                }
            }
        }
        bool _IsVisible = true;
        public bool IsVisible
        {
            get => _IsVisible;
            set
            {
                if (value != _IsVisible)
                {
                    _IsVisible = value;
                    OnPropertyChanged();
                }
            }
        }
        private string _Hint;
        public string Hint
        {
            get => _Hint;
            set
            {
                if (value != _Hint)
                {
                    _Hint = value;
                    OnPropertyChanged();
                }
            }
        }
        private IValueConverter _Converter;
        public IValueConverter Converter
        {
            get => _Converter;
            set
            {
                if (value != _Converter)
                {
                    _Converter = value;
                    // The presented value depends on the converter, so SettingValue is
                    // re-announced together with Converter.
                    OnPropertyChanged(nameof(SettingValue));
                    OnPropertyChanged();
                }
            }
        }
        private object _ConverterParameter;
        public object ConverterParameter
        {
            get => _ConverterParameter;
            set
            {
                if (value != _ConverterParameter)
                {
                    _ConverterParameter = value;
                    OnPropertyChanged(nameof(SettingValue));
                    OnPropertyChanged();
                }
            }
        }
        private Action<T> _Callback;
        public Action<T> OnValueUpdated
        {
            get => _Callback;
            set
            {
                if (value != _Callback)
                {
                    _Callback = value;
                    // The new callback runs at once with the current stored Value, so whatever it
                    // updates is in step before any later change.
                    OnValueUpdated?.Invoke(Value);
                    OnPropertyChanged(nameof(OnValueUpdated));
                }
            }
        }
        public bool IsTracked
        {
            set
            {
                // Only a true assignment does anything: text-entry settings and settings without a
                // name are never registered, and assigning false does not remove a tracker.
                if (value && !Type.Equals(SettingType.TextEntry) && SettingName is not null)
                    App.AnalyticsManager.AddPropertyTracker(App.AnalyticsManager.DeviceTrackedProperties, this, "Value", () =>
                    {
                        // A selection is reported only while the setting is enabled, using its
                        // name and the text of the stored Value rather than the converted one.
                        if (IsEnabled)
                            App.AnalyticsManager.UserSelection(SettingName, Value.ToString());
                    });
            }
        }
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // This hook keeps SettingValue and the OnValueUpdated callback in step with every
            // Value change coming from StorageModelSync.
            if (propertyName.Equals(nameof(Value)))
            {
                OnValueUpdated?.Invoke(Value);
                OnPropertyChanged(nameof(SettingValue));
            }
        }
    }
}
