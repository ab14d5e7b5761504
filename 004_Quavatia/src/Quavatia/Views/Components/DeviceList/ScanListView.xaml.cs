/*
 * Makes a pull-to-refresh container whose height follows the shared DeviceListSize parameter, and
 * which carries one new ElasticViewBehavior once the resolver reports a renderer. Nothing in this
 * class calls Resize, so the height is set only when a caller invokes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Quavatia.ViewModels;
using Quavatia.Behaviors;
using Quavatia.Util;

namespace Quavatia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanListView : SfPullToRefresh, IElasticView
    {
        public ScanListView()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                var renderer = DependencyService.Get<IRendererResolver>();
                if (renderer.HasRenderer(this))
                {
                    // Old instances are removed before the new one is added, so repeated Renderer
                    // changes never stack behaviors.
                    var originalTransitionBehaviors = Behaviors.Where(bh => bh is ElasticViewBehavior).ToList();
                    foreach (var bh in originalTransitionBehaviors) Behaviors.Remove(bh);
                    Behaviors.Add(new ElasticViewBehavior());
                }
            }
        }

        public void Rearrange()
        {

        }

        public void Resize()
        {
            // The list uses DeviceListSize as its height, while the popup uses 1.8 times that
            // value.
            HeightRequest = Styles.Parameters.DeviceListSize;
        }
    }
}
