// Stand-in for Xamarin.Forms: the weak PropertyChanged subscription the binding engine uses, so that a source
// (a long-lived view model) does not keep alive the views bound to it, nor keep updating views that are gone.
using System;
using System.ComponentModel;

namespace Xamarin.Forms
{
    internal sealed class WeakPropertyChangedSubscription<TListener> : IDisposable where TListener : class
    {
        readonly INotifyPropertyChanged source;
        readonly WeakReference<TListener> listener;
        readonly Action<TListener, string> onChanged;
        bool disposed;

        public WeakPropertyChangedSubscription(INotifyPropertyChanged source, TListener listener, Action<TListener, string> onChanged)
        {
            this.source = source;
            this.listener = new WeakReference<TListener>(listener);
            this.onChanged = onChanged;
            source.PropertyChanged += OnPropertyChanged;
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            source.PropertyChanged -= OnPropertyChanged;
        }

        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (disposed)
                return;
            if (listener.TryGetTarget(out var target))
                onChanged(target, e.PropertyName);
            else
                Dispose();
        }
    }
}
