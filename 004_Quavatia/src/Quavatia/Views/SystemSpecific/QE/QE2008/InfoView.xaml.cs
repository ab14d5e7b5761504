/*
 * A XAML-compiled info view whose Resize override sets sizes, margins and font sizes on its named
 * list, title, label/value pairs and firmware-update controls from Parameters values.
 */
using Quavatia.CustomControls;
using Quavatia.Styles;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoView : ElasticViewBase
    {
        public InfoView()
        {
            // InitializeComponent assigns the named elements that Resize uses, so Resize before
            // this would find them null.
            InitializeComponent();
        }

        public override void Resize()
        {
            List.WidthRequest = Parameters.ListWidth;
            List.HeightRequest = Parameters.ListHeight;
            List.Margin = Parameters.ThickMarginLRT;
            Title.FontSize = Parameters.FontSizeLarge;
            // A fixed 5 left/right, 0 top/bottom margin, unlike the other Parameters-driven
            // values.
            Title.Margin = new Thickness(5, 0);
            // Each label gets the small font and its value the medium one.
            NetworkLabel.FontSize = Parameters.FontSizeSmall;
            NetworkValue.FontSize = Parameters.FontSizeMedium;
            ModelLabel.FontSize = Parameters.FontSizeSmall;
            ModelValue.FontSize = Parameters.FontSizeMedium;
            SNLabel.FontSize = Parameters.FontSizeSmall;
            SNValue.FontSize = Parameters.FontSizeMedium;
            HWLabel.FontSize = Parameters.FontSizeSmall;
            HWValue.FontSize = Parameters.FontSizeMedium;
            FWLabel.FontSize = Parameters.FontSizeSmall;
            FWValue.FontSize = Parameters.FontSizeMedium;

            DFUStatusLabel.FontSize = Parameters.FontSizeSmall;
            // Only width is set here, so the height comes from the layout.
            FirmwareUpdateControls.WidthRequest = Parameters.ProgressBarWidth;
        }
    }
}
