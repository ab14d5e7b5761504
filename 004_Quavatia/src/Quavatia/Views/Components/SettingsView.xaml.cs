/*
 * Builds the settings panel and ties its layout to the shared Parameters values. When the view's
 * Renderer property changes and the resolver reports a renderer, it swaps in one fresh
 * ElasticViewBehavior. Resize reapplies margins, font sizes and list dimensions, and a stack
 * layout's measure changes trigger a resize of the advanced-settings expander.
 */
using Quavatia.CustomControls;
using Quavatia.Styles;
using Quavatia.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Quavatia.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.UI.Views;

namespace Quavatia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsView : PopupCapableContentView, IElasticView
    {
        public SettingsView()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // The behavior is only added after a platform renderer exists for this view.
            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                var rendererResolver = DependencyService.Get<IRendererResolver>();
                if (rendererResolver.HasRenderer(this))
                {
                    // The matches are copied to a list first because removing from Behaviors while
                    // enumerating it would throw. Clearing old instances keeps exactly one
                    // ElasticViewBehavior however often the renderer changes.
                    var remove = Behaviors.Where(bh => bh is ElasticViewBehavior).ToList();
                    foreach (var elasticBehavior in remove)
                        Behaviors.Remove(elasticBehavior);

                    Behaviors.Add(new ElasticViewBehavior());
                }
            }
        }

        public void Rearrange()
        {
            
        }

        public void Resize()
        {
            // Values are read at call time, so calling Resize again picks up any updated
            // Parameters.
            Margin = Parameters.ThickMargin;
            Title.FontSize = Parameters.FontSizeLarge;
            List.Margin = Parameters.ThickMargin;
            List.WidthRequest = Parameters.ListWidth;
            List.HeightRequest = Parameters.ListHeight;
            AdvancedSettingsLabel.FontSize = Parameters.FontSizeTiny;
        }

        private void StackLayout_MeasureInvalidated(object sender, EventArgs e)
        {
            // Recomputes the expander's size so its height follows the content's new measure.
            AdvancedSettingsExpander.ForceUpdateSize();
        }
    }
}
