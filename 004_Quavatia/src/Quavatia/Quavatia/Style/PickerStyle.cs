/*
 * Builds one shared Picker style once, with a transparent background and BlueButtonText text.
 */
using Xamarin.Forms;

namespace Quavatia.Styles
{
    public static class PickerStyle
    {
        public static Style Default { get; }

        static PickerStyle()
        {
            Style style = new Style(typeof(Picker));
            // Frame.BackgroundColorProperty is the inherited VisualElement property, so it also
            // applies to a Picker.
            style.Setters.Add(new Setter { Property = Frame.BackgroundColorProperty, Value = Colors.None });
            style.Setters.Add(new Setter { Property = Picker.TextColorProperty, Value = Colors.BlueButtonText });
            Default = style;
        }
    }
}
