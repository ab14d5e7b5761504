// Stand-in for Xamarin.Forms: Brush, GradientBrush, LinearGradientBrush and GradientStop(Collection);
// and Xamarin.Forms.Shapes.Geometry, the type of VisualElement.Clip.
using System.Collections.ObjectModel;

namespace Xamarin.Forms
{
    /// <summary>
    /// Empty here, unlike the Brush in Xamarin.Forms, which declares members such as IsEmpty; this
    /// stub has none of them.
    /// </summary>
    public abstract class Brush : Element
    {
    }

    [ContentProperty(nameof(GradientStops))]
    public abstract class GradientBrush : Brush
    {
        public static readonly BindableProperty GradientStopsProperty = BindableProperty.Create(nameof(GradientStops), typeof(GradientStopCollection),
            typeof(GradientBrush), null, defaultValueCreator: bindable => new GradientStopCollection());

        public GradientStopCollection GradientStops
        {
            get { return (GradientStopCollection)GetValue(GradientStopsProperty); }
            set { SetValue(GradientStopsProperty, value); }
        }
    }

    public class LinearGradientBrush : GradientBrush
    {
        public static readonly BindableProperty StartPointProperty = BindableProperty.Create(nameof(StartPoint), typeof(Point), typeof(LinearGradientBrush),
            new Point(0, 0));
        public static readonly BindableProperty EndPointProperty = BindableProperty.Create(nameof(EndPoint), typeof(Point), typeof(LinearGradientBrush),
            new Point(1, 1));

        public Point StartPoint
        {
            get { return (Point)GetValue(StartPointProperty); }
            set { SetValue(StartPointProperty, value); }
        }

        public Point EndPoint
        {
            get { return (Point)GetValue(EndPointProperty); }
            set { SetValue(EndPointProperty, value); }
        }
    }

    public class GradientStop : Element
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(GradientStop), Color.Default);
        public static readonly BindableProperty OffsetProperty = BindableProperty.Create(nameof(Offset), typeof(float), typeof(GradientStop), 0f);

        public GradientStop()
        {
        }

        public GradientStop(Color color, float offset)
        {
            Color = color;
            Offset = offset;
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public float Offset
        {
            get { return (float)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }
    }

    public class GradientStopCollection : ObservableCollection<GradientStop>
    {
    }
}

namespace Xamarin.Forms.Shapes
{
    public abstract class Geometry : BindableObject
    {
    }
}
