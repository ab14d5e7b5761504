/*
 * Code-behind for a chart switch row: it keeps one ElasticViewBehavior attached once a platform
 * renderer exists, sets its label font size on Resize and flips the switch when the row is tapped.
 */
using Quavatia.Behaviors;
using Quavatia.Util;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views.Components.ChartComponents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChartSwitchItemView : StackLayout, IElasticView
    {
        public ChartSwitchItemView()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // The behavior is added only when the resolver reports a renderer for this view.
            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                var rendererResolver = DependencyService.Get<IRendererResolver>();
                if (rendererResolver.HasRenderer(this))
                {
                    // Removing earlier instances first keeps a single ElasticViewBehavior even if
                    // the renderer is set several times.
                    var remove = Behaviors.Where(bh => bh is ElasticViewBehavior).ToList();
                    foreach (var r in remove) Behaviors.Remove(r);
                    Behaviors.Add(new ElasticViewBehavior());
                }
            }
        }

        public void Rearrange()
        {
        }

        public void Resize()
        {
            SwitchLabel.FontSize = Styles.Parameters.FontSizeSmall;
        }

        private void SwitchTapped(object sender, ButtonBehavior.TouchEventArgs e)
        {
            // Toggling only on Up means one press-and-release flips the switch once.
            if (e.Action == TouchAction.Up)
            {
                Switch.IsOn = !Switch.IsOn;
            }
        }
    }
}
