/*
 * Keeps a combo box cleared to its watermark on attach and while disabled, and closes its open
 * drop-down when an enclosing ScrollView scrolls. Property changes fix the width once and set the
 * selection when the box is enabled again. Opening the drop-down hooks the scroll for one scroll
 * event only.
 */
using System;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;

namespace Quavatia.Behaviors
{
    class RestorePickerWatermarkBehavior : Behavior
    {
        SfComboBox Picker;
        VisualElement ParentScrollView;
        bool WasWidthInitialized = false;
        double InitialWidth;

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            Picker = (SfComboBox)bindable;
            ShowWatermark();
            Picker.DropDownOpen += OnDropDownOpen;
            Picker.PropertyChanged += OnPropertyChanged;
        }

        void OnDropDownOpen(object sender, EventArgs e)
        {
            ParentScrollView = Picker.Parent as VisualElement;
            // This walks up the parents to the first ScrollView. If the root is reached first, the
            // cast yields null and no handler is added.
            while (!(ParentScrollView is ScrollView) && ParentScrollView != null)
                ParentScrollView = ParentScrollView.Parent as VisualElement;
            if (ParentScrollView is ScrollView scrollView)
                scrollView.Scrolled += OnParentScroll;
        }

        void OnParentScroll(object sender, ScrolledEventArgs e)
        {
            if (Picker.IsDropDownOpen)
                Picker.IsDropDownOpen = false;
            (ParentScrollView as ScrollView).Scrolled -= OnParentScroll;
        }

        void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Picker.Width) && !WasWidthInitialized)
            {
                // The flag makes this run only on the first Width change. The box then keeps its
                // first measured width as its requested width.
                WasWidthInitialized = true;
                InitialWidth = InitialWidth == 0 ? Picker.Width : InitialWidth;
                Picker.WidthRequest = InitialWidth;
            }

            if (e.PropertyName == nameof(Picker.IsEnabled) && Picker.IsEnabled)
                Picker.SelectedIndex = 1;
            // This is checked on any property change, not only IsEnabled. While disabled, every
            // change clears the selection and text again.
            if(!Picker.IsEnabled)
                ShowWatermark();
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            base.OnDetachingFrom(bindable);
            Picker.PropertyChanged -= OnPropertyChanged;
        }

        void ShowWatermark()
        {
            // An index of -1 means no item is selected. Together with empty text, this leaves the
            // watermark shown.
            Picker.SelectedIndex = -1;
            Picker.Text = "";
        }
    }
}
