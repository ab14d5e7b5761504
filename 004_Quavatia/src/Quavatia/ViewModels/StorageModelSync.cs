/*
 * Value holder with optional persistence. Without a storage key, Value lives in a private field.
 * With a key, it lives in an Application.Current.Properties entry that is saved after every write.
 * The constructor picks the GetValue and SetValue delegates, and callers can replace them later.
 * Assigning Value runs the error check, writes and notifies only when the new value differs, and
 * then recomputes Tip for the attempted value. Setting IsEnabled to false also makes the holder
 * read-only and resets it to DefaultValue.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Quavatia.ViewModels
{
    public class StorageModelSync<T> : ViewModelBase, IStorageModel<T>
    {
        public StorageModelSync(T defaultValue, string persistentStorageKey = null)
        {
            DefaultValue = defaultValue;
            if (persistentStorageKey is null)
            {
                // In-memory mode just keeps the value in the private field.
                SetValue = (T value) => _Value = value;
                GetValue = () => _Value;
                // This goes through the Value setter. ErrorCondition is still null at this point,
                // so the default is never rejected, and it notifies only if it differs from
                // default(T).
                Value = DefaultValue;
            }
            else
            {
                // The key is seeded with the default only the first time, and any value already
                // stored is kept.
                if (!Application.Current.Properties.ContainsKey(persistentStorageKey))
                    Application.Current.Properties.Add(persistentStorageKey, defaultValue);
                SetValue = (T value) =>
                {
                    Application.Current.Properties[persistentStorageKey] = value;
                    // The save is started but not awaited, so the setter returns before
                    // persistence has finished.
                    Application.Current.SavePropertiesAsync();
                };
                GetValue = () =>
                {
                    if (persistentStorageKey is not null)
                    {
                        Application.Current.Properties.TryGetValue(persistentStorageKey, out var val);
                        // A stored object of another type is converted, for example a long 5 read
                        // for T int becomes 5.
                        return val is T ? (T)val : (T)Convert.ChangeType(val, typeof(T));
                    }
                    return default;
                };
            }
        }
        
        public Action<T> SetValue { get; set; }
        public Func<T> GetValue { get; set; }
        private T _Value;
        public T Value
        {
            get 
            {
                return GetValue();
            }
            set
            {
                // The rejection flag is recomputed on every assignment. A rejected value is
                // neither stored nor announced.
                ValueRejected = ErrorCondition?.Invoke(value) ?? false;
                if (!ValueRejected)
                {
                    // Equal values cause no storage write and no notification.
                    if (!EqualityComparer<T>.Default.Equals(value, GetValue()))
                    {
                        SetValue(value);
                        OnPropertyChanged();
                    }
                }
                // The tip is computed for the attempted value even when it was rejected. Without a
                // TipGetter it becomes null.
                Tip = TipGetter?.Invoke(value) ?? null;
            }
        }

        public T DefaultValue { get; set; }
        public Func<T, bool> ErrorCondition { get; set; }
        public string ErrorText { get; set; }
        private bool _ValueRejected;
        public bool ValueRejected
        {
            get => _ValueRejected;
            set
            {
                if (value != _ValueRejected)
                {
                    _ValueRejected = value;
                    OnPropertyChanged();
                }
            }
        }
        public Func<T, string> TipGetter { get; set; }
        private string _Tip;
        public string Tip
        {
            get => _Tip;
            set
            {
                if (value != _Tip)
                {
                    _Tip = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool _IsWritable = true;
        public bool IsWritable
        {
            get => _IsWritable;
            set
            {
                if (value != _IsWritable)
                {
                    _IsWritable = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool _IsEnabled;
        public bool IsEnabled
        {
            get => _IsEnabled;
            set
            {
                if (value != _IsEnabled)
                {
                    _IsEnabled = value;
                    // Writability follows the enabled state.
                    IsWritable = value;
                    OnPropertyChanged();
                }
                // This runs on every false assignment, even when nothing changed, so disabling
                // always puts Value back to DefaultValue, subject to ErrorCondition.
                if (!value)
                    Value = DefaultValue;
            }
        }
    }
}
