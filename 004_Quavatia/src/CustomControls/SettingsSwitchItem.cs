/*
 * Builds a settings row in code: a label bound to Label, a switch bound two-way to IsOn, then two
 * stacks for child views. Tapping the row flips IsOn through ButtonBehavior. The first stack is a
 * bindable layout fed from ChildrenSource and ChildrenItemTemplate, and is rebuilt whenever either
 * one changes. The second stack holds views added directly through ChildSettings. Nothing here
 * ties the visibility of either stack to IsOn.
 */
using System.Collections;
using System.Collections.Generic;
using Quavatia.Behaviors;
using Quavatia.Styles;
using Xamarin.Forms;

namespace Quavatia.CustomControls
{
    /// <summary>
    /// A setting row (label and switch) followed by its child settings: one view per item of
    /// <see cref="ChildrenSource"/> made from <see cref="ChildrenItemTemplate"/> (a DataTemplate or
    /// DataTemplateSelector), then the views of <see cref="ChildSettings"/>.
    /// </summary>
    public class SettingsSwitchItem : StackLayout
    {
        readonly Xamarin.Forms.Label LabelView = new Xamarin.Forms.Label { TextColor = Colors.Text, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.StartAndExpand };
        /// <summary>
        /// This is the Switch of this namespace, whose IsOn is bool?; with AllowIndeterminateState
        /// left false it never holds null, matching the bool IsOn here. InputTransparent lets
        /// touches on it reach the row's behavior.
        /// </summary>
        readonly Switch SwitchView = new Switch { InputTransparent = true, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End };
        readonly StackLayout ChildrenStack = new StackLayout();
        readonly StackLayout ChildSettingsStack = new StackLayout();

        public SettingsSwitchItem()
        {
            // Both bindings use this control as their source, so the inner views follow its
            // properties whatever its BindingContext is.
            LabelView.SetBinding(Xamarin.Forms.Label.TextProperty, new Binding(nameof(Label), source: this));
            SwitchView.SetBinding(Switch.IsOnProperty, new Binding(nameof(IsOn), BindingMode.TwoWay, source: this));

            var row = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { LabelView, SwitchView } };
            // The whole row acts as the toggle. Each press inverts IsOn, and the switch follows
            // through its two-way binding.
            row.Behaviors.Add(new ButtonBehavior { PressedCommand = new Command(() => IsOn = !IsOn) });

            Children.Add(row);
            Children.Add(ChildrenStack);
            Children.Add(ChildSettingsStack);
        }

        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(SettingsSwitchItem), null);

        /// <summary>
        /// Two-way by default, so a plain binding on IsOn writes the row's toggles back to its
        /// source.
        /// </summary>
        public static readonly BindableProperty IsOnProperty =
            BindableProperty.Create(nameof(IsOn), typeof(bool), typeof(SettingsSwitchItem), false, BindingMode.TwoWay);

        public static readonly BindableProperty ChildrenSourceProperty =
            BindableProperty.Create(nameof(ChildrenSource), typeof(IEnumerable), typeof(SettingsSwitchItem), null,
                propertyChanged: (bindable, oldValue, newValue) => (bindable as SettingsSwitchItem).ShowChildren());

        public static readonly BindableProperty ChildrenItemTemplateProperty =
            BindableProperty.Create(nameof(ChildrenItemTemplate), typeof(object), typeof(SettingsSwitchItem), null,
                propertyChanged: (bindable, oldValue, newValue) => (bindable as SettingsSwitchItem).ShowChildren());

        // The children's views are made from the template; with none (each would show as its type name) ChildSettings holds them.
        void ShowChildren()
        {
            // A DataTemplateSelector is a DataTemplate, so the as-cast keeps it; any other object
            // gives a null template.
            BindableLayout.SetItemTemplate(ChildrenStack, ChildrenItemTemplate as DataTemplate);
            // Template and source are both set on each change, so they stay in step whichever
            // property changed first.
            BindableLayout.SetItemsSource(ChildrenStack, ChildrenItemTemplate != null ? ChildrenSource : null);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public bool IsOn
        {
            get => (bool)GetValue(IsOnProperty);
            set => SetValue(IsOnProperty, value);
        }

        public IEnumerable ChildrenSource
        {
            get => (IEnumerable)GetValue(ChildrenSourceProperty);
            set => SetValue(ChildrenSourceProperty, value);
        }

        public object ChildrenItemTemplate
        {
            get => GetValue(ChildrenItemTemplateProperty);
            set => SetValue(ChildrenItemTemplateProperty, value);
        }

        /// <summary>
        /// This is the second stack's own children list, so views added here appear below the
        /// templated children.
        /// </summary>
        public IList<View> ChildSettings => ChildSettingsStack.Children;
    }
}
