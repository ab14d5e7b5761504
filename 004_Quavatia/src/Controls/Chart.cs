/*
 * Extends the chart so that its series are built from a bindable DataSource using SeriesTemplate,
 * one series per item, and rebuilt whenever DataSource or the BindingContext changes. Suspend,
 * resume and screenshot delegates are pushed out to the bound source through OneWayToSource
 * properties, so a view model can call back into the chart. A series selection is forwarded to a
 * command. Setting either axis title replaces both numerical axes.
 */
using Syncfusion.SfChart.XForms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Quavatia.CustomControls
{
    public class Chart : SfChart
    {
        public ChartTrackballBehavior TrackBall { get; set; }

        public Chart()
        {
            // These properties are OneWayToSource, so assigning them here pushes the delegates to
            // whatever the properties are bound to.
            SuspendAction = SuspendSeriesNotification;
            ResumeAction = ResumeSeriesNotification;
            GetChartScreenshotFunc = GetStreamFunction;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            if (Parent != null)
            {
                // The handler is removed before it is added, so being given a new parent never
                // subscribes it twice. Losing the parent unsubscribes it.
                SelectionChanged -= SeriesSelectionChanged;
                SelectionChanged += SeriesSelectionChanged;
            }
            else
            {
                SelectionChanged -= SeriesSelectionChanged;
            }
        }

        void SeriesSelectionChanged(object sender, ChartSelectionEventArgs e)
        {
            // When the selection is cleared, SelectedSeries is null and the previous selection
            // colour is kept. The command then receives null.
            SeriesSelectionColor = (e.SelectedSeries != null) ? e.SelectedSeries.Color : SeriesSelectionColor;
            SelectedSeriesChangedCommand?.Execute(e.SelectedSeries?.BindingContext);
        }


        public static readonly BindableProperty SuspendActionProperty =
            BindableProperty.Create(nameof(SuspendAction), typeof(Action), typeof(Chart), default(Action), BindingMode.OneWayToSource);

        public static readonly BindableProperty ResumeActionProperty =
            BindableProperty.Create(nameof(ResumeAction), typeof(Action), typeof(Chart), default(Action), BindingMode.OneWayToSource);

        public static readonly BindableProperty SeriesTemplateProperty =
            BindableProperty.Create(nameof(SeriesTemplate), typeof(DataTemplate), typeof(Chart), default(DataTemplate), BindingMode.OneWay);

        public static readonly BindableProperty DataSourceProperty =
            BindableProperty.Create(nameof(DataSource), typeof(IEnumerable<object>), typeof(Chart), default(IEnumerable<object>), BindingMode.OneWay, propertyChanged: OnSeriesChanged);

        public static readonly BindableProperty GetChartScreenshotFuncProperty =
            BindableProperty.Create(nameof(GetChartScreenshotFunc), typeof(Func<Task<Stream>>), typeof(Chart), default(Func<Task<Stream>>), BindingMode.OneWayToSource);

        public static readonly BindableProperty SelectedSeriesChangedCommandProperty =
            BindableProperty.Create(nameof(SelectedSeriesChangedCommand), typeof(ICommand), typeof(Chart), default(ICommand), BindingMode.OneWay);

        public Action SuspendAction
        {
            get { return (Action)GetValue(SuspendActionProperty); }
            set { SetValue(SuspendActionProperty, value); }
        }

        public Action ResumeAction
        {
            get { return (Action)GetValue(ResumeActionProperty); }
            set { SetValue(ResumeActionProperty, value); }
        }

        public DataTemplate SeriesTemplate
        {
            get { return (DataTemplate)GetValue(SeriesTemplateProperty); }
            set { SetValue(SeriesTemplateProperty, value); }
        }

        private static void OnSeriesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((Chart)bindable).OnSeriesChanged();
        }

        public IEnumerable<object> DataSource
        {
            get { return (IEnumerable<object>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public Func<Task<Stream>> GetChartScreenshotFunc
        {
            get { return (Func<Task<Stream>>)GetValue(GetChartScreenshotFuncProperty); }
            set { SetValue(GetChartScreenshotFuncProperty, value); }
        }


        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The series are rebuilt after the base call, once the new BindingContext is in place.
            OnSeriesChanged();
        }

        protected void OnSeriesChanged()
        {
            // The loop never increments i and re-reads Count on each pass, so it removes the first
            // series until none are left.
            for (int i = 0; i < Series.Count;)
                Series.RemoveAt(0);

            if (DataSource != null)
            {
                foreach (object val in DataSource)
                {
                    // Each series is a fresh instance created from the template, and its data item
                    // becomes its BindingContext. A DataSource with no items leaves the chart with
                    // no series.
                    var view = SeriesTemplate.CreateContent() as ChartSeries;
                    view.BindingContext = val;
                    Series.Add(view);
                }
            }
        }

        public ICommand SelectedSeriesChangedCommand
        {
            get { return (ICommand)GetValue(SelectedSeriesChangedCommandProperty); }
            set { SetValue(SelectedSeriesChangedCommandProperty, value); }
        }

        public static readonly BindableProperty AxisTitleYProperty =
            BindableProperty.Create(nameof(AxisTitleY), typeof(string), typeof(Chart), default(string), BindingMode.OneWay, propertyChanged: OnAxisChanged);

        public string AxisTitleY
        {
            get { return (string)GetValue(AxisTitleYProperty); }
            set { SetValue(AxisTitleYProperty, value); }
        }

        private static void OnAxisChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((Chart)bindable).AxisChanged();
        }

        public static readonly BindableProperty AxisTitleXProperty =
            BindableProperty.Create(nameof(AxisTitleX), typeof(string), typeof(Chart), default(string), BindingMode.OneWay, propertyChanged:OnAxisChanged);

        public string AxisTitleX
        {
            get { return (string)GetValue(AxisTitleXProperty); }
            set { SetValue(AxisTitleXProperty,value); }
        }

        void AxisChanged()
        {
            //Initializing Numerical X axis
            NumericalAxis xAxis = new NumericalAxis()
            {
                Title = new ChartAxisTitle() { Text = AxisTitleX },
                ShowMajorGridLines = true,
            };

            // Either title change rebuilds both axes from scratch, so any other settings on the
            // earlier axis objects are lost. The Y axis sits on the opposite side and uses round
            // range padding.
            PrimaryAxis = xAxis;

            //Initializing Numerical Y axis
            NumericalAxis yAxis = new NumericalAxis
            {
                Title = new ChartAxisTitle() { Text = AxisTitleY },
                OpposedPosition = true,
                ShowMajorGridLines = true,
                RangePadding = NumericalPadding.Round
            };

            SecondaryAxis = yAxis;
            // The path is bound on the new X axis after it is assigned, so every rebuild also
            // restores the Minimum binding to MinimumXValue.
            PrimaryAxis.SetBinding(NumericalAxis.MinimumProperty, "MinimumXValue");
        }

        private async Task<Stream> GetStreamFunction()
        {
            // The background is white only while the image is captured, then set to Transparent,
            // not back to whatever colour it had before.
            BackgroundColor = Color.White;
            var streamImg = await GetStreamAsync();
            // The stream is rewound so that a caller reading the image starts at its first byte.
            streamImg.Position = 0;
            BackgroundColor = Color.Transparent;
            return streamImg;
        }

        /// <summary>
        /// These private wrappers hide the base methods with new and forward to them. The
        /// constructor hands them out as the Suspend and Resume delegates.
        /// </summary>
        private new void SuspendSeriesNotification()
        {
            base.SuspendSeriesNotification();
        }

        private new void ResumeSeriesNotification()
        {
            base.ResumeSeriesNotification();
        }
    }
}
