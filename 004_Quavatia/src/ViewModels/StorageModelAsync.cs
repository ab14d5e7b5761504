/*
 * Holds a bindable value whose writes go through async Getter and Setter delegates.
 * WriteAsyncCommand calls Setter, then reads the value back through Getter into Value. IsBusy is
 * set meanwhile, so the command cannot run again until the write finishes. Value notifies only on
 * a change and only while IsWritable is true.
 */
using System;
using System.Threading.Tasks;
using Quavatia.ViewModels;
using Xamarin.Forms;

namespace Quavatia.Models
{
    public class StorageModelAsync<T> : ViewModelBase, IStorageModel<T>
    {
        public bool IsWritable { get; set; } = true;

        public StorageModelAsync()
        {
            WriteAsyncCommand = new Command<T>(async (data) =>
            {
                IsBusy = true;
                try
                {
                    await Setter(data);
                    Value = await Getter();
                }
                catch (Exception ex)
                {
                    // Failures, including unset delegates, are only written to debug output, and
                    // Value keeps its previous value.
                    System.Diagnostics.Debug.WriteLine(ex);
                }
                finally
                {
                    IsBusy = false;
                }
            }, (data) => { return !IsBusy; });
            OnPropertyChanged("WriteAsyncCommand");
        }
        public Command<T> WriteAsyncCommand { get; set; }

        private bool _IsBusy = false;
        public bool IsBusy
        {
            get { return _IsBusy; }
            protected set
            {
                if (value != _IsBusy)
                {
                    _IsBusy = value;
                    OnPropertyChanged("IsBusy");
                    // Re-evaluates CanExecute so that bound controls follow the busy state.
                    WriteAsyncCommand.ChangeCanExecute();
                }
            }
        }

        public Func<Task<T>> Getter { get; set; }
        public Func<T, Task> Setter { get; set; }
        /// <summary>
        /// Sets the value without a change notification and regardless of IsWritable.
        /// </summary>
        public void Initialize(T value) => _Value = value;
        private T _Value;
        public T Value
        {
            get { return _Value; }
            set
            {
                if (IsWritable && (!object.Equals(value, _Value)))
                {
                    _Value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        public Func<T, bool> ErrorCondition { get; set; }
        public Func<T, string> TipGetter { get; set; }
        public string ErrorText { get; set; }
        public bool IsEnabled { get; set; }
    }
}
