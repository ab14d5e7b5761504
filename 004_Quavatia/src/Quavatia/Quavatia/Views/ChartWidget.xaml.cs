/*
 * Chart view that swaps in a fresh elastic-resizing behavior once a renderer exists for it, and
 * sizes its legend by screen orientation. Rearrange sets the legend height for the current
 * viewport shape, then reserves that height as the chart's bottom margin.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Quavatia.CustomControls;
using Quavatia.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChartWidget : PopupCapableContentView, IElasticView
    {
        public ChartWidget()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                var resolver = DependencyService.Get<IRendererResolver>();
                if (resolver.HasRenderer(this))
                {
                    // The matches are copied to a list first, so Behaviors is not changed while it
                    // is being enumerated; afterwards only one ElasticViewBehavior remains
                    // attached.
                    var behaviorsToRemove = Behaviors.Where(bh => bh is Quavatia.Behaviors.ElasticViewBehavior).ToList();
                    foreach (var behavior in behaviorsToRemove)
                    {
                        Behaviors.Remove(behavior);
                    }

                    Behaviors.Add(new Quavatia.Behaviors.ElasticViewBehavior());
                }
            }
        }

        public void Resize()
        {

        }

        public void Rearrange()
        {
            switch (App.ViewPort.Shape)
            {
                case Util.Rectangle.Orientation.Portrait:
                    Portrait();
                    break;
                case Util.Rectangle.Orientation.Landscape:
                    Landscape();
                    break;
                case Util.Rectangle.Orientation.Wide:
                    Wide();
                    break;
            }

            // This must run after the orientation branch has set HeightRequest. If the shape
            // matches no case, the previous legend height is kept.
            ChartContainer.Margin = new Thickness(0d, 0d, 0d, ChartLegend.HeightRequest);
            ChartLegend.Margin = Styles.Parameters.ChartLegendMargin;
        }

        private void Wide()
        {
            ChartLegend.HeightRequest = 1.5f * Styles.Parameters.LegendFont;
        }

        private void Portrait()
        {
            // With LegendFont 12, the legend is 78 tall here, against 36 in landscape and 18 in
            // wide.
            ChartLegend.HeightRequest = 6.5f * Styles.Parameters.LegendFont;
        }

        private void Landscape()
        {
            ChartLegend.HeightRequest = 3f * Styles.Parameters.LegendFont;
        }
    }
}
