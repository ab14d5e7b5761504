/*
 * Applies margins, list sizes and font sizes from shared style parameters to a XAML-defined view
 * with a list and network and factory reset sections.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StandAloneConfigView : CustomControls.ElasticViewBase
    {
        public StandAloneConfigView()
        {
            // Assigns the named XAML elements that Resize writes to, so it must run before any
            // Resize call.
            InitializeComponent();
        }

        /// <summary>
        /// Copies current Styles.Parameters values, so calling it again re-applies any changed
        /// parameters.
        /// </summary>
        public override void Resize()
        {
            MainStack.Margin = Styles.Parameters.ThickMargin;
            List.WidthRequest = Styles.Parameters.ListWidth;
            List.HeightRequest = Styles.Parameters.ListHeight;
            List.Margin = Styles.Parameters.ThickMarginLRT;

            Title.FontSize = Styles.Parameters.FontSizeLarge;
            // Fixed, unscaled inset of 5 left and right, 0 top and bottom.
            Title.Margin = new Thickness(5, 0);

            NetworkResetTitle.FontSize = Styles.Parameters.FontSizeMedium;

            FactoryResetTitle.FontSize = Styles.Parameters.FontSizeMedium;

            RemoveFromNetworkLabel.FontSize = Styles.Parameters.FontSizeSmall;

            FactoryResetLabel.FontSize = Styles.Parameters.FontSizeSmall;

            NetworkResetButton.FontSize = Styles.Parameters.FontSizeMedium;
            FactoryResetButton.FontSize = Styles.Parameters.FontSizeMedium;
        }
    }
}
