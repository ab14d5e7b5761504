/*
 * Shows one formatted line built from the frame's own Value and Unit properties, while only its
 * visibility comes from the BindingContext; whoever places the popup sets or binds Value and Unit.
 */
using Quavatia.Styles;
using Xamarin.Forms;

namespace Quavatia.Views.Components
{
    /// <summary>
    /// Popup pinned beside a sensor (BindingContext: a PopupViewModelBase) showing "Value Unit".
    /// </summary>
    public class PinnedValue : Frame
    {
        /// <summary>
        /// These are plain bindable properties with null defaults and no change callbacks; the
        /// label picks up changes through its binding.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(string), typeof(PinnedValue), null);

        public static readonly BindableProperty UnitProperty =
            BindableProperty.Create(nameof(Unit), typeof(string), typeof(PinnedValue), null);

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public string Unit
        {
            get => (string)GetValue(UnitProperty);
            set => SetValue(UnitProperty, value);
        }

        public PinnedValue()
        {
            Style = FrameStyles.Default;
            Padding = new Thickness(5);
            HorizontalOptions = LayoutOptions.Start;
            VerticalOptions = LayoutOptions.Start;

            var label = new Label { TextColor = Colors.Text };
            // source: this makes both parts read from the frame's properties, not from the
            // context: Value "21.5" and Unit "V" show as "21.5 V".
            label.SetBinding(Label.TextProperty, new MultiBinding
            {
                StringFormat = "{0} {1}",
                Bindings =
                {
                    new Binding(nameof(Value), source: this),
                    new Binding(nameof(Unit), source: this)
                }
            });

            Content = label;
            // IsVisible alone follows the BindingContext, so the view model shows and hides the
            // popup.
            this.SetBinding(IsVisibleProperty, "IsVisible");
        }
    }
}
