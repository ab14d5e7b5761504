/*
 * Holds the state of one sensor shape drawn on a SkiaSharp canvas: an outline path with the center
 * and bounds derived from it, display values and a touch command. Changes to Angle, Label or Color
 * call the single OnUpdate callback, so an owner can assign it and redraw. Assigning Location
 * takes over the new path, disposes the previous one and recomputes CenterPoint and Bounds from
 * the path's bounding box.
 */
using SkiaSharp;
using System;
using Xamarin.Forms;
using SkiaSharp.Views.Forms;

namespace Quavatia.CustomControls
{
    public class MountingSensorModel : Element
    {
        /// <summary>
        /// Angle, Label and Color share this change callback, and the null-conditional call makes a
        /// change do nothing while no OnUpdate is assigned.
        /// </summary>
        public static readonly BindableProperty AngleProperty = BindableProperty.Create(nameof(Angle), typeof(float), typeof(MountingSensorModel), null, BindingMode.OneWay, null,
            (bindable, oldValue, newValue) =>
            {
                (bindable as MountingSensorModel).OnUpdate?.Invoke();
            });

        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(MountingSensorModel), null, BindingMode.OneWay, null,
            (bindable, oldValue, newValue) =>
            {
                (bindable as MountingSensorModel).OnUpdate?.Invoke();
            });

        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(MountingSensorModel), Color.Transparent, BindingMode.OneWay, null,
            (bindable, oldValue, newValue) =>
            {
                (bindable as MountingSensorModel).OnUpdate?.Invoke();
            });

        /// <summary>
        /// HighlightStyle has no change callback, so setting it does not trigger OnUpdate.
        /// </summary>
        public static readonly BindableProperty HighlightStyleProperty = BindableProperty.Create(nameof(HighlightStyle), typeof(HighlightStyleEnum), typeof(MountingSensorModel), null, BindingMode.OneWay, null);

        public static readonly BindableProperty OnTouchCommandProperty = BindableProperty.Create(
           propertyName: nameof(OnTouchCommand),
           returnType: typeof(Command),
           declaringType: typeof(MountingSensorModel));

        public static readonly BindableProperty OnTouchCommandParameterProperty = BindableProperty.Create(
          propertyName: nameof(OnTouchCommandParameter),
          returnType: typeof(object),
          declaringType: typeof(MountingSensorModel));

        public static readonly BindableProperty CenterPointProperty = BindableProperty.Create(
          propertyName: nameof(CenterPoint),
          returnType: typeof(Point),
          declaringType: typeof(MountingSensorModel));

        /// <summary>
        /// This is one delegate slot, not an event, so assigning it replaces any earlier callback.
        /// </summary>
        public Action OnUpdate { get; set; }

        public float Angle { get => (float)GetValue(AngleProperty); set => SetValue(AngleProperty, value); }

        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }

        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }

        public HighlightStyleEnum HighlightStyle
        {
            get => (HighlightStyleEnum)GetValue(HighlightStyleProperty);
            set => SetValue(HighlightStyleProperty, value);
        }

        public Command OnTouchCommand
        {
            get => (Command)GetValue(OnTouchCommandProperty);
            set => SetValue(OnTouchCommandProperty, value);
        }

        public object OnTouchCommandParameter
        {
            get => GetValue(OnTouchCommandParameterProperty);
            set => SetValue(OnTouchCommandParameterProperty, value);
        }

        public Point CenterPoint
        {
            get => (Point)GetValue(CenterPointProperty);
            set => SetValue(CenterPointProperty, value);
        }

        /// <summary>
        /// Starts as an empty path so Location can be read before it is first assigned.
        /// </summary>
        private SKPath _Location = new SKPath();

        public SKPath Location
        {
            get => _Location;
            set
            {
                if (value != _Location)
                {
                    // The model owns its path: the previous instance is disposed here, so code
                    // that kept a reference to it must not use it after the swap.
                    _Location?.Dispose();
                    _Location = value;
                    // CenterPoint is the midpoint of the path's bounding box, so bounds Left 10,
                    // Top 0, Right 30, Bottom 20 give (20, 10).
                    CenterPoint = new Point(_Location.Bounds.MidX, _Location.Bounds.MidY);
                    Bounds = Location.Bounds.ToFormsRect();
                    OnPropertyChanged();
                }
            }
        }

        private Rectangle _Bounds;

        public Rectangle Bounds
        {
            get => _Bounds;
            set
            {
                // A change is raised only when the rectangle differs, so assigning equal bounds
                // from Location raises nothing.
                if (value != _Bounds)
                {
                    _Bounds = value;
                    OnPropertyChanged();
                }
            }
        }

        public enum HighlightStyleEnum
        {
            InnerBorder,
            SLogo,
            OuterBorder
        }
    }
}
