// Stand-in for Syncfusion.SfChart.XForms: SfChart and its series, axes, behaviors and selection event.
// The chart keeps its series, axes and behaviors, passes its BindingContext on to its axes and behaviors (as the
// real chart does, so that axis bindings resolve), and GetStreamAsync() draws a PNG snapshot with SkiaSharp:
// the background and each visible series as a line over the range of its data. No axis labels are drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public class ChartSeriesCollection : ObservableCollection<ChartSeries>
    {
    }

    public class ChartBehaviorCollection : ObservableCollection<ChartBehavior>
    {
    }

    public class ChartSelectionEventArgs : EventArgs
    {
        internal ChartSelectionEventArgs(ChartSeries selectedSeries)
        {
            SelectedSeries = selectedSeries;
        }

        public ChartSeries SelectedSeries { get; }
    }

    public class SfChart : View
    {
        public static readonly BindableProperty PrimaryAxisProperty = BindableProperty.Create(nameof(PrimaryAxis), typeof(ChartAxis),
            typeof(SfChart), null, propertyChanged: OnAxisChanged);

        public static readonly BindableProperty SecondaryAxisProperty = BindableProperty.Create(nameof(SecondaryAxis), typeof(ChartAxis),
            typeof(SfChart), null, propertyChanged: OnAxisChanged);

        public static readonly BindableProperty EnableSeriesSelectionProperty = BindableProperty.Create(nameof(EnableSeriesSelection),
            typeof(bool), typeof(SfChart), false);

        public static readonly BindableProperty SeriesSelectionColorProperty = BindableProperty.Create(nameof(SeriesSelectionColor),
            typeof(Color), typeof(SfChart), Color.Default);

        int seriesNotificationSuspensions;

        public SfChart()
        {
            LicenseCheck.OnControlCreated(this);
            Series = new ChartSeriesCollection();
            ChartBehaviors = new ChartBehaviorCollection();
            // Only behaviors are watched here, so series added to Series are not handed the
            // chart's BindingContext in this stub, unlike SfChart, where a series' bindings such
            // as ItemsSource resolve against the chart's context.
            ChartBehaviors.CollectionChanged += OnChartElementsChanged;
        }

        /// <summary>Raised when the user selects a series; no touch reaches this stand-in, so it is never raised here.</summary>
        public event EventHandler<ChartSelectionEventArgs> SelectionChanged;

        public ChartSeriesCollection Series { get; }

        public ChartBehaviorCollection ChartBehaviors { get; }

        public ChartAxis PrimaryAxis
        {
            get { return (ChartAxis)GetValue(PrimaryAxisProperty); }
            set { SetValue(PrimaryAxisProperty, value); }
        }

        public ChartAxis SecondaryAxis
        {
            get { return (ChartAxis)GetValue(SecondaryAxisProperty); }
            set { SetValue(SecondaryAxisProperty, value); }
        }

        /// <summary>
        /// Stored only: this stub draws no selection, so EnableSeriesSelection and
        /// SeriesSelectionColor change nothing in the snapshot, unlike SfChart, which highlights
        /// the selected series.
        /// </summary>
        public bool EnableSeriesSelection
        {
            get { return (bool)GetValue(EnableSeriesSelectionProperty); }
            set { SetValue(EnableSeriesSelectionProperty, value); }
        }

        public Color SeriesSelectionColor
        {
            get { return (Color)GetValue(SeriesSelectionColorProperty); }
            set { SetValue(SeriesSelectionColorProperty, value); }
        }

        /// <summary>Suspends redrawing on changes of the series' data, until as many resumes. Nothing is drawn live here,
        /// so only the count is kept.</summary>
        public void SuspendSeriesNotification()
        {
            seriesNotificationSuspensions++;
        }

        public void ResumeSeriesNotification()
        {
            if (seriesNotificationSuspensions > 0)
                seriesNotificationSuspensions--;
        }

        /// <summary>A PNG snapshot of the chart at its laid-out size; nothing lays pages out here, so a chart without
        /// a size is drawn at the size a phone's chart page gives it.</summary>
        public Task<Stream> GetStreamAsync()
        {
            int width = Width > 0 ? (int)Math.Ceiling(Width) : 800;
            int height = Height > 0 ? (int)Math.Ceiling(Height) : 480;

            var stream = new MemoryStream();
            using (var surface = SKSurface.Create(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul)))
            {
                Draw(surface.Canvas, width, height);
                using (SKImage image = surface.Snapshot())
                using (SKData data = image.Encode(SKEncodedImageFormat.Png, 100))
                {
                    data.SaveTo(stream);
                }
            }
            stream.Position = 0;
            return Task.FromResult<Stream>(stream);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (BindableObject element in ChartElements())
                SetInheritedBindingContext(element, BindingContext);
        }

        static void OnAxisChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is ChartAxis axis)
                SetInheritedBindingContext(axis, ((SfChart)bindable).BindingContext);
        }

        void OnChartElementsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null)
                return;
            foreach (BindableObject element in e.NewItems)
                SetInheritedBindingContext(element, BindingContext);
        }

        IEnumerable<BindableObject> ChartElements()
        {
            if (PrimaryAxis != null)
                yield return PrimaryAxis;
            if (SecondaryAxis != null)
                yield return SecondaryAxis;
            foreach (ChartBehavior behavior in ChartBehaviors)
                yield return behavior;
        }

        void Draw(SKCanvas canvas, int width, int height)
        {
            canvas.Clear(BackgroundColor.IsDefault ? SKColors.Transparent : ToSKColor(BackgroundColor));

            var lines = Series.ToList()
                .Where(series => series.IsVisible)
                .Select(series => (Series: series, Points: series.ReadPoints()))
                .Where(line => line.Points.Count > 0)
                .ToList();
            if (lines.Count == 0)
                return;

            double minX = lines.Min(line => line.Points.Min(point => point.X));
            double maxX = lines.Max(line => line.Points.Max(point => point.X));
            double minY = lines.Min(line => line.Points.Min(point => point.Y));
            double maxY = lines.Max(line => line.Points.Max(point => point.Y));
            // Of the axes' settings, only the primary axis's Minimum and the secondary axis's
            // Minimum and RangePadding shape the drawn range here.
            if (PrimaryAxis is NumericalAxis xAxis && xAxis.Minimum.HasValue)
                minX = xAxis.Minimum.Value;
            if (SecondaryAxis is NumericalAxis yAxis)
            {
                if (yAxis.Minimum.HasValue)
                    minY = yAxis.Minimum.Value;
                if (yAxis.RangePadding == NumericalPadding.Round)
                    (minY, maxY) = RoundRange(minY, maxY);
            }
            if (maxX <= minX)
                maxX = minX + 1;
            if (maxY <= minY)
                maxY = minY + 1;

            foreach (var line in lines)
            {
                // A series without a color is drawn black here, whereas SfChart gives such a
                // series a color from its palette.
                Color color = line.Series.Color.IsDefault ? Color.Black : line.Series.Color;
                using (var paint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    IsAntialias = true,
                    StrokeWidth = (float)Math.Max(1, line.Series.StrokeWidthForDrawing),
                    Color = ToSKColor(color.MultiplyAlpha(line.Series.Opacity)),
                })
                using (var path = new SKPath())
                {
                    for (int i = 0; i < line.Points.Count; i++)
                    {
                        float x = (float)((line.Points[i].X - minX) / (maxX - minX) * (width - 1));
                        float y = (float)((1 - (line.Points[i].Y - minY) / (maxY - minY)) * (height - 1));
                        if (i == 0)
                            path.MoveTo(x, y);
                        else
                            path.LineTo(x, y);
                    }
                    canvas.DrawPath(path, paint);
                }
            }
        }

        static (double Min, double Max) RoundRange(double min, double max)
        {
            double span = max - min;
            if (span <= 0)
                return (min, max);
            double step = Math.Pow(10, Math.Floor(Math.Log10(span)));
            return (Math.Floor(min / step) * step, Math.Ceiling(max / step) * step);
        }

        static SKColor ToSKColor(Color color)
        {
            return new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
        }
    }

    public abstract class ChartSeries : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable),
            typeof(ChartSeries), null);

        public static readonly BindableProperty XBindingPathProperty = BindableProperty.Create(nameof(XBindingPath), typeof(string),
            typeof(ChartSeries), null);

        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string),
            typeof(ChartSeries), null);

        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool),
            typeof(ChartSeries), true);

        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double),
            typeof(ChartSeries), 1d);

        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color),
            typeof(ChartSeries), Color.Default);

        public static readonly BindableProperty ListenPropertyChangeProperty = BindableProperty.Create(nameof(ListenPropertyChange),
            typeof(bool), typeof(ChartSeries), false);

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string XBindingPath
        {
            get { return (string)GetValue(XBindingPathProperty); }
            set { SetValue(XBindingPathProperty, value); }
        }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        public double Opacity
        {
            get { return (double)GetValue(OpacityProperty); }
            set { SetValue(OpacityProperty, value); }
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// Kept but without effect in this stub: points are read only when a snapshot is taken,
        /// unlike SfChart, which redraws on item property changes when this is set.
        /// </summary>
        public bool ListenPropertyChange
        {
            get { return (bool)GetValue(ListenPropertyChangeProperty); }
            set { SetValue(ListenPropertyChangeProperty, value); }
        }

        internal virtual double StrokeWidthForDrawing => 1;

        /// <summary>The (x, y) values of the items, read through XBindingPath and the series' y path.</summary>
        internal List<(double X, double Y)> ReadPoints()
        {
            var points = new List<(double X, double Y)>();
            IEnumerable items = ItemsSource;
            if (items == null)
                return points;

            object[] snapshot;
            try
            {
                snapshot = items.Cast<object>().ToArray();
            }
            catch (InvalidOperationException)
            {
                // The data changed while it was read (it is filled from another thread): draw it as it is next time.
                return points;
            }

            int index = 0;
            foreach (object item in snapshot)
            {
                double? x = XBindingPath == null ? index : ToDouble(PropertyPath.GetValue(item, XBindingPath));
                double? y = ToDouble(ReadYValue(item));
                if (x.HasValue && y.HasValue && !double.IsNaN(x.Value) && !double.IsNaN(y.Value))
                    points.Add((x.Value, y.Value));
                index++;
            }
            return points;
        }

        internal abstract object ReadYValue(object item);

        static double? ToDouble(object value)
        {
            if (value == null)
                return null;
            if (value is DateTime time)
                return time.ToOADate();
            try
            {
                return Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception exception) when (exception is FormatException || exception is InvalidCastException)
            {
                return null;
            }
        }
    }

    public class FastLineSeries : ChartSeries
    {
        public static readonly BindableProperty YBindingPathProperty = BindableProperty.Create(nameof(YBindingPath), typeof(string),
            typeof(FastLineSeries), null);

        public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(nameof(StrokeWidth), typeof(double),
            typeof(FastLineSeries), 2d);

        public static readonly BindableProperty ShowTrackballInfoProperty = BindableProperty.Create(nameof(ShowTrackballInfo), typeof(bool),
            typeof(FastLineSeries), true);

        public string YBindingPath
        {
            get { return (string)GetValue(YBindingPathProperty); }
            set { SetValue(YBindingPathProperty, value); }
        }

        public double StrokeWidth
        {
            get { return (double)GetValue(StrokeWidthProperty); }
            set { SetValue(StrokeWidthProperty, value); }
        }

        public bool ShowTrackballInfo
        {
            get { return (bool)GetValue(ShowTrackballInfoProperty); }
            set { SetValue(ShowTrackballInfoProperty, value); }
        }

        internal override double StrokeWidthForDrawing => StrokeWidth;

        internal override object ReadYValue(object item)
        {
            return PropertyPath.GetValue(item, YBindingPath);
        }
    }

    public enum NumericalPadding
    {
        Auto,
        Round,
    }

    public class ChartAxisTitle : BindableObject
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string),
            typeof(ChartAxisTitle), null);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }

    public abstract class ChartAxis : BindableObject
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(ChartAxisTitle),
            typeof(ChartAxis), null, propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (newValue is ChartAxisTitle title)
                    SetInheritedBindingContext(title, bindable.BindingContext);
            });

        /// <summary>
        /// ShowMajorGridLines and OpposedPosition are stored only; this stub's snapshot draws no
        /// axes or grid lines, unlike SfChart, which draws major grid lines by default.
        /// </summary>
        public static readonly BindableProperty ShowMajorGridLinesProperty = BindableProperty.Create(nameof(ShowMajorGridLines), typeof(bool),
            typeof(ChartAxis), true);

        public static readonly BindableProperty OpposedPositionProperty = BindableProperty.Create(nameof(OpposedPosition), typeof(bool),
            typeof(ChartAxis), false);

        public ChartAxisTitle Title
        {
            get { return (ChartAxisTitle)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public bool ShowMajorGridLines
        {
            get { return (bool)GetValue(ShowMajorGridLinesProperty); }
            set { SetValue(ShowMajorGridLinesProperty, value); }
        }

        public bool OpposedPosition
        {
            get { return (bool)GetValue(OpposedPositionProperty); }
            set { SetValue(OpposedPositionProperty, value); }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (Title != null)
                SetInheritedBindingContext(Title, BindingContext);
        }
    }

    public class NumericalAxis : ChartAxis
    {
        public static readonly BindableProperty MinimumProperty = BindableProperty.Create(nameof(Minimum), typeof(double?),
            typeof(NumericalAxis), null);

        public static readonly BindableProperty RangePaddingProperty = BindableProperty.Create(nameof(RangePadding), typeof(NumericalPadding),
            typeof(NumericalAxis), NumericalPadding.Auto);

        public double? Minimum
        {
            get { return (double?)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public NumericalPadding RangePadding
        {
            get { return (NumericalPadding)GetValue(RangePaddingProperty); }
            set { SetValue(RangePaddingProperty, value); }
        }
    }

    public abstract class ChartBehavior : BindableObject
    {
    }

    /// <summary>
    /// Zooming and panning settings are only stored; this stub handles no touch, so unlike SfChart
    /// the chart never zooms or pans.
    /// </summary>
    public class ChartZoomPanBehavior : ChartBehavior
    {
        public static readonly BindableProperty EnableZoomingProperty = BindableProperty.Create(nameof(EnableZooming), typeof(bool),
            typeof(ChartZoomPanBehavior), true);

        public static readonly BindableProperty EnablePanningProperty = BindableProperty.Create(nameof(EnablePanning), typeof(bool),
            typeof(ChartZoomPanBehavior), true);

        public static readonly BindableProperty EnableDirectionalZoomingProperty = BindableProperty.Create(nameof(EnableDirectionalZooming),
            typeof(bool), typeof(ChartZoomPanBehavior), false);

        public static readonly BindableProperty EnableSelectionZoomingProperty = BindableProperty.Create(nameof(EnableSelectionZooming),
            typeof(bool), typeof(ChartZoomPanBehavior), false);

        public bool EnableZooming
        {
            get { return (bool)GetValue(EnableZoomingProperty); }
            set { SetValue(EnableZoomingProperty, value); }
        }

        public bool EnablePanning
        {
            get { return (bool)GetValue(EnablePanningProperty); }
            set { SetValue(EnablePanningProperty, value); }
        }

        public bool EnableDirectionalZooming
        {
            get { return (bool)GetValue(EnableDirectionalZoomingProperty); }
            set { SetValue(EnableDirectionalZoomingProperty, value); }
        }

        public bool EnableSelectionZooming
        {
            get { return (bool)GetValue(EnableSelectionZoomingProperty); }
            set { SetValue(EnableSelectionZoomingProperty, value); }
        }
    }

    /// <summary>
    /// Empty here: no trackball is shown, unlike SfChart's, which shows the values of the series
    /// under the touch.
    /// </summary>
    public class ChartTrackballBehavior : ChartBehavior
    {
    }
}
