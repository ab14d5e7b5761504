// Stand-in for Syncfusion.XForms.ComboBox (Syncfusion.SfComboBox.XForms): SfComboBox, SuggestionBoxPlacement,
// MultiSelectMode, and the namespace Syncfusion.SfComboBox.XForms that the app imports without using.
// The box picks one item of its DataSource: SelectedItem and SelectedIndex follow each other, Text shows the
// selected item (through DisplayMemberPath when given), and opening the drop-down raises DropDownOpen.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.ComboBox
{
    public enum SuggestionBoxPlacement
    {
        Auto,
        Bottom,
    }

    public enum MultiSelectMode
    {
        None,
    }

    public class SfComboBox : View
    {
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(IEnumerable<object>),
            typeof(SfComboBox), null, propertyChanged: (bindable, oldValue, newValue) => ((SfComboBox)bindable).OnItemsChanged());

        public static readonly BindableProperty DisplayMemberPathProperty = BindableProperty.Create(nameof(DisplayMemberPath), typeof(string),
            typeof(SfComboBox), null, propertyChanged: (bindable, oldValue, newValue) => ((SfComboBox)bindable).UpdateText());

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object),
            typeof(SfComboBox), null, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) => ((SfComboBox)bindable).OnSelectedItemChanged());

        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int),
            typeof(SfComboBox), -1, propertyChanged: (bindable, oldValue, newValue) => ((SfComboBox)bindable).OnSelectedIndexChanged());

        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string),
            typeof(SfComboBox), string.Empty);

        /// <summary>
        /// Setting this to true only raises DropDownOpen, and the property never returns to false
        /// by itself, because this stub shows no list; the Syncfusion box opens its drop-down list
        /// of items.
        /// </summary>
        public static readonly BindableProperty IsDropDownOpenProperty = BindableProperty.Create(nameof(IsDropDownOpen), typeof(bool),
            typeof(SfComboBox), false, propertyChanged: (bindable, oldValue, newValue) =>
            {
                if ((bool)newValue)
                    ((SfComboBox)bindable).DropDownOpen?.Invoke(bindable, EventArgs.Empty);
            });

        public static readonly BindableProperty ShowClearButtonProperty = BindableProperty.Create(nameof(ShowClearButton), typeof(bool),
            typeof(SfComboBox), true);

        /// <summary>
        /// Only stored: this stub has no text entry, so, unlike the Syncfusion combo box, editable
        /// mode lets nothing be typed, and AllowFiltering and ShowClearButton change nothing.
        /// </summary>
        public static readonly BindableProperty IsEditableModeProperty = BindableProperty.Create(nameof(IsEditableMode), typeof(bool),
            typeof(SfComboBox), false);

        public static readonly BindableProperty MultiSelectModeProperty = BindableProperty.Create(nameof(MultiSelectMode), typeof(MultiSelectMode),
            typeof(SfComboBox), MultiSelectMode.None);

        public static readonly BindableProperty AllowFilteringProperty = BindableProperty.Create(nameof(AllowFiltering), typeof(bool),
            typeof(SfComboBox), false);

        public static readonly BindableProperty DropDownBorderColorProperty = BindableProperty.Create(nameof(DropDownBorderColor), typeof(Color),
            typeof(SfComboBox), Color.Default);

        public static readonly BindableProperty SuggestionBoxPlacementProperty = BindableProperty.Create(nameof(SuggestionBoxPlacement),
            typeof(SuggestionBoxPlacement), typeof(SfComboBox), SuggestionBoxPlacement.Auto);

        public static readonly BindableProperty MaximumDropDownHeightProperty = BindableProperty.Create(nameof(MaximumDropDownHeight),
            typeof(double), typeof(SfComboBox), 400d);

        public static readonly BindableProperty DropDownItemHeightProperty = BindableProperty.Create(nameof(DropDownItemHeight), typeof(double),
            typeof(SfComboBox), 40d);

        bool synchronizing;

        public SfComboBox()
        {
            LicenseCheck.OnControlCreated(this);
        }

        public event EventHandler DropDownOpen;

        public IEnumerable<object> DataSource
        {
            get { return (IEnumerable<object>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public string DisplayMemberPath
        {
            get { return (string)GetValue(DisplayMemberPathProperty); }
            set { SetValue(DisplayMemberPathProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        public bool ShowClearButton
        {
            get { return (bool)GetValue(ShowClearButtonProperty); }
            set { SetValue(ShowClearButtonProperty, value); }
        }

        public bool IsEditableMode
        {
            get { return (bool)GetValue(IsEditableModeProperty); }
            set { SetValue(IsEditableModeProperty, value); }
        }

        public MultiSelectMode MultiSelectMode
        {
            get { return (MultiSelectMode)GetValue(MultiSelectModeProperty); }
            set { SetValue(MultiSelectModeProperty, value); }
        }

        public bool AllowFiltering
        {
            get { return (bool)GetValue(AllowFilteringProperty); }
            set { SetValue(AllowFilteringProperty, value); }
        }

        public Color DropDownBorderColor
        {
            get { return (Color)GetValue(DropDownBorderColorProperty); }
            set { SetValue(DropDownBorderColorProperty, value); }
        }

        public SuggestionBoxPlacement SuggestionBoxPlacement
        {
            get { return (SuggestionBoxPlacement)GetValue(SuggestionBoxPlacementProperty); }
            set { SetValue(SuggestionBoxPlacementProperty, value); }
        }

        public double MaximumDropDownHeight
        {
            get { return (double)GetValue(MaximumDropDownHeightProperty); }
            set { SetValue(MaximumDropDownHeightProperty, value); }
        }

        public double DropDownItemHeight
        {
            get { return (double)GetValue(DropDownItemHeightProperty); }
            set { SetValue(DropDownItemHeightProperty, value); }
        }

        List<object> Items()
        {
            return DataSource?.ToList() ?? new List<object>();
        }

        void OnItemsChanged()
        {
            // The selected item keeps its place among the new items (or has none).
            Synchronize(() => SelectedIndex = Items().IndexOf(SelectedItem));
            UpdateText();
        }

        void OnSelectedItemChanged()
        {
            Synchronize(() => SelectedIndex = Items().IndexOf(SelectedItem));
            UpdateText();
        }

        void OnSelectedIndexChanged()
        {
            Synchronize(() =>
            {
                List<object> items = Items();
                int index = SelectedIndex;
                SelectedItem = index >= 0 && index < items.Count ? items[index] : null;
            });
            UpdateText();
        }

        void Synchronize(Action update)
        {
            if (synchronizing)
                return;
            synchronizing = true;
            try
            {
                update();
            }
            finally
            {
                synchronizing = false;
            }
        }

        void UpdateText()
        {
            if (synchronizing)
                return;
            object item = SelectedItem;
            if (item == null)
                return;
            object shown = string.IsNullOrEmpty(DisplayMemberPath) ? item : PropertyPath.GetValue(item, DisplayMemberPath);
            Text = shown?.ToString() ?? string.Empty;
        }
    }
}

namespace Syncfusion.SfComboBox.XForms
{
    // Imported by the app but nothing of it is used: this keeps the namespace.
    internal static class NamespacePlaceholder
    {
    }
}
