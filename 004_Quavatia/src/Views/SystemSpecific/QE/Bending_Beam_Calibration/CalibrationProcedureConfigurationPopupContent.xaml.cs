/*
 * Arranges a grid of three sensor options, their labels, a list and instruction texts, adapting
 * them to the app viewport. When a renderer is attached, the grid gets exactly one fresh
 * ElasticViewBehavior. Rearrange sets orientation and alignment from App.ViewPort.Shape, and
 * Resize sets margins, font sizes and list dimensions from Parameters.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Quavatia.Behaviors;
using Quavatia.Styles;
using Quavatia.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rectangle = Quavatia.Util.Rectangle;

namespace Quavatia.Views.SystemSpecific.QE.Bending_Beam_Calibration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalibrationProcedureConfigurationPopupContent : Grid, IElasticView
    {
        public CalibrationProcedureConfigurationPopupContent()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Only the "Renderer" property change is handled; every other property change just
            // goes through the base implementation.
            if (propertyName.Equals("Renderer"))
            {
                var rendererResolver = DependencyService.Get<IRendererResolver>();
                // The behavior is attached only once a renderer exists for this view.
                if (rendererResolver.HasRenderer(this))
                {
                    // First remove if there is already an ElasticViewBehavior
                    var elasticViewBehaviors = Behaviors.Where(bh => bh is ElasticViewBehavior).ToList();
                    foreach (var behavior in elasticViewBehaviors)
                    {
                        Behaviors.Remove(behavior);
                    }

                    // After the removal loop, repeated renderer changes still leave a single
                    // ElasticViewBehavior.
                    Behaviors.Add(new ElasticViewBehavior());
                }
            }
        }

        public void Rearrange()
        {
            // Portrait stacks the options vertically. Landscape and Wide share one horizontal
            // layout. Any other shape leaves the current layout unchanged.
            switch (App.ViewPort.Shape)
            {
                case Rectangle.Orientation.Portrait:
                    SelectSensorStack.Orientation = StackOrientation.Vertical;
                    QE1008CSensorOption.HorizontalOptions = LayoutOptions.Center;
                    QE1008WSensorOption.HorizontalOptions = LayoutOptions.Center;
                    QE2008WSensorOption.HorizontalOptions = LayoutOptions.Center;

                    QE1008CSensorOption.VerticalOptions = LayoutOptions.Start;
                    // In portrait, the first option sits at the start of its vertical space and
                    // the other two at the end.
                    QE1008WSensorOption.VerticalOptions = LayoutOptions.End;
                    QE2008WSensorOption.VerticalOptions = LayoutOptions.End;
                    break;
                case Rectangle.Orientation.Landscape:
                case Rectangle.Orientation.Wide:
                    SelectSensorStack.Orientation = StackOrientation.Horizontal;
                    QE1008CSensorOption.HorizontalOptions = LayoutOptions.Start;
                    QE1008WSensorOption.HorizontalOptions = LayoutOptions.End;
                    QE2008WSensorOption.HorizontalOptions = LayoutOptions.End;

                    QE1008CSensorOption.VerticalOptions = LayoutOptions.Center;
                    QE1008WSensorOption.VerticalOptions = LayoutOptions.Center;
                    QE2008WSensorOption.VerticalOptions = LayoutOptions.Center;
                    break;
            }
        }

        public void Resize()
        {
            MainFrame.Margin = Parameters.ThickMargin;
            TitleLabel.FontSize = Parameters.FontSizeMedium;
            QE1008CSensorLabel.FontSize = Parameters.FontSizeMedium;
            QE1008WSensorLabel.FontSize = Parameters.FontSizeMedium;
            QE2008WSensorLabel.FontSize = Parameters.FontSizeMedium;
            WiredSensorConnectLabel.FontSize = Parameters.FontSizeMedium;
            Instructions1.FontSize = Parameters.FontSizeSmall;
            Instructions2.FontSize = Parameters.FontSizeSmall;
            Instructions3.FontSize = Parameters.FontSizeSmall;

            // The list width is two thirds of MinDimension; for example, 600 gives 400.
            QE2008List.WidthRequest = (Parameters.MinDimension / 1.5f);
            QE2008List.HeightRequest = Parameters.DeviceListSize;
        }
    }
}
