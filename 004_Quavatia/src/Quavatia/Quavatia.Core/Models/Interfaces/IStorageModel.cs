/*
 * Describes an observable value holder that pairs a value with an error test and text, a tooltip
 * function, and writable and enabled flags.
 */
using System;
using System.ComponentModel;

namespace Quavatia
{
    public interface IStorageModel<T> : INotifyPropertyChanged
    {
        #region Properties

        T Value { get; set; }

        Func<T, bool> ErrorCondition { get; set; }

        string ErrorText { get; set; }

        Func<T, string> TipGetter { get; set; }

        bool IsWritable { get; set; }

        bool IsEnabled { get; set; }

        #endregion
    }
}
