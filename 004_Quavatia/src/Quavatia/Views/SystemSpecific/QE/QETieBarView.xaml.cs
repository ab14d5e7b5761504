/*
 * Tie-bar view built on a drag-and-swap container that attaches one elastic-view behavior once a
 * renderer exists for it, and sizes its alarm, pan icon and drag hint from shared style parameters
 * when resized.
 */
using Quavatia.ViewModels.SystemSpecific.QE;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views.SystemSpecific.QE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QETieBarView : CustomControls.DragAndSwapContainer, IElasticView
    {
        public QETieBarView()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                var renderers = Xamarin.Forms.DependencyService.Get<Util.IRendererResolver>();
                if (renderers.HasRenderer(this))
                {
                    // The matching behaviors are copied to a list before removal so the collection
                    // is not changed while it is enumerated; clearing them first leaves exactly
                    // one elastic behavior after repeated renderer changes.
                    var behaviorsToRemove = Behaviors.Where(bh => bh is Quavatia.Behaviors.ElasticViewBehavior).ToList();
                    foreach (var b in behaviorsToRemove)
                        Behaviors.Remove(b);
                    Behaviors.Add(new Quavatia.Behaviors.ElasticViewBehavior());
                }
            }
        }

        public void Rearrange() { }

        public void Resize()
        {
            var largeFontSize = Styles.Parameters.FontSizeLarge;
            // The alarm text is 80% of the tiny font size.
            MisalignmentAlarm.FontSize = Styles.Parameters.FontSizeTiny * 0.8f;
            PanIcon.FontSize = largeFontSize;
            // The hint gets half the small measurement font size after conversion for the current
            // orientation.
            DragAndDropHint.FontSize = Styles.Parameters.ConvertForOrientation(Styles.Parameters.MeasurementFontSizeSmall) / 2f;
            DragAndDropHint.Margin = Styles.Parameters.ThinMarginLR;
        }
    }
}
