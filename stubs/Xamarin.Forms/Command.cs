// Stand-in for Xamarin.Forms: Command and Command<T> (ICommand with an optional canExecute and ChangeCanExecute).
using System;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class Command : ICommand
    {
        readonly Action<object> execute;
        readonly Func<object, bool> canExecute;

        public Command(Action<object> execute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public Command(Action execute)
            : this(execute == null ? null : new Action<object>(o => execute()))
        {
        }

        public Command(Action<object> execute, Func<object, bool> canExecute)
            : this(execute)
        {
            this.canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute));
        }

        /// <summary>A null <paramref name="canExecute"/> (BendingViewModel passes one) means "always".</summary>
        public Command(Action execute, Func<bool> canExecute)
            : this(execute == null ? null : new Action<object>(o => execute()))
        {
            // Xamarin.Forms throws ArgumentNullException for a null canExecute in this overload,
            // as the Action<object> overload above still does. This stub stores nothing instead,
            // so CanExecute returns true.
            if (canExecute != null)
                this.canExecute = o => canExecute();
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }

        public void ChangeCanExecute()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute)
            : base(o =>
            {
                if (IsValidParameter(o))
                    execute((T)o);
            })
        {
            if (execute == null)
                throw new ArgumentNullException(nameof(execute));
        }

        public Command(Action<T> execute, Func<T, bool> canExecute)
            : base(o =>
            {
                if (IsValidParameter(o))
                    execute((T)o);
            }, o => IsValidParameter(o) && canExecute((T)o))
        {
            if (execute == null)
                throw new ArgumentNullException(nameof(execute));
            if (canExecute == null)
                throw new ArgumentNullException(nameof(canExecute));
        }

        static bool IsValidParameter(object o)
        {
            if (o != null)
                return o is T;
            var type = typeof(T);
            return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
        }
    }
}
