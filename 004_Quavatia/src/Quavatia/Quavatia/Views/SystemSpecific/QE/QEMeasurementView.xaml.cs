/*
 * Lays out a measurement screen made of a summary display, a row of secondary buttons, a grid of
 * draggable tie-bar containers and a reset button, and rearranges them for the screen's shape.
 * Resize sets button fonts, paddings and grid spacing from Parameters, choosing thin or thick
 * spacing by orientation. Rearrange chooses Portrait or Landscape, and each rebuilds the row and
 * column definitions of MainGrid and TieBarsGrid. The tie bars are placed in the order returned by
 * GetOrderedViewsByPosition. When the Renderer property changes and a renderer exists, the
 * ElasticViewBehavior is replaced with a fresh instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quavatia.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Quavatia.Styles;
using Quavatia.Behaviors;
using Quavatia.Util;
using Quavatia.ViewModels.SystemSpecific.QE;

namespace Quavatia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QEMeasurementView : PopupCapableContentView, IElasticView
    {
        /// <summary>
        /// Backing field for MisalignmentAlarmFontSize. Resize sets it to 0.8 times FontSizeTiny.
        /// </summary>
        double _MisalignmentAlarmFontSize;

        public QEMeasurementView()
        {
            InitializeComponent();
        }
        
        #region Data triggers

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Only a change to the "Renderer" property, matched without regard to case, refreshes
            // the behaviors. Every other property change stops after the base call.
            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                var resolver = DependencyService.Get<IRendererResolver>();
                if (resolver.HasRenderer(this))
                {
                    // ToList takes a copy first so that Behaviors is not changed while it is being
                    // enumerated by the removal loop.
                    var behaviors = Behaviors.Where(bh => bh is ElasticViewBehavior).ToList();

                    foreach (var bh in behaviors)
                        Behaviors.Remove(bh);

                    Behaviors.Add(new ElasticViewBehavior()); // need to re-define the behaviors so view resize works on rotate, since its attached to renderer
                }
            }
            
        }

        #endregion

        #region Functions

        /// <summary>
        /// Recomputed on every access. It keeps only DragAndSwapContainer children, in child order
        /// rather than screen order.
        /// </summary>
        private List<View> ShownTieBars => TieBarsGrid.Children.Where(sv => sv is DragAndSwapContainer).ToList();


        #endregion
        #region IElasticView methods

        /** Done everytime the view load or renders */
        public void Resize()
        {
            ResetButton.FontSize = Parameters.FontSizeLarge;
            ResetButton.Padding = Parameters.ThinMargin;
            MountingCheckButton.FontSize = Parameters.FontSizeLarge;
            MountingCheckButton.Padding = Parameters.ThinMargin;
            ShareButton.FontSize = Parameters.FontSizeLarge;
            ShareButton.Padding = Parameters.ThinMargin;
            UnitButton.FontSize = Parameters.FontSizeLarge;
            UnitButton.Padding = Parameters.ThinMargin;
            
            ResetButton.Margin = Parameters.ThinMargin;

            // Portrait uses the thin margin and row spacing, while Landscape and Wide use the
            // thick ones. Column spacing is thick in every orientation.
            TieBarsGrid.Margin = App.ViewPort.Shape == Util.Rectangle.Orientation.Portrait ? Parameters.ThinMargin : Parameters.ThickMargin;
            TieBarsGrid.RowSpacing = (App.ViewPort.Shape == Util.Rectangle.Orientation.Portrait ? Parameters.ThinMarginValue : Parameters.ThickMarginValue);
            TieBarsGrid.ColumnSpacing = Parameters.ThickMarginValue;

            // For example, a FontSizeTiny of 10 gives 8.
            MisalignmentAlarmFontSize = (Parameters.FontSizeTiny * 0.8f);

        }

        /** Done everytime the view load or renders */
        public void Rearrange()
        {
            // Wide shares the Landscape layout. Any other orientation value leaves the current
            // layout in place.
            switch (App.ViewPort.Shape)
            {
                case Util.Rectangle.Orientation.Portrait:
                    Portrait();
                    break;
                case Util.Rectangle.Orientation.Landscape:
                    Landscape();
                    break;
                case Util.Rectangle.Orientation.Wide:
                    Landscape();
                    break;
            }

        }

        private void Portrait()
        {
            // The code below reads positions 0 to 3 with ElementAt, so at least four tie-bar
            // containers must be shown.
            var tiebars = GetOrderedViewsByPosition(ShownTieBars);
            MainGrid.RowDefinitions.Clear();
            MainGrid.ColumnDefinitions.Clear();

            // The star weights 0.16, 0.06, 0.68 and 0.1 add up to 1.0. The tie bars therefore get
            // 68% of the height, and the reset row gets 10%.
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.16, GridUnitType.Star) });
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.06, GridUnitType.Star) });
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.68, GridUnitType.Star) });
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.1, GridUnitType.Star) });

            MainGrid.ColumnDefinitions.Add(new ColumnDefinition());

            Grid.SetRow(SummaryDisplay, 0);
            Grid.SetColumn(SummaryDisplay, 0);
            Grid.SetRowSpan(SummaryDisplay, 1);
            Grid.SetColumnSpan(SummaryDisplay, 1);

            Grid.SetRow(SecondaryButtons, 1);
            Grid.SetColumn(SecondaryButtons, 0);
            Grid.SetRowSpan(SecondaryButtons, 1);
            Grid.SetColumnSpan(SecondaryButtons, 1);
           
            Grid.SetRow(TieBarsGrid, 2);
            Grid.SetColumn(TieBarsGrid, 0);
            Grid.SetRowSpan(TieBarsGrid, 1);
            Grid.SetColumnSpan(TieBarsGrid, 1);

            Grid.SetRow(ResetButton, 3);
            Grid.SetColumn(ResetButton, 0);
            Grid.SetRowSpan(ResetButton, 1);
            Grid.SetColumnSpan(ResetButton, 1);


            // Builds a 2×2 grid: the first two ordered bars go on the top row and the next two on
            // the bottom row, left to right.
            TieBarsGrid.RowDefinitions.Clear();
            TieBarsGrid.ColumnDefinitions.Clear();
            TieBarsGrid.RowDefinitions.Add(new RowDefinition());
            TieBarsGrid.RowDefinitions.Add(new RowDefinition());
            TieBarsGrid.ColumnDefinitions.Add(new ColumnDefinition());
            TieBarsGrid.ColumnDefinitions.Add(new ColumnDefinition());



            Grid.SetRow(tiebars.ElementAt(0), 0);
            Grid.SetColumn(tiebars.ElementAt(0), 0);

            Grid.SetRow(tiebars.ElementAt(1), 0);
            Grid.SetColumn(tiebars.ElementAt(1), 1);

            Grid.SetRow(tiebars.ElementAt(2), 1);
            Grid.SetColumn(tiebars.ElementAt(2), 0);

            Grid.SetRow(tiebars.ElementAt(3), 1);
            Grid.SetColumn(tiebars.ElementAt(3), 1);

        }

        private void Landscape()
        {
            var tiebars = GetOrderedViewsByPosition(ShownTieBars);
            MainGrid.RowDefinitions.Clear();
            MainGrid.ColumnDefinitions.Clear();

            // The row weights total 4 (1+1+1+0.4+0.6). The secondary buttons get 0.4/4 = 10% of
            // the height and the reset button gets 15%. The three columns have equal widths.
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.4, GridUnitType.Star) });
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.6, GridUnitType.Star) });

            MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });

            Grid.SetRow(SummaryDisplay, 1);
            Grid.SetColumn(SummaryDisplay, 1);
            Grid.SetRowSpan(SummaryDisplay, 2);
            Grid.SetColumnSpan(SummaryDisplay, 1);

            Grid.SetRow(SecondaryButtons, 3);
            Grid.SetColumn(SecondaryButtons, 1);
            Grid.SetRowSpan(SecondaryButtons, 1);
            Grid.SetColumnSpan(SecondaryButtons, 1);

            // TieBarsGrid spans all five rows and three columns, so it shares the middle-column
            // cells with the summary, the secondary buttons and the reset button.
            Grid.SetRow(TieBarsGrid, 0);
            Grid.SetColumn(TieBarsGrid, 0);
            Grid.SetRowSpan(TieBarsGrid, 5);
            Grid.SetColumnSpan(TieBarsGrid, 3);

            Grid.SetRow(ResetButton, 4);
            Grid.SetColumn(ResetButton, 1);
            Grid.SetRowSpan(ResetButton, 1);
            Grid.SetColumnSpan(ResetButton, 1);

            TieBarsGrid.RowDefinitions.Clear();
            TieBarsGrid.ColumnDefinitions.Clear();
            TieBarsGrid.RowDefinitions.Add(new RowDefinition());
            TieBarsGrid.RowDefinitions.Add(new RowDefinition());
            TieBarsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
            TieBarsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
            TieBarsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });



            // The bars go only into columns 0 and 2, which leaves the middle column free for the
            // controls placed there in MainGrid.
            Grid.SetRow(tiebars.ElementAt(0), 0);
            Grid.SetColumn(tiebars.ElementAt(0), 0);

            Grid.SetRow(tiebars.ElementAt(1), 0);
            Grid.SetColumn(tiebars.ElementAt(1), 2);

            Grid.SetRow(tiebars.ElementAt(2), 1);
            Grid.SetColumn(tiebars.ElementAt(2), 0);

            Grid.SetRow(tiebars.ElementAt(3), 1);
            Grid.SetColumn(tiebars.ElementAt(3), 2);
        }

        /// <summary>
        /// Sorts by each view's original screen coordinates, using GridOrderComparer to order them.
        /// Returns a new list and leaves the input unchanged.
        /// </summary>
        public List<View> GetOrderedViewsByPosition(List<View> views)
            => views.OrderBy(view => ScreenCoordinates.GetOriginalCoordinates(view), new GridOrderComparer()).ToList();

        /// <summary>
        /// Pairs views into rows. An odd index goes to column 2 and adds a star row; an even index
        /// goes to column 0, except that the final view goes to column 1. The row is index/2. For
        /// example, five views give (0,0), (0,2), (1,0), (1,2), and the last at row 2, column 1.
        /// </summary>
        public void PopulateAccordingToOrder(List<View> views)
        {
            foreach (var view in views)
            {
                // IndexOf returns the first matching position, so the index used here is the
                // view's first occurrence in the list.
                if (views.IndexOf(view) % 2 != 0)
                {
                    TieBarsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    Grid.SetColumn(view, 2);
                }
                else
                    Grid.SetColumn(view, view.Equals(views.Last()) ? 1 : 0);
                
                Grid.SetRow(view, views.IndexOf(view) / 2);
                Grid.SetColumnSpan(view, 2);

            }

        }

        /// <summary>
        /// Swaps the icon while the button is touched. Down and HoverEnter show the mounted icon,
        /// and every other action shows the unmounted icon.
        /// </summary>
        private void MountButtonAnimation(object sender, ButtonBehavior.TouchEventArgs e)
        {
            switch (e.Action)
            {
                case TouchAction.Down:
                case TouchAction.HoverEnter:
                    MountingCheckButton.Text = CustomIcons.QE2Mounted;
                    break;
                default:
                    MountingCheckButton.Text = CustomIcons.QE2Unmounted;
                    break;
            }
        }

        #endregion
        #region View properties

        public double MisalignmentAlarmFontSize
        {
            get => _MisalignmentAlarmFontSize;
            set
            {
                // Raises a change only when the value actually differs, so repeated Resize calls
                // with the same sizes send no notifications.
                if (value != _MisalignmentAlarmFontSize)
                {
                    _MisalignmentAlarmFontSize = value;
                    // CallerMemberName passes "MisalignmentAlarmFontSize" to the override above.
                    // That name does not match "Renderer", so the behaviors are left untouched.
                    OnPropertyChanged();
                }
            }
        }
        #endregion
    }
}
