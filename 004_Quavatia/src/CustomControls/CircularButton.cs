/*
 * Wraps an inner Button in a layout that sizes and places its one child as a square, so the button
 * shows with equal width and height. Each bindable property declared here mirrors a Button
 * property. Whenever one of them changes, OnPropertyChanged copies the new value onto the inner
 * Button, so values flow from the wrapper to the button and not back. Content starts as that
 * Button, and the Content case, OnChildAdded and the child list work together to keep Content as
 * the one child. Touch events from the Button are re-raised as OnTouchAction while the control has
 * a parent.
 */
using System;
using Quavatia.Effects;
using Quavatia.Behaviors;
using Xamarin.Forms;

namespace Quavatia.CustomControls
{

    [ContentProperty(nameof(Content))]
    public class CircularButton : Layout<View>
    {
        #region Public Delegate events
        /// <summary>
        /// Raised with this control as sender whenever the inner Button raises its own
        /// OnTouchAction. The Button handler that does this is only hooked up while the control has
        /// a parent (see OnParentSet), so subscribers get no events before the control is attached
        /// or after it is detached.
        /// </summary>
        public event ButtonBehavior.TouchActionEventHandler OnTouchAction;
        #endregion

        #region Public Bindable Properties
        /// <summary>
        /// Every property here is TwoWay with a null default, except ShouldBeTracked, which
        /// defaults to true. None has a property-changed callback, so forwarding to the inner
        /// Button happens only through the OnPropertyChanged override.
        /// </summary>
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(CircularButton), null, BindingMode.TwoWay);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(Command), typeof(CircularButton), null, BindingMode.TwoWay);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(CircularButton), null, BindingMode.TwoWay);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(CircularButton), null, BindingMode.TwoWay);
        public static readonly BindableProperty TooltipTextProperty = BindableProperty.Create(nameof(TooltipText), typeof(string), typeof(CircularButton), null, BindingMode.TwoWay);
        public static readonly BindableProperty TooltipPositionProperty = BindableProperty.Create(nameof(TooltipPosition), typeof(TooltipPosition), typeof(CircularButton), null, BindingMode.TwoWay);
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(CircularButton), null, BindingMode.TwoWay);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(CircularButton), null, BindingMode.TwoWay);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CircularButton), null, BindingMode.TwoWay);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(CircularButton), null, BindingMode.TwoWay);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(CircularButton), null, BindingMode.TwoWay);
        public static readonly BindableProperty FormattedTextProperty = BindableProperty.Create(nameof(FormattedText), typeof(FormattedString), typeof(CircularButton), null, BindingMode.TwoWay);
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(CircularButton), null, BindingMode.TwoWay);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CircularButton), null, BindingMode.TwoWay);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(CircularButton), null, BindingMode.TwoWay);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(CircularButton), null, BindingMode.TwoWay);
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(CircularButton), null, BindingMode.TwoWay);
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(CircularButton), null, BindingMode.TwoWay);
        public static readonly BindableProperty TrackingIDProperty = BindableProperty.Create(nameof(TrackingID), typeof(string), typeof(CircularButton), null, BindingMode.TwoWay);
        public static readonly BindableProperty ShouldBeTrackedProperty = BindableProperty.Create(nameof(ShouldBeTracked), typeof(bool), typeof(CircularButton), true, BindingMode.TwoWay);
        #endregion

        #region Public Properties wrapped to bindable properties
        public Command Command
        {
            get => (Command)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }
        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }
        public string TooltipText
        {
            get => (string)GetValue(TooltipTextProperty);
            set => SetValue(TooltipTextProperty, value);
        }
        public TooltipPosition TooltipPosition
        {
            get => (TooltipPosition)GetValue(TooltipPositionProperty);
            set => SetValue(TooltipPositionProperty, value);
        }
        public string TrackingID
        {
            get => (string)GetValue(TrackingIDProperty);
            set => SetValue(TrackingIDProperty, value);
        }
        public bool ShouldBeTracked
        {
            get => (bool)GetValue(ShouldBeTrackedProperty);
            set => SetValue(ShouldBeTrackedProperty, value);
        }
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }
        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }
        public string FontFamily
        {
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }
        public FontAttributes FontAttributes
        {
            get => (FontAttributes)GetValue(FontAttributesProperty);
            set => SetValue(FontAttributesProperty, value);
        }
        public FormattedString FormattedText
        {
            get => (FormattedString)GetValue(FormattedTextProperty);
            set => SetValue(FormattedTextProperty, value);
        }
        /// <summary>
        /// Unlike the other wrappers, WidthRequest and HeightRequest have no bindable property of
        /// their own. They read and write the inner Button's size requests directly, so they never
        /// pass through OnPropertyChanged.
        /// </summary>
        public double WidthRequest
        {
            get => (double)Button.GetValue(VisualElement.WidthRequestProperty);
            set => Button.SetValue(VisualElement.WidthRequestProperty, value);
        }
        public double HeightRequest
        {
            get => (double)Button.GetValue(VisualElement.HeightRequestProperty);
            set => Button.SetValue(VisualElement.HeightRequestProperty, value);
        }
        public Style Style
        {
            get => (Style)GetValue(StyleProperty);
            set => SetValue(StyleProperty, value);
        }
        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }
        public Color BackgroundColor
        {
            get => (Color)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }
        public Thickness Padding
        {
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }
        public double Scale
        {
            get => (double)GetValue(ScaleProperty);
            set => SetValue(ScaleProperty, value);
        }
        public bool HasShadow
        {
            get => (bool)GetValue(HasShadowProperty);
            set => SetValue(HasShadowProperty, value);
        }
        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }
        #endregion

        #region Private Variables
        /// <summary>
        /// The inner control that every forwarded property lands on. The field initializer runs
        /// before the constructor body, so the Button already exists when the constructor assigns
        /// it to Content.
        /// </summary>
        Button Button = new Button
        {
            CornerRadiusPercentage = 0.5f,
            Padding = new Thickness(10)
        };
        #endregion

        #region Constructors
        public CircularButton()
        {
            // Assigning Content runs the Content case of OnPropertyChanged, which adds the Button
            // as the only child.
            Content = Button;
        }

        /// <summary>
        /// Passes the Button's touch arguments through unchanged but with this wrapper as sender.
        /// The null-conditional call skips raising the event when nobody has subscribed.
        /// </summary>
        void OnTouchedAction(object sender, ButtonBehavior.TouchEventArgs e)
        {
            OnTouchAction?.Invoke(this, e);
        }
        #endregion

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Each case copies exactly one wrapper property onto the inner Button, and names not
            // listed are ignored. A property changed on the Button directly is never copied back
            // to the wrapper.
            switch (propertyName)
            {
                #region General
                case nameof(Command):
                    Button.Command = Command;
                    break;
                case nameof(CommandParameter):
                    Button.CommandParameter = CommandParameter;
                    break;
                case nameof(IsEnabled):
                    Button.IsEnabled = IsEnabled;
                    break;
                case nameof(TooltipText):
                    Button.TooltipText = TooltipText;
                    break;
                case nameof(TooltipPosition):
                    Button.TooltipPosition = TooltipPosition;
                    break;
                case nameof(Text):
                    Button.Text = Text;
                    break;
                case nameof(FontSize):
                    Button.FontSize = FontSize;
                    break;
                case nameof(TextColor):
                    Button.TextColor = TextColor;
                    break;
                case nameof(FontFamily):
                    Button.FontFamily = FontFamily;
                    break;
                case nameof(FontAttributes):
                    Button.FontAttributes = FontAttributes;
                    break;
                case nameof(FormattedText):
                    Button.FormattedText = FormattedText;
                    break;
                case nameof(Style):
                    Button.Style = Style;
                    break;
                case nameof(BorderColor):
                    Button.BorderColor = BorderColor;
                    break;
                case nameof(BackgroundColor):
                    Button.BackgroundColor = BackgroundColor;
                    break;
                case nameof(Padding):
                    Button.Padding = Padding;
                    break;
                case nameof(Scale):
                    Button.Scale = Scale;
                    break;
                case nameof(HasShadow):
                    Button.HasShadow = HasShadow;
                    break;
                case nameof(TrackingID):
                    Button.TrackingID = TrackingID;
                    break;
                case nameof(ShouldBeTracked):
                    Button.ShouldBeTracked = ShouldBeTracked;
                    break;
                case nameof(Content):
                    // The check avoids clearing and re-adding when Content is already the first
                    // child. Adding here raises OnChildAdded, which finds the child equal to
                    // Content and does nothing, so the two methods don't recurse.
                    if (Children.Count == 0 || Children[0] != Content)
                    {
                        Children.Clear();
                        Children.Add(Content);
                    }
                    break;
                    #endregion
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Removing the handler before adding it keeps at most one subscription if the parent
            // is set more than once. Detaching from a parent removes the handler again.
            if (Parent != null)
            {
                Button.OnTouchAction -= OnTouchedAction;
                Button.OnTouchAction += OnTouchedAction;
            }
            else
                Button.OnTouchAction -= OnTouchedAction;
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            // A view added through Children rather than Content becomes the new Content. For
            // example, adding X sets Content to X; the Content case then clears the old child and
            // adds X again, and that second call finds X equal to Content and stops.
            if (child != Content)
                Content = child as View;
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // With no Content, the base Layout measurement is used.
            if (Content == null)
                return base.OnMeasure(widthConstraint, heightConstraint);

            // Content is measured with no limits so that its natural size is known before the
            // constraints are applied.
            SizeRequest textRequestSize = Content.Measure(double.PositiveInfinity,
                                                          double.PositiveInfinity);

            double textMinDimension = Math.Min(textRequestSize.Request.Width,
                                               textRequestSize.Request.Height);

            // The request is a square whose side is the smallest of the content width, the content
            // height and both constraints. For example, content of 120x80 under a 100xInfinity
            // constraint gives min(80, min(100, Infinity)) = 80, so the request is 80x80.
            double minDimension = Math.Min(textMinDimension, Math.Min(widthConstraint, heightConstraint));
            Size size = new Size(minDimension, minDimension);
            return new SizeRequest(size);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {

            if (Content == null)
                return;

            // The child is laid out as a square whose side is the shorter of the given width and
            // height. The space left over on the longer axis is placed according to the alignment
            // switches below.
            double minDimension = Math.Min(width, height);
            double alignmentAdjustmentX = 0;
            double alignmentAdjustmentY = 0;

            // Fill gets the same offset as Center because the square never grows to the full
            // width. Start and any other value leave the square at the left edge. For example,
            // with width 200 and height 100 the side is 100; Center then gives an X offset of 50
            // and End gives 100.
            switch (HorizontalOptions.Alignment)
            {
                case LayoutAlignment.Center:
                case LayoutAlignment.Fill:
                    alignmentAdjustmentX = (width - minDimension) / 2;
                    break;
                case LayoutAlignment.End:
                    alignmentAdjustmentX = (width - minDimension);
                    break;
                case LayoutAlignment.Start:
                default:
                    break;
            }

            // Vertically, the leftover height is halved for Center and Fill, used whole for End,
            // and ignored for Start.
            switch (VerticalOptions.Alignment)
            {
                case LayoutAlignment.Center:
                case LayoutAlignment.Fill:
                    alignmentAdjustmentY = (height - minDimension) / 2;
                    break;
                case LayoutAlignment.End:
                    alignmentAdjustmentY = (height - minDimension);
                    break;
                case LayoutAlignment.Start:
                default:
                    break;
            }

            // The offsets are added to the x and y passed in, so the square stays inside the
            // region this layout was given.
            LayoutChildIntoBoundingRegion(Content, new Rectangle(x + alignmentAdjustmentX, y + alignmentAdjustmentY, minDimension, minDimension));
        }
    }
}
