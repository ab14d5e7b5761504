/*
 * Shows one sensor in a Grid whose label, value, status and battery elements scale together to a
 * chosen size category. Bindable properties drive the view: FontSize sets only the value text,
 * FontSizeType triggers Resize, ShowStatusIcons toggles the status element, and IsSensorEnabled
 * pushes its value into an ISensorViewModel binding context. Resize maps the category through
 * Parameters to an orientation-adjusted font size and derives the icon heights from it. It runs on
 * each size-type change and each binding context change. Once a platform renderer is attached, the
 * view swaps any ElasticViewBehavior for a fresh one.
 */
using Quavatia.Behaviors;
using System.Runtime.CompilerServices;
using Quavatia.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using Quavatia.ViewModels.Sensor;
using Quavatia.Models;
using Quavatia.ViewModels.Sensor.Interfaces;
using Quavatia.Styles;
using Syncfusion.SfComboBox.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Quavatia.Views
{
    public partial class SensorView : Grid, IElasticView
    {
        public enum SensorFontSizeType
        {
            Large,
            Medium,
            Small,
            Tiny
        }

        /// <summary>
        /// Writes straight to ValueView, and Resize later sets ValueView to the category size, so
        /// whichever of the two runs last decides the value text size.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(float), typeof(SensorView), 0f, BindingMode.TwoWay, propertyChanged: (bindingObject, oldValue, newValue) =>
        {
            var view = (SensorView)bindingObject;
            view.ValueView.FontSize = (float)newValue;
        });

        /// <summary>
        /// Defaults to Small, and Resize is reached through the IElasticView interface. The
        /// callback fires only when the value actually changes.
        /// </summary>
        public static readonly BindableProperty FontSizeTypeProperty = BindableProperty.Create(nameof(FontSizeType), typeof(SensorFontSizeType), typeof(SensorView), SensorFontSizeType.Small, BindingMode.TwoWay, propertyChanged: (bindable, oldObj, newObj) => (bindable as IElasticView).Resize());

        public static readonly BindableProperty ShowStatusIconsProperty = BindableProperty.Create(nameof(ShowStatusIcons), typeof(bool), typeof(SensorView), true, BindingMode.TwoWay, propertyChanged: (bindingObject, oldValue, newValue) =>
        {
            var view = (SensorView)bindingObject;
            view.StatusView.IsVisible = (bool) newValue;
        });

        public static readonly BindableProperty IsSensorEnabledProperty = BindableProperty.Create(nameof(IsSensorEnabled), typeof(bool?), typeof(SensorView), null, BindingMode.TwoWay, propertyChanged:
            (bindable, oldValue, newValue) =>
            {
                // The value reaches the view model only when the binding context implements
                // ISensorViewModel. Otherwise it is kept only on the view.
                if(bindable.BindingContext is ISensorViewModel viewModel) {
                    viewModel.IsEnabled = (bool)newValue;
                }
            });
        public SensorView()
        {
            InitializeComponent();
            
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // A change to the "Renderer" property marks the point where a platform renderer has
            // been attached, matched without regard to case.
            if ("Renderer".Equals(propertyName, StringComparison.OrdinalIgnoreCase))
            {
                IRendererResolver rendererResolver = DependencyService.Get<IRendererResolver>();
                if (rendererResolver.HasRenderer(this))
                {
                    // ToList copies the matches before removal, so the Behaviors collection is not
                    // changed while it is being enumerated. Afterwards exactly one
                    // ElasticViewBehavior is attached.
                    var matchedBehaviors = Behaviors.Where(bh => bh is ElasticViewBehavior).ToList();
                    foreach (var behavior in matchedBehaviors)
                        Behaviors.Remove(behavior);
                    Behaviors.Add(new ElasticViewBehavior());
                }
            }
        }

        public void Resize()
        {
            // fs stays 0 only if FontSizeType holds a value outside the four enum members.
            float fs = 0f;
            switch (FontSizeType)
            {
                case SensorFontSizeType.Tiny:
                    fs = Parameters.ConvertForOrientation(Parameters.MeasurementFontSizeTiny);
                    break;
                case SensorFontSizeType.Small:
                    fs = Parameters.ConvertForOrientation(Parameters.MeasurementFontSizeSmall);
                    break;
                case SensorFontSizeType.Medium:
                    fs = Parameters.ConvertForOrientation(Parameters.MeasurementFontSizeMedium);
                    break;
                case SensorFontSizeType.Large:
                    fs = Parameters.ConvertForOrientation(Parameters.MeasurementFontSizeLarge);
                    break;
            }
            LabelView.FontSize = fs;
            // Icons are sized from a reduced font size. For example, fs 24 gives a status icon
            // height from 20 and a battery height from 16.
            StatusView.HeightRequest = Parameters.FontSizeToIconHeight(fs / 1.2f);

            ValueView.FontSize = fs;
            BatteryView.HeightRequest = Parameters.FontSizeToIconHeight(fs / 1.5f);
        }

        public void Rearrange()
        {
            
        }

        public float FontSize
        {
            get => (float)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public SensorFontSizeType FontSizeType
        {
            get => (SensorFontSizeType)GetValue(FontSizeTypeProperty);
            set => SetValue(FontSizeTypeProperty, value);
        }

        public bool ShowStatusIcons
        {
            get => (bool)GetValue(ShowStatusIconsProperty);
            set => SetValue(ShowStatusIconsProperty, value);
        }

        public bool? IsSensorEnabled
        {
            get => (bool?)GetValue(IsSensorEnabledProperty);
            set => SetValue(IsSensorEnabledProperty, value);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Resizes on every new binding context, because FontSizeType's callback does not fire
            // when a newly bound sensor keeps the same size category.
            Resize();
        }
    }
}
