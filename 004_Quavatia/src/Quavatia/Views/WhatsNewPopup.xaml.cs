/*
 * A popup grid that shows a carousel of new features and lays itself out to match the shape of the
 * viewport. Rearrange reads App.ViewPort.Shape and calls Portrait or Landscape, which rebuild the
 * row and column definitions of MainGrid and CarouselGrid and move the children into them. Resize
 * separately sizes the frame to the viewport and applies font sizes from Parameters. Both layout
 * methods set NewFeaturesVerticalOptions, which raises a change notification. Touch handlers move
 * the carousel one item back or forward.
 */
using Quavatia.Behaviors;
using Quavatia.Styles;
using Quavatia.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Quavatia.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WhatsNewPopup : Grid, IElasticView {
        public WhatsNewPopup() {
            InitializeComponent();
        }

        /// <summary>
        /// Runs when the "Renderer" property changes (matched ignoring case) and the resolver
        /// reports a renderer for this view. It removes every attached ElasticViewBehavior and adds
        /// one fresh instance, so a single one stays attached.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName]string propertyName = null) {
            base.OnPropertyChanged(propertyName);
            if (propertyName.Equals("Renderer", StringComparison.CurrentCultureIgnoreCase)) {
                IRendererResolver rendererResolver = DependencyService.Get<IRendererResolver>();
                if (rendererResolver.HasRenderer(this)) {
                    // The matches are copied to a list first, because removing items from
                    // Behaviors while enumerating the lazy Where query would change the collection
                    // being iterated.
                    var elasticBehaviors = Behaviors.Where(bh => bh is ElasticViewBehavior).ToList();
                    foreach (Behavior bh in elasticBehaviors) Behaviors.Remove(bh);
                    Behaviors.Add(new ElasticViewBehavior());
                }
            }
        }

        /// <summary>
        /// The carousel is hidden while the grids are rebuilt and shown again afterwards. Wide gets
        /// the same layout as Landscape. Any other shape keeps the current layout but still toggles
        /// visibility.
        /// </summary>
        public void Rearrange() {
            NewFeaturesCarousel.IsVisible = false;
            switch (App.ViewPort.Shape) {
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
            NewFeaturesCarousel.IsVisible = true;
        }

        /// <summary>
        /// Arranges the popup in two stacked rows. ImageSequence sits in the top row, while
        /// CarouselGrid and CloseButton span both rows and overlay it.
        /// </summary>
        private void Portrait() {
            MainGrid.RowDefinitions.Clear();
            MainGrid.ColumnDefinitions.Clear();

            // The 0.75 and 0.25 star heights split the height proportionally. For example, a
            // 1000-unit height gives rows of 750 and 250.
            MainGrid.RowDefinitions.Add(new RowDefinition() {
                Height = new GridLength(0.75, GridUnitType.Star)
            });
            MainGrid.RowDefinitions.Add(new RowDefinition() {
                Height = new GridLength(0.25, GridUnitType.Star)
            });
            Grid.SetRow(ImageSequence, 0);
            Grid.SetRow(CarouselGrid, 0);
            Grid.SetRowSpan(CarouselGrid, 2);
            Grid.SetColumn(ImageSequence, 0);
            Grid.SetColumn(CarouselGrid, 0);
            Grid.SetRow(CloseButton, 0);
            Grid.SetRowSpan(CloseButton, 2);
            Grid.SetColumnSpan(CloseButton, 1);
            CarouselGrid.RowDefinitions.Clear();
            CarouselGrid.ColumnDefinitions.Clear();
            CarouselGrid.RowDefinitions.Add(new RowDefinition() {
                Height = new GridLength(1, GridUnitType.Star)
            });
            // These rows are Auto-sized, so they take the height of their content.
            CarouselGrid.RowDefinitions.Add(new RowDefinition() {
                Height = new GridLength(0.2, GridUnitType.Auto)
            });
            CarouselGrid.RowDefinitions.Add(new RowDefinition() {
                Height = new GridLength(0.1, GridUnitType.Auto)
            });
            // The carousel spans the star row and the first auto row. Controls takes the last auto
            // row, at the bottom.
            Grid.SetRow(NewFeaturesCarousel, 0);
            Grid.SetRowSpan(NewFeaturesCarousel, 2);
            Grid.SetRow(Controls, 2);
            NewFeaturesVerticalOptions = LayoutOptions.End;
        }

        /// <summary>
        /// Arranges the popup side by side in three star columns. For example, a width of 1000
        /// gives columns of 400, 100 and 500. The middle column holds no child and acts as a gap.
        /// </summary>
        private void Landscape() {
            MainGrid.RowDefinitions.Clear();
            MainGrid.ColumnDefinitions.Clear();
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition() {
                Width = new GridLength(0.4, GridUnitType.Star)
            });
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition() {
                Width = new GridLength(0.1, GridUnitType.Star)
            });
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition() {
                Width = new GridLength(0.5, GridUnitType.Star)
            });
            Grid.SetColumn(ImageSequence, 0);
            Grid.SetRow(ImageSequence, 0);
            Grid.SetRowSpan(ImageSequence, 1);
            Grid.SetColumn(CarouselGrid, 2);
            Grid.SetRow(CarouselGrid, 0);
            Grid.SetRowSpan(CarouselGrid, 1);
            Grid.SetRowSpan(CloseButton, 1);
            Grid.SetColumn(CloseButton, 0);
            // CloseButton spans all three columns, across both the image and the carousel.
            Grid.SetColumnSpan(CloseButton, 3);
            CarouselGrid.RowDefinitions.Clear();
            CarouselGrid.ColumnDefinitions.Clear();
            // Splits CarouselGrid 0.9 to 0.1. The carousel spans both rows, and Controls occupies
            // the bottom tenth on top of it.
            CarouselGrid.RowDefinitions.Add(new RowDefinition() {
                Height = new GridLength(0.9, GridUnitType.Star)
            });
            CarouselGrid.RowDefinitions.Add(new RowDefinition() {
                Height = new GridLength(0.1, GridUnitType.Star)
            });
            Grid.SetRow(NewFeaturesCarousel, 0);
            Grid.SetRowSpan(NewFeaturesCarousel, 2);
            NewFeaturesVerticalOptions = LayoutOptions.CenterAndExpand;
            Grid.SetRow(Controls, 1);
        }

        /// <summary>
        /// Resizes the dialog to fit the current viewport
        /// </summary>
        public void Resize() {
            // The frame requests the full width and height of the viewport rectangle. Only on UWP
            // are the indicators centered horizontally.
            this.MainFrame.Margin = Parameters.ThickMargin;
            this.MainFrame.WidthRequest = App.ViewPort.Rect.Width;
            this.MainFrame.HeightRequest = App.ViewPort.Rect.Height;
            this.CloseButton.FontSize = Parameters.FontSizeLarge;
            this.BackButton.FontSize = Parameters.FontSizeMedium;
            this.ForwardButton.FontSize = Parameters.FontSizeMedium;
            if (Device.RuntimePlatform == "UWP") this.IndicatorsViewGrid.HorizontalOptions = LayoutOptions.CenterAndExpand;
        }

        private LayoutOptions _NewFeaturesVerticalOptions = LayoutOptions.End;

        /// <summary>
        /// Stores the value and raises notification only when it differs, so repeated layouts with
        /// the same options raise no event.
        /// </summary>
        public LayoutOptions NewFeaturesVerticalOptions {
            get => _NewFeaturesVerticalOptions;
            set {
                if (!value.Equals(_NewFeaturesVerticalOptions)) {
                    _NewFeaturesVerticalOptions = value;
                    OnPropertyChanged(nameof(NewFeaturesVerticalOptions));
                }
            }
        }

        /// <summary>
        /// Acts only on touch release and scrolls the carousel to the position before the current
        /// one. SwipeForward does the same to the next position.
        /// </summary>
        private void SwipeBack(object sender, ButtonBehavior.TouchEventArgs e) {
            if (e.Action == TouchAction.Up) NewFeaturesCarousel.ScrollTo(NewFeaturesCarousel.Position - 1);
        }

        private void SwipeForward(object sender, ButtonBehavior.TouchEventArgs e) {
            if (e.Action == TouchAction.Up) NewFeaturesCarousel.ScrollTo(NewFeaturesCarousel.Position + 1);
        }
    }
}
