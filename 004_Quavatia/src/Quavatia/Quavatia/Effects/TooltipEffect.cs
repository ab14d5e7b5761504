/*
 * Keeps a view's tooltip effect in step with its attached Text. A non-empty text adds one private
 * routing effect if none is there, and a null or empty text removes it. Position is only stored
 * for the platform effect and adds or removes nothing itself, so setting Position alone gives no
 * tooltip.
 */
using System.Linq;
using Xamarin.Forms;

namespace Quavatia.Effects
{
    /// <summary>
    /// Attached tooltip text and position. A view with a text gets the routing effect
    /// "Quavatia.TooltipEffect", whose platform part shows the tooltip.
    /// </summary>
    public static class TooltipEffect
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.CreateAttached("Text", typeof(string), typeof(TooltipEffect), null, propertyChanged: OnTextChanged);

        /// <summary>
        /// Defaults to Bottom and has no change handler.
        /// </summary>
        public static readonly BindableProperty PositionProperty =
            BindableProperty.CreateAttached("Position", typeof(TooltipPosition), typeof(TooltipEffect), TooltipPosition.Bottom);

        public static string GetText(BindableObject view) => (string)view.GetValue(TextProperty);
        public static void SetText(BindableObject view, string value) => view.SetValue(TextProperty, value);

        public static TooltipPosition GetPosition(BindableObject view) => (TooltipPosition)view.GetValue(PositionProperty);
        public static void SetPosition(BindableObject view, TooltipPosition value) => view.SetValue(PositionProperty, value);

        static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is View view))
                return;

            // Looks the effect up by its private type, so only the effect this class added is ever
            // removed.
            var effect = view.Effects.FirstOrDefault(e => e is ControlTooltipEffect);
            // Example: changing the text from Save to empty removes the effect, while changing
            // Save to Close keeps the one already attached.
            if (string.IsNullOrEmpty((string)newValue))
            {
                if (effect != null)
                    view.Effects.Remove(effect);
            }
            else if (effect == null)
            {
                view.Effects.Add(new ControlTooltipEffect());
            }
        }

        class ControlTooltipEffect : RoutingEffect
        {
            public ControlTooltipEffect() : base("Quavatia.TooltipEffect")
            {
            }
        }
    }
}
