// Stand-in for Xamarin.Forms: the gesture recognizers the app uses (tap and pan). The platform side reports
// gestures through SendTapped and SendPan*, which raise the events and run the commands as XF does.
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public interface IGestureRecognizer : INotifyPropertyChanged
    {
    }

    public class GestureRecognizer : Element, IGestureRecognizer
    {
    }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TapGestureRecognizer), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object),
            typeof(TapGestureRecognizer), null);
        public static readonly BindableProperty NumberOfTapsRequiredProperty = BindableProperty.Create(nameof(NumberOfTapsRequired), typeof(int),
            typeof(TapGestureRecognizer), 1);

        public event EventHandler Tapped;

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public int NumberOfTapsRequired
        {
            get { return (int)GetValue(NumberOfTapsRequiredProperty); }
            set { SetValue(NumberOfTapsRequiredProperty, value); }
        }

        /// <summary>Reports a completed tap (of NumberOfTapsRequired taps) on <paramref name="sender"/>.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendTapped(View sender)
        {
            var command = Command;
            var parameter = CommandParameter;
            if (command != null && command.CanExecute(parameter))
                command.Execute(parameter);
            Tapped?.Invoke(sender, new TappedEventArgs(parameter));
        }
    }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter)
        {
            Parameter = parameter;
        }

        public object Parameter { get; }
    }

    public enum GestureStatus
    {
        Started = 0,
        Running = 1,
        Completed = 2,
        Canceled = 3,
    }

    public class PanUpdatedEventArgs : EventArgs
    {
        public PanUpdatedEventArgs(GestureStatus type, int gestureId, double totalx, double totaly)
        {
            StatusType = type;
            GestureId = gestureId;
            TotalX = totalx;
            TotalY = totaly;
        }

        public PanUpdatedEventArgs(GestureStatus type, int gestureId)
            : this(type, gestureId, 0, 0)
        {
        }

        public GestureStatus StatusType { get; }
        public int GestureId { get; }
        public double TotalX { get; }
        public double TotalY { get; }
    }

    /// <summary>
    /// Unlike Xamarin.Forms, this stub has no TouchPoints property (default 1) setting how many
    /// fingers a pan needs.
    /// </summary>
    public class PanGestureRecognizer : GestureRecognizer
    {
        public event EventHandler<PanUpdatedEventArgs> PanUpdated;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendPanStarted(Element sender, int gestureId)
        {
            PanUpdated?.Invoke(sender, new PanUpdatedEventArgs(GestureStatus.Started, gestureId));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendPan(Element sender, double totalX, double totalY, int gestureId)
        {
            PanUpdated?.Invoke(sender, new PanUpdatedEventArgs(GestureStatus.Running, gestureId, totalX, totalY));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendPanCompleted(Element sender, int gestureId)
        {
            PanUpdated?.Invoke(sender, new PanUpdatedEventArgs(GestureStatus.Completed, gestureId));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendPanCanceled(Element sender, int gestureId)
        {
            PanUpdated?.Invoke(sender, new PanUpdatedEventArgs(GestureStatus.Canceled, gestureId));
        }
    }
}
