/*
 * Hosts a title and a summary in a stack layout and resizes their fonts from shared Parameters.
 * When the Renderer property changes and a renderer exists, it swaps in a fresh
 * ElasticViewBehavior.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Quavatia.Styles;
using Quavatia.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewFeatureDescription : StackLayout, IElasticView
    {
        public NewFeatureDescription()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Only a Renderer change, matched without regard to case, triggers the swap.
            if(propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                IRendererResolver renderResolver = DependencyService.Get<IRendererResolver>();
                if (renderResolver.HasRenderer(this))
                {
                    // The matches are copied to a list first, so removing them does not alter
                    // Behaviors mid-enumeration, leaving exactly one ElasticViewBehavior attached.
                    var behaviors = Behaviors.Where(bh => bh is Quavatia.Behaviors.ElasticViewBehavior).ToList();
                    foreach (var bh in behaviors)
                        Behaviors.Remove(bh);
                    Behaviors.Add(new Quavatia.Behaviors.ElasticViewBehavior());
                }
            }
        }

        public void Rearrange()
        {
        }

        public void Resize()
        {
            // Each call reapplies the current Parameters values.
            Title.FontSize = Parameters.FontSizeMedium;
            Summary.FontSize = Parameters.FontSizeSmall;

        }
    }
}
