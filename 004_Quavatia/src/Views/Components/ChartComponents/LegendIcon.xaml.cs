/*
 * Draws one chart legend entry, an icon and a label, sized from the shared legend font. The
 * IsGrayedOut property swaps the icon to gray and later restores the saved color. An elastic-view
 * behavior is reattached once a platform renderer exists.
 */
using Quavatia.Behaviors;
using Quavatia.Styles;
using Quavatia.ViewModels;
using Quavatia.Util;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LegendIcon : Grid, IElasticView
    {
        /// <summary>
        /// Each change of the property passes the new value to ToggleIconColor, so setting
        /// IsGrayedOut recolors the icon at once.
        /// </summary>
        public static readonly BindableProperty IsGrayedOutProperty = BindableProperty.Create(
              nameof(IsGrayedOut), typeof(bool), typeof(LegendIcon), propertyChanged: (bindable, oldValue, newValue) =>
              {
                  (bindable as LegendIcon).ToggleIconColor(newValue);
              }
          );

        /// <summary>
        /// Holds the icon's color from just before it was grayed out, so it can be restored.
        /// </summary>
        Color CachedColor { get; set; }

        public LegendIcon()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                var rendererResolver = DependencyService.Get<IRendererResolver>();
                if (rendererResolver.HasRenderer(this))
                {
                    // Existing ElasticViewBehavior instances are removed first, so repeated
                    // renderer changes leave exactly one attached.
                    var bhs = Behaviors.Where(bh => bh is ElasticViewBehavior).ToList();
                    foreach (var bh in bhs)
                        Behaviors.Remove(bh);

                    Behaviors.Add(new ElasticViewBehavior());
                }
            }
        }

        public void Rearrange()
        {
        }

        public void Resize()
        {
            // The icon keeps a 12:5 height-to-width ratio, so a legend font of 10 gives an icon 12
            // high and 5 wide.
            Icon.HeightRequest = 1.2f * Parameters.LegendFont;
            Icon.WidthRequest = 0.5f * Parameters.LegendFont;
            LegendLabel.FontSize = Parameters.LegendFont;
        }

        public bool IsGrayedOut
        {
            get { return (bool)GetValue(IsGrayedOutProperty); }
            set { SetValue(IsGrayedOutProperty, value); }
        }

        void ToggleIconColor(object isGrayedOut)
        {
            if (!(bool)isGrayedOut)
            {
                if (CachedColor != null)
                    Icon.Color = CachedColor;
            }
            else
            {
                // The current color is saved before the gray replaces it.
                CachedColor = Icon.Color;
                Icon.Color = Colors.AlraniaGray;
            }
        }
    }
}
