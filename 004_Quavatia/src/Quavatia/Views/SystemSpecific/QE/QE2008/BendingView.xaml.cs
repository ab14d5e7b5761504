/*
 * Lays out a bending display beside its controls, switches that layout between portrait and
 * landscape, rescales text and padding from shared style parameters, and swaps a mounting-check
 * icon during touches. Rearrange reads App.ViewPort.Shape and calls Portrait or Landscape, each of
 * which clears and rebuilds the row and column definitions of MainGrid, ControlsGrid and
 * ButtonPannel before placing children in them. Resize and Rearrange work independently of each
 * other. When the "Renderer" property changes and a renderer exists, any ElasticViewBehavior
 * instances are replaced by one new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quavatia.Behaviors;
using Quavatia.CustomControls;
using Quavatia.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views.SystemSpecific.QE.QE2008
{
    public partial class BendingView : PopupCapableContentView, IElasticView
    {
        public BendingView ()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // The base notification runs first; the property name is then compared to "Renderer"
            // ignoring case, so other property changes do nothing more here.
            base.OnPropertyChanged(propertyName);
            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                var rendererResolver = DependencyService.Get<Util.IRendererResolver>();
                // The elastic behavior is only installed once the resolver reports a renderer for
                // this view.
                if (rendererResolver.HasRenderer(this))
                {
                    // ToList copies the matches first, so removing them from Behaviors in the loop
                    // does not change the sequence being enumerated.
                    var elasticBehaviors = this.Behaviors.Where(bh => bh is ElasticViewBehavior).ToList();
                    foreach(ElasticViewBehavior behavior in elasticBehaviors) this.Behaviors.Remove(behavior);
                    // After this, exactly one ElasticViewBehavior is attached, however many
                    // renderer changes have happened.
                    this.Behaviors.Add(new ElasticViewBehavior());
                }
            }
        }
        
        public void Resize()
        {
            // SensorsGrid is hidden before the sizes change and shown again at the end, so it is
            // always visible once Resize returns.
            SensorsGrid.IsVisible = false;

            HelpButton.FontSize = Styles.Parameters.FontSizeTiny;
            // The tie bar radius scales with the smaller viewport side: a MinDimension of 400
            // gives a radius of 120.
            TieBar.RadiusRequest = Styles.Parameters.MinDimension * 0.3f;
            MaxTensionTitle.FontSize = Styles.Parameters.FontSizeLarge * 2;
            MaxTensionValue.FontSize = Styles.Parameters.FontSizeLarge * 2;
            NotConnectedLabel.FontSize = Styles.Parameters.FontSizeMedium;

            SelectButton.FontSize = Styles.Parameters.FontSizeMedium;
            ResetButton.FontSize = Styles.Parameters.FontSizeLarge;
            ResetButton.Padding = Styles.Parameters.ThinMargin;
            MountingCheckButton.FontSize = Styles.Parameters.FontSizeLarge;
            MountingCheckButton.Padding = Styles.Parameters.ThinMargin;
            ShareButton.FontSize = Styles.Parameters.FontSizeLarge;
            ShareButton.Padding = Styles.Parameters.ThinMargin;
            UnitButton.FontSize = Styles.Parameters.FontSizeLarge;
            UnitButton.Padding = Styles.Parameters.ThinMargin;

            ResetButton.Margin = Styles.Parameters.ThinMargin;

            AlignmentInfoLabel.FontSize = Styles.Parameters.FontSizeMedium;
            ExitAlignmentButton.FontSize = Styles.Parameters.FontSizeMedium;

            SensorsGrid.IsVisible = true;
        }

        public void Rearrange()
        {
            // A Shape other than the three listed matches no case and leaves the current layout
            // untouched.
            switch (App.ViewPort.Shape)
            {
                case Util.Rectangle.Orientation.Portrait:
                    Portrait();
                    break;
                case Util.Rectangle.Orientation.Landscape:
                // Wide viewports share the landscape arrangement.
                case Util.Rectangle.Orientation.Wide:
                    Landscape();
                    break;
            }
        }

        private void Portrait()
        {
            // Definitions are cleared first so repeated calls replace the grid rather than
            // appending more rows and columns.
            MainGrid.RowDefinitions.Clear(); MainGrid.ColumnDefinitions.Clear();

            // Star sizing splits the height 0.7 to 0.3: in 1000 units of height, the bending
            // display gets 700 and the controls 300.
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.7, GridUnitType.Star) });
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.3, GridUnitType.Star) });
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition());

            Grid.SetRow(BendingRepresentationAbsLayout, 0); Grid.SetColumn(BendingRepresentationAbsLayout, 0);
            Grid.SetRow(ControlsGrid, 1); Grid.SetColumn(ControlsGrid, 0);
            
            ControlsGrid.RowDefinitions.Clear(); ControlsGrid.ColumnDefinitions.Clear();
            // ControlsGrid becomes three rows of 0.1/0.8/0.1 and three columns of 0.2/0.6/0.2.
            ControlsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.1, GridUnitType.Star) });
            ControlsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.8, GridUnitType.Star) });
            ControlsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.1, GridUnitType.Star) });
            ControlsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            ControlsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.6, GridUnitType.Star) });
            ControlsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });

            // The divider sits in the top row's middle column as a one-unit-high horizontal line.
            Grid.SetRow(ControlsDivider, 0); Grid.SetColumn(ControlsDivider, 1);
            ControlsDivider.HorizontalOptions = LayoutOptions.Fill; 
            ControlsDivider.VerticalOptions = LayoutOptions.Start;
            // A WidthRequest of -1 drops the fixed width of 1 that Landscape sets, letting Fill
            // stretch it.
            ControlsDivider.WidthRequest = -1; ControlsDivider.HeightRequest = 1;

            // ButtonPannel spans all three columns of the middle row.
            Grid.SetRow(ButtonPannel, 1); Grid.SetColumn(ButtonPannel, 0);
            // Spans are reset explicitly because Landscape gives ButtonPannel a row span of 3.
            Grid.SetRowSpan(ButtonPannel, 1); Grid.SetColumnSpan(ButtonPannel, 3);

            // AlignmentGrid occupies the middle cell, the same cell in both orientations,
            // overlapping ButtonPannel.
            Grid.SetRow(AlignmentGrid, 1); Grid.SetColumn(AlignmentGrid, 1);
            Grid.SetRowSpan(AlignmentGrid, 1); Grid.SetColumnSpan(AlignmentGrid, 1);

            ButtonPannel.RowDefinitions.Clear(); ButtonPannel.ColumnDefinitions.Clear(); 
            // ButtonPannel stacks two rows, 0.4 for the secondary buttons above 0.6 for the reset
            // button.
            ButtonPannel.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.4, GridUnitType.Star) });
            ButtonPannel.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.6, GridUnitType.Star) });
            ButtonPannel.ColumnDefinitions.Add(new ColumnDefinition());

            Grid.SetRow(SecondaryButtons, 0); Grid.SetColumn(SecondaryButtons, 0);
            Grid.SetRowSpan(SecondaryButtons, 1); Grid.SetColumnSpan(SecondaryButtons, 1);
            Grid.SetRow(ResetButton, 1); Grid.SetColumn(ResetButton, 0);
            Grid.SetRowSpan(ResetButton, 1); Grid.SetColumnSpan(ResetButton, 1);

            // In portrait the secondary buttons line up side by side across the full width.
            SecondaryButtons.Orientation = StackOrientation.Horizontal;
        }

        private void Landscape()
        {
            MainGrid.RowDefinitions.Clear(); MainGrid.ColumnDefinitions.Clear();

            // In landscape there is one row and the width is split 0.7 to 0.3 between the bending
            // display and the controls.
            MainGrid.RowDefinitions.Add(new RowDefinition());
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) });
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });

            Grid.SetRow(BendingRepresentationAbsLayout, 0); Grid.SetColumn(BendingRepresentationAbsLayout, 0);
            Grid.SetRow(ControlsGrid, 0); Grid.SetColumn(ControlsGrid, 1);

            ControlsGrid.RowDefinitions.Clear(); ControlsGrid.ColumnDefinitions.Clear();
            // ControlsGrid becomes rows of 0.2/0.6/0.2 and columns of 0.1/0.8/0.1, the reverse
            // emphasis of portrait.
            ControlsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.2, GridUnitType.Star) });
            ControlsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.6, GridUnitType.Star) });
            ControlsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.2, GridUnitType.Star) });
            ControlsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });
            ControlsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) });
            ControlsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });

            // The divider moves to the middle row's left column as a one-unit-wide vertical line;
            // HeightRequest -1 drops portrait's fixed height.
            Grid.SetRow(ControlsDivider, 1); Grid.SetColumn(ControlsDivider, 0);
            ControlsDivider.HorizontalOptions = LayoutOptions.Start; 
            ControlsDivider.VerticalOptions = LayoutOptions.Fill;
            ControlsDivider.WidthRequest = 1; ControlsDivider.HeightRequest = -1;

            // ButtonPannel now spans all three rows of the middle column.
            Grid.SetRow(ButtonPannel, 0); Grid.SetColumn(ButtonPannel, 1);
            Grid.SetRowSpan(ButtonPannel, 3); Grid.SetColumnSpan(ButtonPannel, 1);

            Grid.SetRow(AlignmentGrid, 1); Grid.SetColumn(AlignmentGrid, 1);
            Grid.SetRowSpan(AlignmentGrid, 1); Grid.SetColumnSpan(AlignmentGrid, 1);

            ButtonPannel.RowDefinitions.Clear(); ButtonPannel.ColumnDefinitions.Clear();
            // ButtonPannel becomes one row with two columns, 0.4 for the secondary buttons left of
            // 0.6 for the reset button.
            ButtonPannel.RowDefinitions.Add(new RowDefinition());
            ButtonPannel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) });
            ButtonPannel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.6, GridUnitType.Star) });

            Grid.SetRow(SecondaryButtons, 0); Grid.SetColumn(SecondaryButtons, 0);
            Grid.SetRowSpan(SecondaryButtons, 1); Grid.SetColumnSpan(SecondaryButtons, 1);
            Grid.SetRow(ResetButton, 0); Grid.SetColumn(ResetButton, 1);
            Grid.SetRowSpan(ResetButton, 1); Grid.SetColumnSpan(ResetButton, 1);

            // The secondary buttons stack vertically to fit their narrow column.
            SecondaryButtons.Orientation = StackOrientation.Vertical;
        }

        /// <summary>
        /// Up and Cancelled restore the unmounted icon; every other touch action shows the mounted
        /// icon, so the mounted icon appears only while a touch is in progress.
        /// </summary>
        private void MountingCheckButtonAnimation(object sender, ButtonBehavior.TouchEventArgs e)
        {
            switch (e.Action)
            {
                case TouchAction.Up:
                case TouchAction.Cancelled:
                    MountingCheckButton.Text = CustomIcons.QE2Unmounted;
                    break;
                default:
                    MountingCheckButton.Text = CustomIcons.QE2Mounted;
                    break;
            }
        }
    }
}
