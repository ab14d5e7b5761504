/*
 * Measures and clones Xamarin.Forms labels. Text measurement goes through a settable delegate, so
 * the default layout measurement can be swapped out. Copy builds a fresh Label from a fixed set of
 * the source's properties.
 */
using System.Linq;
using Xamarin.Forms;

namespace Quavatia.Util
{
    public static class LabelExtensions
    {
        public delegate Size MeasureTextDelegate(Label label);
        /// <summary>
        /// By default this asks the label for its requested size with no width or height limit.
        /// Assigning another delegate changes what every MeasureText call returns.
        /// </summary>
        public static MeasureTextDelegate DITextMeasure { get; set; } = label =>
        {
            return label.Measure(double.PositiveInfinity, double.PositiveInfinity).Request;
        };

        /// <summary>
        /// Reads the delegate at call time, so a replacement set later takes effect at once.
        /// </summary>
        public static Size MeasureText(this Label label)
        {
            return DITextMeasure(label);
        }

        /// <summary>
        /// Creates a copy of the input lable
        /// </summary>
        /// <param name="label"> The label that the copy is to be created from.</param>
        /// <returns> A copy of <paramref name="label"/>.</returns>
        public static Label Copy(this Label label)
        {
            // Only the properties listed here are carried over. Anything else, such as the
            // BindingContext, effects or gesture recognizers, keeps the new Label's defaults, and
            // the copy has no parent until it is added to a layout.
            return new Label
            {
                AnchorX = label.AnchorX,
                AnchorY = label.AnchorY,
                Background = label.Background,
                BackgroundColor = label.BackgroundColor,
                CharacterSpacing = label.CharacterSpacing,
                Clip = label.Clip,
                FlowDirection = label.FlowDirection,
                FontAttributes = label.FontAttributes,
                FontFamily = label.FontFamily,
                FontSize = label.FontSize,
                FormattedText = label.FormattedText,
                HorizontalOptions = label.HorizontalOptions,
                HorizontalTextAlignment = label.HorizontalTextAlignment,
                LineBreakMode = label.LineBreakMode,
                LineHeight = label.LineHeight,
                Margin = label.Margin,
                MaxLines = label.MaxLines,
                MinimumHeightRequest = label.MinimumHeightRequest,
                MinimumWidthRequest = label.MinimumWidthRequest,
                Padding = label.Padding,
                Rotation= label.Rotation,
                RotationX = label.RotationX,
                RotationY= label.RotationY,
                Scale= label.Scale,
                ScaleX = label.ScaleX,
                ScaleY = label.ScaleY,
                Text = label.Text,
                TextColor = label.TextColor,
                TextDecorations = label.TextDecorations,
                TextTransform = label.TextTransform,
                TextType = label.TextType,
                TranslationX = label.TranslationX,
                TranslationY = label.TranslationY,
                VerticalOptions = label.VerticalOptions,
                VerticalTextAlignment = label.VerticalTextAlignment,
                Visual = label.Visual,
                HeightRequest=label.HeightRequest,
                WidthRequest =label.WidthRequest,
                Style=label.Style,
                IsVisible=label.IsVisible,
                IsEnabled=label.IsEnabled
            };
        }
    }
}
