/*
 * Holds the state of a switch that may have a third, indeterminate state; it draws nothing itself.
 * IsOn coerces null to false while AllowIndeterminateState is false, and turning
 * AllowIndeterminateState off replaces a held null with false. A null assigned before
 * AllowIndeterminateState is turned on has already become false, so set that flag first.
 */
using Xamarin.Forms;

namespace Quavatia.CustomControls
{
    /// <summary>
    /// On/off switch. <see cref="IsOn"/> may be null (indeterminate) only when <see cref="AllowIndeterminateState"/> is true.
    /// </summary>
    public class Switch : View
    {
        public static readonly BindableProperty AllowIndeterminateStateProperty =
            BindableProperty.Create(nameof(AllowIndeterminateState), typeof(bool), typeof(Switch), false,
                propertyChanged: (bindable, oldValue, newValue) => { if (!(bool)newValue) (bindable as Switch).IsOn ??= false; });

        public static readonly BindableProperty IsOnProperty =
            BindableProperty.Create(nameof(IsOn), typeof(bool?), typeof(Switch), false, BindingMode.TwoWay,
                coerceValue: (bindable, value) => value == null && !(bindable as Switch).AllowIndeterminateState ? false : value);

        public bool AllowIndeterminateState
        {
            get => (bool)GetValue(AllowIndeterminateStateProperty);
            set => SetValue(AllowIndeterminateStateProperty, value);
        }

        public bool? IsOn
        {
            get => (bool?)GetValue(IsOnProperty);
            set => SetValue(IsOnProperty, value);
        }
    }
}
