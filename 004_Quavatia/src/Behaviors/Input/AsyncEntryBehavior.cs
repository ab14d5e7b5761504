/*
 * Watches an Entry and, when it loses focus with text that differs from StoredValue, passes that
 * text to SubmitCommand. OnAttachedTo subscribes to the Entry's Unfocused and
 * BindingContextChanged events, and OnDetachingFrom removes the same two handlers. Copying the
 * Entry's binding context lets StoredValue and SubmitCommand bind to the same view model as the
 * Entry.
 */
using System;
using Xamarin.Forms;

namespace Quavatia.Behaviors
{
    internal class AsyncEntryBehavior : Behavior<Entry>
    {
        #region Public Members

        public static readonly BindableProperty StoredValueProperty
            = BindableProperty.Create(nameof(StoredValue), typeof(object), typeof(AsyncEntryBehavior));

        public static readonly BindableProperty SubmitCommandProperty
            = BindableProperty.Create(nameof(SubmitCommand), typeof(Command<string>), typeof(AsyncEntryBehavior));

        public object StoredValue
        {
            get { return GetValue(StoredValueProperty); }
            set { SetValue(StoredValueProperty, value); }
        }

        public Command<string> SubmitCommand
        {
            get { return (Command<string>) GetValue(SubmitCommandProperty); }
            set { SetValue(SubmitCommandProperty, value); }
        }

        #endregion

        #region Protected Members

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);

            // Any other bindable leaves Entry null, so no handlers are attached and the behavior
            // does nothing.
            Entry = bindable as Entry;
            if (Entry != null)
            {
                Entry.Unfocused += OnEntryUnfocused;
                Entry.BindingContextChanged += OnEntryBindingContextChanged;
            }
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            base.OnDetachingFrom(bindable);

            if (Entry != null)
            {
                Entry.Unfocused -= OnEntryUnfocused;
                Entry.BindingContextChanged -= OnEntryBindingContextChanged;
            }
        }
        
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }

        #endregion

        #region Private Members

        Entry Entry { get; set; }

        void OnEntryBindingContextChanged(object sender, EventArgs e)
        {
            // Behaviors do not inherit their host's binding context, so without this copy the two
            // bindable properties would have no source to bind to.
            BindingContext = Entry.BindingContext;
        }

        private void OnEntryUnfocused(object sender, EventArgs e)
        {
            // Only store if text has changed
            if (Entry.Text != null && !Entry.Text.Equals(StoredValue as string))
            {
                SubmitCommand?.Execute(Entry.Text);
            }
        }

        #endregion
    }
}
