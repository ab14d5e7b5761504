/*
 * Shows a centred busy logo that takes input through to the views beneath it. The logo's colour
 * follows the Color bindable property, and the popup's visibility follows the binding context's
 * IsVisible.
 */
using Quavatia.CustomControls;
using Quavatia.Styles;
using Xamarin.Forms;

namespace Quavatia.Views.Components
{
    /// <summary>
    /// Busy popup (BindingContext: a PopupViewModelBase): the busy S logo in <see cref="Color"/>, centred.
    /// </summary>
    public class IsBussySpinnerPopup : ContentView
    {
        readonly IsBusySLogo IsBusyLogo = new IsBusySLogo
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };

        /// <summary>
        /// Each change is pushed straight onto the logo. The default, Colors.Accent, never raises
        /// propertyChanged, so the constructor copies the colour once itself.
        /// </summary>
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(IsBussySpinnerPopup), Colors.Accent,
                propertyChanged: (bindable, oldValue, newValue) => (bindable as IsBussySpinnerPopup).IsBusyLogo.Color = (Color)newValue);

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public IsBussySpinnerPopup()
        {
            IsBusyLogo.Color = Color;
            // Both sides use the dialog popup's minimum dimension, so the logo stays square.
            IsBusyLogo.WidthRequest = Parameters.DialogPopupMinimumDimension;
            IsBusyLogo.HeightRequest = Parameters.DialogPopupMinimumDimension;
            // Touches on the popup pass through to the views beneath it instead of being caught.
            InputTransparent = true;
            Content = IsBusyLogo;
            this.SetBinding(IsVisibleProperty, "IsVisible");
        }
    }
}
