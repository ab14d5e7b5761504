/*
 * Shows a filtered list of device items, hiding any item whose IsVisible is false, and attaches
 * one fresh ElasticViewBehavior each time the Renderer property changes and a renderer resolves.
 * Resize reapplies the item size from shared style parameters.
 */
using Quavatia.Behaviors;
using Quavatia.CustomControls;
using Quavatia.Util;
using Quavatia.ViewModels;
using Syncfusion.ListView.XForms;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ListView = Quavatia.CustomControls.ListView;

namespace Quavatia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceListView : ListView, IElasticView
    {
        public DeviceListView() : base()
        {
            InitializeComponent();
            DataSource.Filter = (item) => (item as DeviceListItemViewModelBase).IsVisible;
            // Applies the filter at once to items already in the data source.
            DataSource.RefreshFilter();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                var rendererResolver = DependencyService.Get<IRendererResolver>();
                if (rendererResolver.HasRenderer(this))
                {
                    // Copying the matches with ToList allows removal without changing the
                    // collection during enumeration, and removing first leaves exactly one elastic
                    // behavior.
                    var elasticBehaviors = Behaviors.Where(bh => bh is ElasticViewBehavior).ToList();
                    foreach (var bh in elasticBehaviors)
                        Behaviors.Remove(bh);

                    Behaviors.Add(new ElasticViewBehavior());
                }
            }
            
        }

        public void Rearrange() { }
        public void Resize()
        {
            // Takes the current shared value, so a changed style parameter shows up on the next
            // Resize call.
            List.ItemSize = Styles.Parameters.DeviceListItemSize;
        }
    }
}
