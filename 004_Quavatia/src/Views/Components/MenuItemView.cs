/*
 * Builds one tappable menu row: the container's command and visibility come from the view model,
 * and its content is a single-cell grid holding the label and the dot.
 */
using Quavatia.Converters;
using Quavatia.CustomControls;
using Quavatia.Styles;
using Xamarin.Forms;

namespace Quavatia.Views.Components
{
    /// <summary>
    /// One entry of a menu (BindingContext: MenuItemViewModel): its label, highlighted when selected,
    /// and a notification dot; a tap runs OnClickCommand.
    /// </summary>
    public class MenuItemView : FrameButtonContainer
    {
        public MenuItemView()
        {
            Style = ButtonStyle.IBBorderlessButtonStyle;
            this.SetBinding(CommandProperty, "OnClickCommand");
            this.SetBinding(IsVisibleProperty, "IsVisible.Value");

            var label = new Label { VerticalOptions = LayoutOptions.Center };
            label.SetBinding(Label.TextProperty, "Label");
            // The parameter is a two-color array that BooleanToColorConverter chooses between by
            // IsSelected.
            label.SetBinding(Label.TextColorProperty, new Binding("IsSelected", converter: new BooleanToColorConverter(), converterParameter: new[] { Colors.Accent, Colors.Text }));

            var notificationDot = new Frame
            {
                Style = FrameStyles.NotificationDot,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            // With no converter, the value of Notification is used directly as the dot's
            // visibility.
            notificationDot.SetBinding(IsVisibleProperty, "Notification");

            // With no row or column set, both children share the one grid cell, and the dot sits
            // over the label's line at its end.
            ButtonContent = new Grid
            {
                Padding = new Thickness(10, 5),
                Children = { label, notificationDot }
            };
        }
    }
}
