/*
 * Lays out a compact panel with a total section and a deviation section, and adapts it to screen
 * size and orientation. Once a platform renderer is attached, it ensures that exactly one
 * ElasticViewBehavior is on the view. Resize sets margins and font sizes from Parameters.
 * Rearrange places the two sections side by side in portrait or stacked in landscape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.CommunityToolkit;
using Xamarin.Forms;
using Quavatia.Util;
using Quavatia.Behaviors;

using Quavatia.Styles;

namespace Quavatia.Views
{   
    public partial class MeasurementSummaryDisplayView : Grid, IElasticView
    {
        public MeasurementSummaryDisplayView()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Only the Renderer property change matters here, since that marks when a platform
            // renderer is attached or replaced.
            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                IRendererResolver rendererResolver = DependencyService.Get<IRendererResolver>();

                // Existing ElasticViewBehaviors are removed before adding a new one, so repeated
                // renderer changes never stack duplicates.
                if (rendererResolver.HasRenderer(this))
                {
                    // ToList copies the matches so removing them does not modify the collection
                    // being enumerated.
                    List<Behavior> bhs = Behaviors.Where(bh => bh is ElasticViewBehavior).ToList();

                    foreach (Behavior bh in bhs)
                        Behaviors.Remove(bh);

                    Behaviors.Add(new ElasticViewBehavior());
                }
            }
        }
        
        public void Resize()
        {
            Padding = Parameters.ThinMarginLR;
            MinimumWidthRequest = Parameters.SensorListWidth;

            // Each base size is converted for the current orientation, so calling this again after
            // rotation rescales all fonts.
            float fsTiny = Parameters.ConvertForOrientation(Parameters.MeasurementFontSizeTiny);
            float fsMed = Parameters.ConvertForOrientation(Parameters.MeasurementFontSizeMedium);
            float fsLarge = Parameters.ConvertForOrientation(Parameters.MeasurementFontSizeLarge);

            AverageLabel.FontSize = fsMed;
            SumLabel.FontSize = fsMed;
            DeviationLabel.FontSize = fsMed;
            Average.FontSize = fsLarge;
            Sum.FontSize = fsLarge;

            DeviationGrid.Margin = Parameters.ThickMargin;
            DeviationValueFrame.Padding = Parameters.ThinMarginLR;
            DeviationText.FontSize = fsMed;
            // The frame width follows the medium font: fsMed 20 gives a width of 70.
            DeviationValueFrame.WidthRequest = 3.5 * fsMed;
        }
        
        public void Rearrange()
        {
            if (App.ViewPort.IsPortrait)
                InitMainGridPortrait();
            else
                InitMainGridLandscape();
        }

        private void InitMainGridPortrait()
        {
            this.Margin = new Thickness(5, 5, 5, 0);

            // Both definition collections are cleared because each layout uses only one axis, and
            // leftovers from the other orientation would add cells.
            SummaryGrid.RowDefinitions.Clear();
            SummaryGrid.ColumnDefinitions.Clear();
            // With star widths 1 and 0.8, TotalGrid gets about 56% of the width.
            SummaryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            SummaryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) });

            Grid.SetRow(TotalGrid, 0);
            Grid.SetColumn(TotalGrid, 0);
            Grid.SetColumnSpan(TotalGrid, 1);

            Grid.SetRow(DeviationGrid, 0);
            Grid.SetColumn(DeviationGrid, 1);
            Grid.SetColumnSpan(DeviationGrid, 1);
        }

        private void InitMainGridLandscape()
        {
            this.Margin = new Thickness(0, 0, 0, 0);

            SummaryGrid.RowDefinitions.Clear();
            SummaryGrid.ColumnDefinitions.Clear();
            SummaryGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            SummaryGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.8, GridUnitType.Star) });

            Grid.SetRow(TotalGrid, 0);
            Grid.SetColumn(TotalGrid, 0);
            Grid.SetColumnSpan(TotalGrid, 1);

            // Column is reset to 0 because portrait placed DeviationGrid in column 1.
            Grid.SetRow(DeviationGrid, 1);
            Grid.SetColumn(DeviationGrid, 0);
            Grid.SetColumnSpan(DeviationGrid, 1);
        }
    }
}
