/*
 * Defines a button whose content is a single auto-fitting label, and forwards every text-related
 * bindable property of the button to that label. Property changes are routed through
 * OnPropertyChanged, which also sizes the button from its font size, binds the corner radius to
 * the height, and swaps the overlay colour for the text and outlined styles. While attached to a
 * parent, it listens to the ButtonBehavior's visual state and greys the text when that state is
 * "Disabled". On each tap release it can hand the base class a tracking ID built from the label
 * text.
 */
using Quavatia.Behaviors;
using Quavatia.Converters;
using Quavatia.Util;
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Quavatia.CustomControls
{
    public class Button : FrameButtonContainer, IElasticView
    {
        /// <summary>
        /// Created at field initialisation so it already exists when the constructor assigns it as
        /// ButtonContent. Text, colour and font properties set on the button are copied onto this
        /// label rather than drawn by the button itself.
        /// </summary>
        public AFLabel Label = new AFLabel
        {
            HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
            VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
            AutoFit = true,

        }; 

        public static readonly BindableProperty CornerRadiusPercentageProperty =
            BindableProperty.Create(nameof(CornerRadiusPercentage), typeof(float), typeof(Button), default(float), BindingMode.OneWay);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(Button), default(string), BindingMode.OneWay);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(Button), default(Color), BindingMode.OneWay);

        /// <summary>
        /// The default of 15 is also the value Resize compares against to detect that no font size
        /// was set explicitly.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(Button), 15d, BindingMode.OneWay);

        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(Button), default(string), BindingMode.OneWay);

        public static readonly BindableProperty FontAttributesProperty =
            BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(Button), default(FontAttributes), BindingMode.OneWay);

        public static readonly BindableProperty FormattedTextProperty =
            BindableProperty.Create(nameof(FormattedText), typeof(FormattedString), typeof(Button), default(FormattedString), BindingMode.OneWay);

        public Button()
        {
            ButtonContent = Label;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            if (Parent != null)
            {
                // The handler is removed before it is added, so being given a new parent never
                // subscribes it twice. Clearing the parent unsubscribes it, so a detached button
                // stops reacting to state changes.
                ButtonBehavior.VisualStateChanged -= OnVisualStateChanged;
                ButtonBehavior.VisualStateChanged += OnVisualStateChanged;
            }
            else
            {
                ButtonBehavior.VisualStateChanged -= OnVisualStateChanged;
            }
        }

        protected override void OnTouchedAction(object sender, ButtonBehavior.TouchEventArgs e)
        {

            // A TrackingID is built only when none is set already, so an ID assigned elsewhere is
            // left as it is. It is cleared straight after the base call, so it exists only while
            // the base class handles this Up action.
            if (e.Action == TouchAction.Up && TrackingID == null && ShouldBeTracked)
            {
                // The label text is passed through Translate.FromCurrentTo with a fixed en-US
                // culture, so the ID does not vary with the user's UI language.
                TrackingID = Translate.FromCurrentTo(Label.Text, new CultureInfo("en-US"));
                
                base.OnTouchedAction(sender, e);

                TrackingID = null;
            }
            else
            {
                base.OnTouchedAction(sender, e);
            }

            
        }

        void OnVisualStateChanged(object sender, System.EventArgs e)
        {

            // Any state other than "Disabled" restores the bound TextColor, which undoes the
            // disabled colour once the button is enabled again.
            if (ButtonBehavior.CurrentState != "Disabled")
            {
                Label.TextColor = TextColor;
            }
            else
            {
                Label.TextColor = Styles.Colors.Disabled;
            }
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == TextProperty.PropertyName)
            {
                Label.Text = Text;
            }
            else if (propertyName == TextColorProperty.PropertyName)
            {
                Label.TextColor = TextColor;
                // For the text and outlined styles, the overlay colour follows the text colour.
                // The Style branch below repeats this check, so the result is the same whichever
                // of the two properties is set last.
                if (Style == Styles.ButtonStyle.TextButtonStyle || Style == Styles.ButtonStyle.OutlinedStyle)
                {
                    OverlayColor = TextColor;
                }
            }
            else if (propertyName == FontSizeProperty.PropertyName)
            {
                Label.FontSize = FontSize;
                // The height follows the font size at a ratio of 1.4. The default size of 15 gives
                // a HeightRequest of about 21.
                this.HeightRequest = FontSize * 1.4f;
                
            }
            else if (propertyName == FontFamilyProperty.PropertyName)
            {
                Label.FontFamily = FontFamily;
            }
            else if (propertyName == FontAttributesProperty.PropertyName)
            {
                Label.FontAttributes = FontAttributes;
            }
            else if (propertyName == FormattedTextProperty.PropertyName)
            {
                Label.FormattedText = FormattedText;
            }
            else if (propertyName == StyleProperty.PropertyName)
            {
                if (Style == Styles.ButtonStyle.TextButtonStyle || Style == Styles.ButtonStyle.OutlinedStyle)
                {
                    OverlayColor = TextColor;
                }
            }

            else if (propertyName == CornerRadiusPercentageProperty.PropertyName)
            {
                // Values outside 0 to 1 are clamped rather than rejected. For example, 1.5 becomes
                // 1, -0.2 becomes 0 and 0.5 stays 0.5. NaN fails both comparisons and becomes 0.
                float cornerPercentage = CornerRadiusPercentage >= 0.0f && CornerRadiusPercentage <= 1.0f ? CornerRadiusPercentage : CornerRadiusPercentage > 1.0f ? 1 : 0;
                // Any earlier corner-radius binding is removed first, so only the binding with the
                // newest percentage stays active.
                RemoveBinding(Frame.CornerRadiusProperty);
                
                // Frame.CornerRadius is bound to this button's own Height through
                // MultiplyByConverter, with the clamped fraction as the parameter. The radius is
                // then recalculated whenever the height changes, not only when the percentage is
                // set.
                Binding binding = new Binding(
                    path: nameof(Button.Height),
                    mode: BindingMode.Default,
                    converter: new MultiplyByConverter(),
                    converterParameter: cornerPercentage,
                    source: this
                );

                SetBinding(Frame.CornerRadiusProperty, binding);
            }


            // https://forums.xamarin.com/discussion/135552/rearrange-behaviors

            else if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {

                // The list is copied with ToList before any removal, so the Behaviors collection
                // is not changed while it is being enumerated. After each renderer change, exactly
                // one fresh ElasticViewBehavior is attached, and it is last in the collection.
                var elasticViewBehaviors = Behaviors.Where(bh => bh is ElasticViewBehavior).ToList();

                foreach (var bhr in elasticViewBehaviors)
                                Behaviors.Remove(bhr);

                Behaviors.Add(new ElasticViewBehavior());
            }
        }

        public void Rearrange()
        {
        }

        public void Resize()
        {
            // This applies only while FontSize still equals the default of 15. Only the label's
            // size changes: the FontSize property and the HeightRequest derived from it stay as
            // they are.
            if (FontSize == (double)FontSizeProperty.DefaultValue)
            {
                Label.FontSize = Styles.Parameters.FontSizeMedium;
            }
        }

        /// <summary>
        /// Defines corner radius perecentage relative to the height of the button. 
        /// Valid values are from 0f to 1f - where 0f equals 0% of height and 1f equals 100% of height.
        /// </summary>
        public float CornerRadiusPercentage
        {
            get { return (float)GetValue(CornerRadiusPercentageProperty); }
            set { SetValue(CornerRadiusPercentageProperty, value); }
        }

        /// <summary>
        /// Defines the text to use in button. Use "TextColor" to defines color of the text.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Defines the text color of the text displayed in button.
        /// </summary>
        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        /// <summary>
        /// Defines font size of text label in button.
        /// </summary>
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        /// <summary>
        /// Defines font family of text label in button.
        /// </summary>
        public string FontFamily
        {
            get { return (string)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        /// <summary>
        /// Defines font attributes of text label in button.
        /// </summary>
        public FontAttributes FontAttributes
        {
            get { return (FontAttributes)GetValue(FontAttributesProperty); }
            set { SetValue(FontAttributesProperty, value); }
        }

        /// <summary>
        /// Allows defining structured text using "FormattedString".
        /// If this property in set, single color defined by "TextColor" property cannot be applied.
        /// </summary>
        public FormattedString FormattedText
        {
            get { return (FormattedString)GetValue(FormattedTextProperty); }
            set { SetValue(FormattedTextProperty, value); }
        }
    }
}
