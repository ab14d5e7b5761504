/*
 * Wraps a Syncfusion combo box, Picker, in a text input layout for use as a settings field. The
 * constructor ties this control's SelectedItem to Picker's selection, and DisplayMemberPath is
 * passed straight to Picker. Property-change handling closes the drop-down when focus is lost and
 * reattaches the elastic view behavior once a renderer exists. The remaining values are held as
 * bindable properties on this control.
 */
using Quavatia.Behaviors;
using Quavatia.Util;
using Syncfusion.XForms.ComboBox;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views.Components.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PickerSetting : Syncfusion.XForms.TextInputLayout.SfTextInputLayout,  IElasticView
    {
        private string _DisplayMemberPath;
        public PickerSetting()
        {
            InitializeComponent();
			// Must run after InitializeComponent so that Picker exists; with Picker as the binding
			// source, a choice made in the drop-down flows into this control's SelectedItem.
			SetBinding(SelectedItemProperty, new Binding { Source = Picker, Path = "SelectedItem" });
		}

        /// <summary>
        /// Rearrange and Resize satisfy IElasticView but have empty bodies, so calling either does
        /// nothing.
        /// </summary>
        public void Rearrange()
        {

        }

        public void Resize()
        {

        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Only a change to false acts here; setting focus to true does not open the drop-down.
            if (propertyName.Equals(nameof(IsPickerFocused)) && IsPickerFocused == false)
            {
                Picker.IsDropDownOpen = false;
            }
            else if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                var rendererResolver = DependencyService.Get<IRendererResolver>();
                // Existing ElasticViewBehavior instances are removed before a new one is added, so
                // repeated renderer changes leave exactly one attached.
                if (rendererResolver.HasRenderer(this))
                {
                    var previousBehaviors = Behaviors.Where(bh => bh is ElasticViewBehavior).ToList();
                    foreach (var previous in previousBehaviors) Behaviors.Remove(previous);
                    Behaviors.Add(new ElasticViewBehavior());
                }
            }
        }

        /// <summary>
        /// Backed by a plain field rather than a bindable property, so it cannot be the target of a
        /// binding.
        /// </summary>
        public string DisplayMemberPath
        {
            get => _DisplayMemberPath;
            set
            {
                // Picker is only written when the value actually changes, so assigning the same
                // path again has no effect.
                if (value != _DisplayMemberPath)
                {
                    _DisplayMemberPath = value;
                    Picker.DisplayMemberPath = value;
                }
            }
        }

        public IEnumerable<object> DataSource
        {
            get =>  (IEnumerable<object>)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public bool IsPickerFocused
        {
            get => (bool)GetValue(IsPickerFocusedProperty);
            set => SetValue(IsPickerFocusedProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        
        public SuggestionBoxPlacement DropDownBoxPlacement
        {
            get => (SuggestionBoxPlacement)GetValue(DropDownBoxPlacementProperty);
            set => SetValue(DropDownBoxPlacementProperty, value);
        }

        public static readonly BindableProperty DataSourceProperty =
                    BindableProperty.Create("DataSource", typeof(IEnumerable<object>), typeof(PickerSetting), null, BindingMode.OneWay, null, null, null, null, null);

        public static readonly BindableProperty IsPickerFocusedProperty =
                    BindableProperty.Create("IsPickerFocused", typeof(bool), typeof(PickerSetting), null, BindingMode.OneWay, null, null, null, null, null);

        public static readonly BindableProperty SelectedItemProperty =
                   BindableProperty.Create("SelectedItem", typeof(object), typeof(PickerSetting), null, BindingMode.OneWay, null, null, null, null, null);

        /// <summary>
        /// Starts as Auto unless a placement is set.
        /// </summary>
        public static readonly BindableProperty DropDownBoxPlacementProperty =
                    BindableProperty.Create("DropDownBoxPlacement", typeof(SuggestionBoxPlacement),
                                            typeof(PickerSetting), SuggestionBoxPlacement.Auto,
                                            BindingMode.OneWay, null, null, null, null, null);


    }
}
