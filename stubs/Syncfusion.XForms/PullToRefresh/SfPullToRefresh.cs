// Stand-in for Syncfusion.SfPullToRefresh.XForms: SfPullToRefresh and TransitionType.
// The control hosts its PullableContent (in its element tree, so the content inherits the binding context) and
// keeps its refresh state and settings. A refresh starts when the user pulls the content down; no touch reaches
// this stand-in, so RefreshCommand runs only through the app's own calls.
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.SfPullToRefresh.XForms
{
    public enum TransitionType
    {
        SlideOnTop,
    }

    /// <summary>
    /// This stub raises none of the Syncfusion control's Pulling, Refreshing and Refreshed events.
    /// </summary>
    public class SfPullToRefresh : ContentView
    {
        public static readonly BindableProperty PullableContentProperty = BindableProperty.Create(nameof(PullableContent), typeof(View),
            typeof(SfPullToRefresh), null, propertyChanged: (bindable, oldValue, newValue) => ((ContentView)bindable).Content = (View)newValue);

        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool),
            typeof(SfPullToRefresh), false, BindingMode.TwoWay);

        public static readonly BindableProperty RefreshCommandProperty = BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand),
            typeof(SfPullToRefresh), null);

        public static readonly BindableProperty PullingThresholdProperty = BindableProperty.Create(nameof(PullingThreshold), typeof(double),
            typeof(SfPullToRefresh), 200d);

        public static readonly BindableProperty RefreshContentHeightProperty = BindableProperty.Create(nameof(RefreshContentHeight),
            typeof(double), typeof(SfPullToRefresh), 48d);

        public static readonly BindableProperty RefreshContentWidthProperty = BindableProperty.Create(nameof(RefreshContentWidth),
            typeof(double), typeof(SfPullToRefresh), 48d);

        public static readonly BindableProperty RefreshContentThresholdProperty = BindableProperty.Create(nameof(RefreshContentThreshold),
            typeof(double), typeof(SfPullToRefresh), 48d);

        public static readonly BindableProperty TransitionModeProperty = BindableProperty.Create(nameof(TransitionMode), typeof(TransitionType),
            typeof(SfPullToRefresh), TransitionType.SlideOnTop);

        public static readonly BindableProperty ProgressStrokeColorProperty = BindableProperty.Create(nameof(ProgressStrokeColor), typeof(Color),
            typeof(SfPullToRefresh), Color.Default);

        public SfPullToRefresh()
        {
            LicenseCheck.OnControlCreated(this);
        }

        public View PullableContent
        {
            get { return (View)GetValue(PullableContentProperty); }
            set { SetValue(PullableContentProperty, value); }
        }

        public bool IsRefreshing
        {
            get { return (bool)GetValue(IsRefreshingProperty); }
            set { SetValue(IsRefreshingProperty, value); }
        }

        public ICommand RefreshCommand
        {
            get { return (ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }

        public double PullingThreshold
        {
            get { return (double)GetValue(PullingThresholdProperty); }
            set { SetValue(PullingThresholdProperty, value); }
        }

        public double RefreshContentHeight
        {
            get { return (double)GetValue(RefreshContentHeightProperty); }
            set { SetValue(RefreshContentHeightProperty, value); }
        }

        public double RefreshContentWidth
        {
            get { return (double)GetValue(RefreshContentWidthProperty); }
            set { SetValue(RefreshContentWidthProperty, value); }
        }

        public double RefreshContentThreshold
        {
            get { return (double)GetValue(RefreshContentThresholdProperty); }
            set { SetValue(RefreshContentThresholdProperty, value); }
        }

        public TransitionType TransitionMode
        {
            get { return (TransitionType)GetValue(TransitionModeProperty); }
            set { SetValue(TransitionModeProperty, value); }
        }

        public Color ProgressStrokeColor
        {
            get { return (Color)GetValue(ProgressStrokeColorProperty); }
            set { SetValue(ProgressStrokeColorProperty, value); }
        }
    }
}
