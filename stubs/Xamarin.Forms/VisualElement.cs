// Stand-in for Xamarin.Forms: NavigableElement, VisualElement and View (the visual properties, focus,
// behaviors, measuring and Layout(bounds)). Nothing is drawn: sizes come from Measure/Layout calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms.Shapes;

namespace Xamarin.Forms
{
    public class NavigableElement : Element
    {
        /// <summary>
        /// Only the Style set on this property is applied. Unlike Xamarin.Forms, which merges in an
        /// implicit style found by target type in Resources and any StyleClass styles, this stub
        /// has neither.
        /// </summary>
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(NavigableElement),
            null, propertyChanged: (bindable, oldValue, newValue) =>
            {
                ((Style)oldValue)?.Unapply(bindable);
                ((Style)newValue)?.Apply(bindable);
            });

        public Style Style
        {
            get { return (Style)GetValue(StyleProperty); }
            set { SetValue(StyleProperty, value); }
        }
    }

    public class VisualElement : NavigableElement, IAnimatable
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true,
            propertyChanged: (bindable, oldValue, newValue) => ((VisualElement)bindable).InvalidateMeasure());
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1d,
            coerceValue: (bindable, value) => Math.Min(1, Math.Max(0, (double)value)));
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty ScaleXProperty = BindableProperty.Create(nameof(ScaleX), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty ScaleYProperty = BindableProperty.Create(nameof(ScaleY), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty RotationProperty = BindableProperty.Create(nameof(Rotation), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty RotationXProperty = BindableProperty.Create(nameof(RotationX), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty RotationYProperty = BindableProperty.Create(nameof(RotationY), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty TranslationXProperty = BindableProperty.Create(nameof(TranslationX), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty TranslationYProperty = BindableProperty.Create(nameof(TranslationY), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty AnchorXProperty = BindableProperty.Create(nameof(AnchorX), typeof(double), typeof(VisualElement), .5d);
        public static readonly BindableProperty AnchorYProperty = BindableProperty.Create(nameof(AnchorY), typeof(double), typeof(VisualElement), .5d);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d,
            propertyChanged: (bindable, oldValue, newValue) => ((VisualElement)bindable).InvalidateMeasure());
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d,
            propertyChanged: (bindable, oldValue, newValue) => ((VisualElement)bindable).InvalidateMeasure());
        public static readonly BindableProperty MinimumWidthRequestProperty = BindableProperty.Create(nameof(MinimumWidthRequest), typeof(double),
            typeof(VisualElement), -1d, propertyChanged: (bindable, oldValue, newValue) => ((VisualElement)bindable).InvalidateMeasure());
        public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Create(nameof(MinimumHeightRequest), typeof(double),
            typeof(VisualElement), -1d, propertyChanged: (bindable, oldValue, newValue) => ((VisualElement)bindable).InvalidateMeasure());
        public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create(nameof(InputTransparent), typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty BackgroundProperty = BindableProperty.Create(nameof(Background), typeof(Brush), typeof(VisualElement), null);
        public static readonly BindableProperty VisualProperty = BindableProperty.Create(nameof(Visual), typeof(IVisual), typeof(VisualElement), VisualMarker.Default);
        public static readonly BindableProperty FlowDirectionProperty = BindableProperty.Create(nameof(FlowDirection), typeof(FlowDirection), typeof(VisualElement),
            FlowDirection.MatchParent);
        public static readonly BindableProperty TabIndexProperty = BindableProperty.Create(nameof(TabIndex), typeof(int), typeof(VisualElement), 0);
        public static readonly BindableProperty IsTabStopProperty = BindableProperty.Create(nameof(IsTabStop), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty ClipProperty = BindableProperty.Create(nameof(Clip), typeof(Geometry), typeof(VisualElement), null);

        static readonly BindablePropertyKey XPropertyKey = BindableProperty.CreateReadOnly(nameof(X), typeof(double), typeof(VisualElement), 0d);
        static readonly BindablePropertyKey YPropertyKey = BindableProperty.CreateReadOnly(nameof(Y), typeof(double), typeof(VisualElement), 0d);
        static readonly BindablePropertyKey WidthPropertyKey = BindableProperty.CreateReadOnly(nameof(Width), typeof(double), typeof(VisualElement), -1d);
        static readonly BindablePropertyKey HeightPropertyKey = BindableProperty.CreateReadOnly(nameof(Height), typeof(double), typeof(VisualElement), -1d);
        static readonly BindablePropertyKey IsFocusedPropertyKey = BindableProperty.CreateReadOnly(nameof(IsFocused), typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty XProperty = XPropertyKey.BindableProperty;
        public static readonly BindableProperty YProperty = YPropertyKey.BindableProperty;
        public static readonly BindableProperty WidthProperty = WidthPropertyKey.BindableProperty;
        public static readonly BindableProperty HeightProperty = HeightPropertyKey.BindableProperty;
        public static readonly BindableProperty IsFocusedProperty = IsFocusedPropertyKey.BindableProperty;

        static VisualElement focusedElement;
        readonly BehaviorCollection behaviors;
        ResourceDictionary resources;

        public VisualElement()
        {
            behaviors = new BehaviorCollection(this);
        }

        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;
        public event EventHandler SizeChanged;
        public event EventHandler MeasureInvalidated;

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        public double Opacity
        {
            get { return (double)GetValue(OpacityProperty); }
            set { SetValue(OpacityProperty, value); }
        }

        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        public double ScaleX
        {
            get { return (double)GetValue(ScaleXProperty); }
            set { SetValue(ScaleXProperty, value); }
        }

        public double ScaleY
        {
            get { return (double)GetValue(ScaleYProperty); }
            set { SetValue(ScaleYProperty, value); }
        }

        public double Rotation
        {
            get { return (double)GetValue(RotationProperty); }
            set { SetValue(RotationProperty, value); }
        }

        public double RotationX
        {
            get { return (double)GetValue(RotationXProperty); }
            set { SetValue(RotationXProperty, value); }
        }

        public double RotationY
        {
            get { return (double)GetValue(RotationYProperty); }
            set { SetValue(RotationYProperty, value); }
        }

        public double TranslationX
        {
            get { return (double)GetValue(TranslationXProperty); }
            set { SetValue(TranslationXProperty, value); }
        }

        public double TranslationY
        {
            get { return (double)GetValue(TranslationYProperty); }
            set { SetValue(TranslationYProperty, value); }
        }

        public double AnchorX
        {
            get { return (double)GetValue(AnchorXProperty); }
            set { SetValue(AnchorXProperty, value); }
        }

        public double AnchorY
        {
            get { return (double)GetValue(AnchorYProperty); }
            set { SetValue(AnchorYProperty, value); }
        }

        public double WidthRequest
        {
            get { return (double)GetValue(WidthRequestProperty); }
            set { SetValue(WidthRequestProperty, value); }
        }

        public double HeightRequest
        {
            get { return (double)GetValue(HeightRequestProperty); }
            set { SetValue(HeightRequestProperty, value); }
        }

        public double MinimumWidthRequest
        {
            get { return (double)GetValue(MinimumWidthRequestProperty); }
            set { SetValue(MinimumWidthRequestProperty, value); }
        }

        public double MinimumHeightRequest
        {
            get { return (double)GetValue(MinimumHeightRequestProperty); }
            set { SetValue(MinimumHeightRequestProperty, value); }
        }

        public bool InputTransparent
        {
            get { return (bool)GetValue(InputTransparentProperty); }
            set { SetValue(InputTransparentProperty, value); }
        }

        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        public IVisual Visual
        {
            get { return (IVisual)GetValue(VisualProperty); }
            set { SetValue(VisualProperty, value); }
        }

        public FlowDirection FlowDirection
        {
            get { return (FlowDirection)GetValue(FlowDirectionProperty); }
            set { SetValue(FlowDirectionProperty, value); }
        }

        public int TabIndex
        {
            get { return (int)GetValue(TabIndexProperty); }
            set { SetValue(TabIndexProperty, value); }
        }

        public bool IsTabStop
        {
            get { return (bool)GetValue(IsTabStopProperty); }
            set { SetValue(IsTabStopProperty, value); }
        }

        public Geometry Clip
        {
            get { return (Geometry)GetValue(ClipProperty); }
            set { SetValue(ClipProperty, value); }
        }

        public double X => (double)GetValue(XProperty);
        public double Y => (double)GetValue(YProperty);
        public double Width => (double)GetValue(WidthProperty);
        public double Height => (double)GetValue(HeightProperty);
        public bool IsFocused => (bool)GetValue(IsFocusedProperty);

        public Rectangle Bounds
        {
            get { return new Rectangle(X, Y, Width, Height); }
            private set
            {
                bool resized = value.Width != Width || value.Height != Height;
                SetValue(XPropertyKey, value.X);
                SetValue(YPropertyKey, value.Y);
                SetValue(WidthPropertyKey, value.Width);
                SetValue(HeightPropertyKey, value.Height);
                if (resized)
                {
                    OnSizeAllocated(value.Width, value.Height);
                    SizeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public IList<Behavior> Behaviors => behaviors;

        public ResourceDictionary Resources
        {
            get { return resources ??= new ResourceDictionary(); }
            set { resources = value; }
        }

        internal ResourceDictionary ResourcesIfCreated => resources;

        /// <summary>
        /// Unlike Xamarin.Forms, where Focus asks the platform through FocusChangeRequested and
        /// returns false when no renderer answers, this stub grants focus itself to any element
        /// that is enabled and visible. It also keeps a single focused element in a static field,
        /// shared across all elements, and unfocuses the previous one first.
        /// </summary>
        public bool Focus()
        {
            if (!IsEnabled || !IsVisible)
                return false;
            if (IsFocused)
                return true;
            var previous = focusedElement;
            focusedElement = this;
            if (previous != null && previous != this)
                previous.Unfocus();
            SetValue(IsFocusedPropertyKey, true);
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }

        /// <summary>
        /// This stub clears focus directly. Xamarin.Forms instead asks the platform through
        /// FocusChangeRequested.
        /// </summary>
        public void Unfocus()
        {
            if (!IsFocused)
                return;
            if (focusedElement == this)
                focusedElement = null;
            SetValue(IsFocusedPropertyKey, false);
            Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }

        public SizeRequest Measure(double widthConstraint, double heightConstraint, MeasureFlags flags = MeasureFlags.None)
        {
            bool includeMargins = (flags & MeasureFlags.IncludeMargins) != 0;
            var margin = this is View view && includeMargins ? view.Margin : default(Thickness);
            if (!IsVisible)
                return new SizeRequest(Size.Zero);

            var result = OnMeasure(Math.Max(0, widthConstraint - margin.HorizontalThickness), Math.Max(0, heightConstraint - margin.VerticalThickness));
            var request = result.Request;
            var minimum = result.Minimum;
            if (WidthRequest >= 0)
                request.Width = WidthRequest;
            if (HeightRequest >= 0)
                request.Height = HeightRequest;
            if (MinimumWidthRequest >= 0)
                minimum.Width = MinimumWidthRequest;
            if (MinimumHeightRequest >= 0)
                minimum.Height = MinimumHeightRequest;
            minimum.Width = Math.Min(minimum.Width, request.Width);
            minimum.Height = Math.Min(minimum.Height, request.Height);
            if (includeMargins)
            {
                request.Width += margin.HorizontalThickness;
                request.Height += margin.VerticalThickness;
                minimum.Width += margin.HorizontalThickness;
                minimum.Height += margin.VerticalThickness;
            }
            return new SizeRequest(request, minimum);
        }

        /// <summary>Without a platform there is no native size: an element asks for nothing beyond its requests.</summary>
        protected virtual SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(Size.Zero);
        }

        protected virtual void OnSizeAllocated(double width, double height)
        {
        }

        protected virtual void InvalidateMeasure()
        {
            MeasureInvalidated?.Invoke(this, EventArgs.Empty);
        }

        public void Layout(Rectangle bounds)
        {
            Bounds = bounds;
        }

        /// <summary>
        /// BatchBegin and BatchCommit are empty in this stub. In Xamarin.Forms they keep a count of
        /// open batches, and BatchCommit raises BatchCommitted when that count returns to zero.
        /// </summary>
        public void BatchBegin()
        {
        }

        public void BatchCommit()
        {
        }

        sealed class BehaviorCollection : Collection<Behavior>
        {
            readonly VisualElement owner;

            public BehaviorCollection(VisualElement owner)
            {
                this.owner = owner;
            }

            protected override void InsertItem(int index, Behavior item)
            {
                if (item == null)
                    throw new ArgumentNullException(nameof(item));
                base.InsertItem(index, item);
                item.AttachTo(owner);
            }

            protected override void RemoveItem(int index)
            {
                var item = this[index];
                base.RemoveItem(index);
                item.DetachFrom(owner);
            }

            protected override void SetItem(int index, Behavior item)
            {
                var old = this[index];
                base.SetItem(index, item);
                old.DetachFrom(owner);
                item.AttachTo(owner);
            }

            protected override void ClearItems()
            {
                var items = new List<Behavior>(this);
                base.ClearItems();
                foreach (var item in items)
                    item.DetachFrom(owner);
            }
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions),
            typeof(View), LayoutOptions.Fill, propertyChanged: (bindable, oldValue, newValue) => ((View)bindable).InvalidateMeasure());
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions),
            typeof(View), LayoutOptions.Fill, propertyChanged: (bindable, oldValue, newValue) => ((View)bindable).InvalidateMeasure());
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness),
            propertyChanged: (bindable, oldValue, newValue) => ((View)bindable).InvalidateMeasure());

        readonly GestureRecognizerCollection gestureRecognizers;

        public View()
        {
            gestureRecognizers = new GestureRecognizerCollection(this);
        }

        public LayoutOptions HorizontalOptions
        {
            get { return (LayoutOptions)GetValue(HorizontalOptionsProperty); }
            set { SetValue(HorizontalOptionsProperty, value); }
        }

        public LayoutOptions VerticalOptions
        {
            get { return (LayoutOptions)GetValue(VerticalOptionsProperty); }
            set { SetValue(VerticalOptionsProperty, value); }
        }

        public Thickness Margin
        {
            get { return (Thickness)GetValue(MarginProperty); }
            set { SetValue(MarginProperty, value); }
        }

        public IList<IGestureRecognizer> GestureRecognizers => gestureRecognizers;

        sealed class GestureRecognizerCollection : Collection<IGestureRecognizer>
        {
            readonly View owner;

            public GestureRecognizerCollection(View owner)
            {
                this.owner = owner;
            }

            protected override void InsertItem(int index, IGestureRecognizer item)
            {
                base.InsertItem(index, item);
                if (item is Element element)
                    owner.AddLogicalChild(element);
            }

            protected override void RemoveItem(int index)
            {
                var item = this[index];
                base.RemoveItem(index);
                if (item is Element element)
                    owner.RemoveLogicalChild(element);
            }

            protected override void SetItem(int index, IGestureRecognizer item)
            {
                RemoveItem(index);
                InsertItem(index, item);
            }

            protected override void ClearItems()
            {
                var items = new List<IGestureRecognizer>(this);
                base.ClearItems();
                foreach (var item in items)
                {
                    if (item is Element element)
                        owner.RemoveLogicalChild(element);
                }
            }
        }
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused)
        {
            VisualElement = visualElement ?? throw new ArgumentNullException(nameof(visualElement));
            IsFocused = isFocused;
        }

        public bool IsFocused { get; }
        public VisualElement VisualElement { get; }
    }

    [Flags]
    public enum MeasureFlags
    {
        None = 0,
        IncludeMargins = 1 << 0,
    }

    public enum FlowDirection
    {
        MatchParent = 0,
        LeftToRight = 1,
        RightToLeft = 2,
    }

    public interface IVisual
    {
    }

    public static class VisualMarker
    {
        sealed class Marker : IVisual
        {
        }

        public static IVisual Default { get; } = new Marker();
    }
}
