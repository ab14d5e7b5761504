/*
 * Builds shared Frame styles once, in the static constructor, and exposes them as get-only
 * properties. Later styles layer on earlier ones through BasedOn: Invisible extends Default, and
 * Hilighted extends Invisible. The order of construction matters because each BasedOn reads a
 * property that must already be assigned. NotificationDot stands alone. DisabledState is a
 * separate visual state that is built fresh on every read.
 */
using Xamarin.Forms;

namespace Quavatia.Styles
{
    public static class FrameStyles
    {
        public static Style Default { get; }

        public static Style Invisible { get; }

        public static Style Hilighted { get; }

        public static Style NotificationDot { get; }

        static FrameStyles()
        {
            Style style = new Style(typeof(Frame));
            style.Setters.Add(new Setter { Property = Frame.BackgroundColorProperty, Value = Colors.BackgroundLight });
            style.Setters.Add(new Setter { Property = Frame.BorderColorProperty, Value = Colors.Border });
            // The corner radius comes from Parameters.CornerRadius, a fixed 5, so every
            // Default-styled frame has the same rounding.
            style.Setters.Add(new Setter { Property = Frame.CornerRadiusProperty, Value = Parameters.CornerRadius });
            style.Setters.Add(new Setter { Property = Frame.HasShadowProperty, Value = true });
            Default = style;

            // Setters in this style override the ones it inherits from Default, so only the corner
            // radius carries over unchanged.
            Style invisibleStyle = new Style(typeof(Frame))
            {
                BasedOn = Default
            };
            invisibleStyle.Setters.Add(new Setter { Property = Frame.HasShadowProperty, Value = false });
            invisibleStyle.Setters.Add(new Setter { Property = Frame.BorderColorProperty, Value = Colors.None });
            invisibleStyle.Setters.Add(new Setter { Property = Frame.BackgroundColorProperty, Value = Colors.None });
            invisibleStyle.Setters.Add(new Setter { Property = Frame.PaddingProperty, Value = new Thickness(0) });
            Invisible = invisibleStyle;

            Style hilightedStyle = new Style(typeof(Frame))
            {
                BasedOn = Invisible
            };
            // This restates Invisible's false shadow, so a highlighted frame stays flat. It keeps
            // Invisible's zero padding and clear border but fills with Accent.
            hilightedStyle.Setters.Add(new Setter { Property = Frame.HasShadowProperty, Value = false });
            hilightedStyle.Setters.Add(new Setter { Property = Frame.BackgroundColorProperty, Value = Colors.Accent });
            Hilighted = hilightedStyle;

            // Without BasedOn, this style sets only these four properties, so corner radius and
            // size come from the frame itself.
            Style notificationDotStyle = new Style(typeof(Frame));
            notificationDotStyle.Setters.Add(new Setter { Property = Frame.VerticalOptionsProperty, Value = LayoutOptions.Start });
            notificationDotStyle.Setters.Add(new Setter { Property = Frame.PaddingProperty, Value = new Thickness(0) });
            notificationDotStyle.Setters.Add(new Setter { Property = Frame.BackgroundColorProperty , Value = Colors.Error});
            notificationDotStyle.Setters.Add(new Setter { Property = Frame.HasShadowProperty, Value = false});
            NotificationDot = notificationDotStyle;
        }

        /// <summary>
        /// Each read builds a new VisualState with its own setters. The name "Disabled" matches the
        /// common visual state that Xamarin.Forms enters when IsEnabled is false, and in that state
        /// the frame becomes transparent at 0.3 opacity.
        /// </summary>
        public static VisualState DisabledState
        {
            get
            {
                VisualState disabledState = new VisualState
                {
                    Name = "Disabled",
                };
                disabledState.Setters.Add(new Setter { Property = Frame.BackgroundColorProperty, Value = Color.Transparent});
                disabledState.Setters.Add(new Setter { Property = Frame.OpacityProperty, Value = 0.3});
                return disabledState;
            }
        }
    }
}
