/*
 * Popup content grid that re-attaches a fresh ElasticViewBehavior whenever its Renderer property
 * changes and a renderer is found for it, and sizes its busy indicator from shared style
 * parameters when Resize is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Quavatia.Util;
using Quavatia.Behaviors;

namespace Quavatia.Views.SystemSpecific.QE.QE2008
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddDevicePopupContent : Grid, IElasticView
    {
        public AddDevicePopupContent()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                var resolver = DependencyService.Get<IRendererResolver>();

                if (resolver.HasRenderer(this))
                {
                    // Existing ElasticViewBehavior instances are removed first so repeated
                    // Renderer changes leave exactly one attached; ToList copies the matches so
                    // the Behaviors collection isn't modified while it is being enumerated.
                    var behaviorsToRemove =
                        Behaviors.Where(bh => bh is ElasticViewBehavior).ToList();

                    foreach (var bh in behaviorsToRemove) Behaviors.Remove(bh);

                    Behaviors.Add(new ElasticViewBehavior());
                }
            }
        }

        public void Rearrange()
        {
            //Nothing to rearrange
        }

        public void Resize()
        {
            // The busy stack gets 40% of the shared list height, so a ListHeight of 500 gives 200.
            IsBusyStack.HeightRequest =
                Styles.Parameters.ListHeight * 0.4f;

            IsBusyLabel.FontSize = Styles.Parameters.FontSizeTiny;
        }
    }
}
