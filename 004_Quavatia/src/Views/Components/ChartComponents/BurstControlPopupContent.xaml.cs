/*
 * A Grid-based popup whose layout comes from compiled XAML. Whenever its Renderer property changes
 * and a renderer is present, it replaces any existing ElasticViewBehavior with a new one. Resize
 * sets padding, busy-logo size and status-message width and font from the shared Parameters
 * values, while Rearrange does nothing.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Quavatia.ViewModels.SystemSpecific.QE.QE2008;
using Quavatia.Behaviors;
using Quavatia.CustomControls;
using Quavatia.Styles;
using Quavatia.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views.Components.ChartComponents {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BurstControlPopupContent : Grid, IElasticView {
        public BurstControlPopupContent() {
            InitializeComponent();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            base.OnPropertyChanged(propertyName);

            if (propertyName.Equals("Renderer")) {
                var rendererResolver = DependencyService.Get<IRendererResolver>();

                if (rendererResolver.HasRenderer(this)) {
                    // Matches are copied into a list before removal so the Behaviors collection is
                    // not changed while it is being enumerated, which leaves exactly one
                    // ElasticViewBehavior attached.
                    var remvBehaviors = Behaviors.Where((bh) => ((bh as ElasticViewBehavior) != null)).ToList();
                    
                    foreach(var remvBehavior in remvBehaviors)
                        Behaviors.Remove(remvBehavior);
                    
                    Behaviors.Add(new ElasticViewBehavior());   
                }
            }
        }

        public void Resize() {
            Padding = Parameters.ThickMargin;

            var minDim = Parameters.MinDimension;

            // For example, a minDim of 390 gives a 300×300 logo and a 312-wide status message.
            IsBusyLogo.HeightRequest = minDim / 1.3f;
            IsBusyLogo.WidthRequest = minDim / 1.3f;
            StatusMessage.WidthRequest = minDim * 0.8f;
            StatusMessage.FontSize = Parameters.FontSizeMedium;
        }

        public void Rearrange() {}
    }
}
