/*
 * Lays out a sensor card: a parent sensor on top and a list of child items below it. Setting
 * Sensor makes the value the ParentSensor's BindingContext, and setting ItemSource feeds
 * ChildrenLayout through BindableLayout. When the Renderer property changes and a renderer is
 * present, the view swaps in a fresh ElasticViewBehavior. Resize reads its sizes from
 * Styles.Parameters.
 */
using Quavatia.Behaviors;
using Quavatia.CustomControls;
using Quavatia.Util;
using Quavatia.ViewModels.Sensor;
using Quavatia.ViewModels.Sensor.Interfaces;
using Quavatia.ViewModels.SystemSpecific.QE;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Quavatia.Views.SensorView;

namespace Quavatia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorListView : Frame, IElasticView
    {
        /// <summary>
        /// The callback pushes the new value into ParentSensor's BindingContext rather than this
        /// view's, so assigning null clears the parent sensor's bindings.
        /// </summary>
        public static readonly BindableProperty SensorProperty =
            BindableProperty.Create(
                    nameof(Sensor),
                    typeof(ISensorViewModel),
                    typeof(SensorListView),
                    null,
                    propertyChanged: (bindingObject, oldValue, newValue) => ((SensorListView)bindingObject).ParentSensor.BindingContext = newValue);

        /// <summary>
        /// A value that is not an IEnumerable&lt;object&gt; becomes null through the "as" cast,
        /// which empties ChildrenLayout.
        /// </summary>
        public static readonly BindableProperty ItemSourceProperty =
            BindableProperty.Create(
                    nameof(ItemSource),
                    typeof(IEnumerable<object>),
                    typeof(SensorListView),
                    null,
                    propertyChanged: (bindingObject, oldValue, newValue) => BindableLayout.SetItemsSource(((SensorListView)bindingObject).ChildrenLayout, newValue as IEnumerable<object>));
                    


        private Thickness _ChildSensorsMargin;
        public Thickness ChildSensorsMargin
        {
            get => _ChildSensorsMargin;
            set
            {
                // Change notification fires only on a real change, so repeated Resize calls with
                // the same margin raise nothing.
                if (value != _ChildSensorsMargin)
                {
                    this._ChildSensorsMargin = value;
                    this.OnPropertyChanged(nameof(ChildSensorsMargin));
                }
            }
        }

        public ISensorViewModel Sensor
        {
            get => (ISensorViewModel)GetValue(SensorProperty);
            set => SetValue(SensorProperty, value);
        }

        public IEnumerable<object> ItemSource
        {
            get => (IEnumerable<object>)GetValue(ItemSourceProperty);
            set => SetValue(ItemSourceProperty, value);
        }
        

        public SensorListView()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Matched case-insensitively, so the behavior is reset only when the renderer changes.
            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                IRendererResolver rendererResolver = DependencyService.Get<IRendererResolver>();
                if (rendererResolver.HasRenderer(this))
                {
                    // The matches are copied with ToList before removal, because removing from
                    // Behaviors while enumerating it would alter the collection mid-iteration.
                    // Afterwards exactly one new ElasticViewBehavior remains.
                    var behaviors = this.Behaviors.Where(bh => bh is ElasticViewBehavior).ToList();
                    foreach (var bh in behaviors)
                        this.Behaviors.Remove(bh);

                    this.Behaviors.Add(new ElasticViewBehavior());
                }

            }
        }

        public void Resize()
        {
            MainFrame.WidthRequest = Styles.Parameters.SensorListWidth;
            TitleFrame.Padding = Styles.Parameters.ThinMarginLR;
            ChildSensorsMargin = Styles.Parameters.ThinMarginLR;
            // The small measurement font size is converted for the current orientation before it
            // is applied.
            DisabledTiebarLabel.FontSize = Styles.Parameters.ConvertForOrientation(Styles.Parameters.MeasurementFontSizeSmall);
        }
        

        public void Rearrange()
        {
        }
    }
}
