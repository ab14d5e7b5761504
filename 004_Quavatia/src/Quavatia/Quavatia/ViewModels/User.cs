/*
 * Holds the current user's connection flag, name and per-feature permissions.
 * QEParametersViewModel reads the "AddBorehole" and "SignificantFigures" entries, and both are
 * granted by default.
 */
using System;
using System.Collections.Generic;

namespace Quavatia.ViewModels
{
    public class User : ViewModelBase
    {
        public bool IsConnected { get; set; }

        public string Username { get; set; }

        public Dictionary<string, Permission<bool>> QESettings { get; set; } = new Dictionary<string, Permission<bool>>
        {
            { "SignificantFigures", new Permission<bool>(true) },
            { "AddBorehole", new Permission<bool>(true) }
        };

        public void Connect() 
        {
        }

    }

    public class Permission<T> : ViewModelBase
    {
        T _Value;
        public T Value 
        {
            get => _Value; 
            set
            { 
                // Notifies only on a real change; the constructor also assigns through this
                // setter, comparing against default(T).
                if (!value.Equals(Value))
                { 
                    _Value = value;
                    OnPropertyChanged(nameof(Value));
                }
            } 
        }

        public Permission(T value)
        {
            Value = value;
        }
    }
}
