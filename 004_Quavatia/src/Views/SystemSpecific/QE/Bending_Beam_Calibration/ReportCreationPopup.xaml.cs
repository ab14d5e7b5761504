/*
 * A compiled-XAML Frame that adds a fresh elastic-view behavior once a platform renderer exists
 * for it, and sizes its title font and margins from shared style parameters and the current
 * viewport height.
 */
using Quavatia.Util;
using Quavatia.ViewModels.SystemSpecific.QE.Bending_Beam_Calibration;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views.SystemSpecific.QE.Bending_Beam_Calibration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportCreationPopup : Frame, IElasticView
    {
        public ReportCreationPopup()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = default)
        {
            base.OnPropertyChanged(propertyName);

            // Only a change to the renderer property triggers the behavior reset.
            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                var rendererResolver = DependencyService.Get<IRendererResolver>();

                if (rendererResolver.HasRenderer(this))
                {
                    // The matches are copied to a list first, so removing them does not change the
                    // collection being enumerated; afterwards exactly one new instance is
                    // attached.
                    var behaviors = Behaviors.Where(bh => bh is Quavatia.Behaviors.ElasticViewBehavior).ToList();

                    foreach (var behavior in behaviors) Behaviors.Remove(behavior);

                    Behaviors.Add(new Quavatia.Behaviors.ElasticViewBehavior());
                }
            }
        }

        /// <summary>
        /// Empty, so only Resize changes this popup's layout.
        /// </summary>
        public void Rearrange()
        {
        }

        public void Resize()
        {
            this.Title.FontSize = Styles.Parameters.FontSizeLarge;
            // The top and bottom margins are each 10% of the viewport height; for example, a
            // height of 800 gives 80 above and 80 below.
            this.Margin = new Thickness(Styles.Parameters.ThickMarginValue, App.ViewPort.Rect.Height * 0.10, Styles.Parameters.ThickMarginValue, App.ViewPort.Rect.Height * 0.10);
        }
    }
}
