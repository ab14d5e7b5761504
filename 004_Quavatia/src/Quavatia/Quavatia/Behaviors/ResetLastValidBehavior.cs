/*
 * Each time the numeric text box gains focus, its value is replaced with a bindable stored value.
 * The behavior takes its binding context from the box, so a binding on StoredValue resolves
 * against the same data as the box itself.
 */
using System;
using Syncfusion.SfNumericTextBox.XForms;
using Xamarin.Forms;

namespace Quavatia.Behaviors
{
    public class ResetLastValidBehavior : Behavior<SfNumericTextBox>
    {
        public static readonly BindableProperty StoredValueProperty = BindableProperty.Create("StoredValue", typeof(object), typeof(ResetLastValidBehavior));
        SfNumericTextBox Entry;
        public object StoredValue
        {
            get => GetValue(StoredValueProperty);
            set => SetValue(StoredValueProperty, value);
        }


        protected override void OnAttachedTo(SfNumericTextBox bindable)
        {
            Entry = bindable;
            base.OnAttachedTo(Entry);
            Entry.BindingContextChanged += Entry_BindingContextChanged;
            Entry.Focused += Entry_Focused;
        }

        protected override void OnDetachingFrom(SfNumericTextBox bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.Focused -= Entry_Focused;
        }

        /// <summary>
        /// This runs on every focus, so anything entered since the last focus is overwritten. If
        /// nothing is bound, the box gets the property's default, which is null.
        /// </summary>
        void Entry_Focused(object sender, FocusEventArgs e)
        {
            Entry.Value = StoredValue;
        }

        private void Entry_BindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
            // The context is copied after the change notification, so bindings on StoredValue
            // track the box's current data.
            BindingContext = Entry.BindingContext;
        }
    }
}
