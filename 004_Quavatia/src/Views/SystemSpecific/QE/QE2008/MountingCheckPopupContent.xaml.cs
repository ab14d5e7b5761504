/*
 * A popup body that shows a message label beside a busy animation and scales both to the screen.
 * It keeps one elastic behavior attached once a renderer exists, and Resize sizes its children
 * from shared screen parameters.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Quavatia.Behaviors;
using Quavatia.Styles;
using Quavatia.Util;

namespace Quavatia.Views.SystemSpecific.QE.QE2008
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MountingCheckPopupContent : Grid, IElasticView
    {
        public MountingCheckPopupContent()
        {
            InitializeComponent();
        }
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                IRendererResolver rendererResolver = DependencyService.Get<IRendererResolver>();
                // Skipped until a renderer exists, so the behavior only attaches to a rendered
                // view.
                if (rendererResolver.HasRenderer(this))
                {
                    // ToList copies the matches first, so removing them does not change the
                    // collection being enumerated.
                    var behaviors = Behaviors.Where(bh => bh is ElasticViewBehavior).ToList();
                    foreach (var behavior in behaviors)
                        Behaviors.Remove(behavior);

                    // After re-rendering, exactly one fresh ElasticViewBehavior remains.
                    Behaviors.Add(new ElasticViewBehavior());
                }
            }
        }
        public void Rearrange() { }
        public void Resize()
        {
            this.MessageLabel.FontSize = Parameters.FontSizeMedium;
            float ScreenSize = Parameters.MinDimension;

            // With MinDimension 390, the animation becomes 300 by 300 and the label 312 wide.
            this.IsBusyAnimation.HeightRequest = ScreenSize / 1.3f;
            this.IsBusyAnimation.WidthRequest = ScreenSize / 1.3f;
            this.MessageLabel.WidthRequest = ScreenSize * 0.8f;
        }
    }
}
