/*
 * Sizes a grid popup from shared Parameters values and gives it a single ElasticViewBehavior once
 * a platform renderer exists. Resize runs each time the popup gets a parent, so the sizes are
 * applied when it is placed in the view tree.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Quavatia.Behaviors;
using Quavatia.Styles;
using Quavatia.Util;

namespace Quavatia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiDevicePopup : Grid, IElasticView
    {
        public MultiDevicePopup()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // The name check ignores case, so "renderer" triggers the same behavior swap as
            // "Renderer".
            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                var renderer = DependencyService.Get<IRendererResolver>();
                if (renderer.HasRenderer(this))
                {
                    // The matches are copied to a list first, because removing items while
                    // enumerating a live query over Behaviors would change the collection
                    // mid-iteration; clearing them before adding keeps exactly one instance.
                    var originalTransitionBehaviors = Behaviors.Where(bh => bh is ElasticViewBehavior).ToList();
                    foreach (var bh in originalTransitionBehaviors) Behaviors.Remove(bh);
                    Behaviors.Add(new ElasticViewBehavior());
                }
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            Resize();
        }

        public void Rearrange()
        {

        }

        public void Resize()
        {
            Margin = Parameters.ThickMargin;
            // The height is 1.8 times DeviceListSize, so a DeviceListSize of 100 gives a height of
            // 180.
            HeightRequest = Parameters.DeviceListSize * 1.8;
            WidthRequest = Parameters.ListWidth;

            MultiDeviceName.FontSize = Parameters.FontSizeMedium;

            List.WidthRequest = Parameters.ListWidth;
            List.HeightRequest = Parameters.ListHeight;
            List.Margin = Parameters.ThickMargin;
        }
    }
}
