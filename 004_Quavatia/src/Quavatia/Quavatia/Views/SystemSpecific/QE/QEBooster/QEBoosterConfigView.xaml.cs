/*
 * Code-behind for a XAML view that lists a device's name, model, identifier and version fields,
 * plus a firmware update area. Resize sizes those elements from the shared Styles.Parameters
 * values.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Quavatia.CustomControls;

namespace Quavatia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QEBoosterConfigView : ElasticViewBase
    {
        public QEBoosterConfigView()
        {
            // Builds the named elements from XAML, so it must run before Resize touches them.
            InitializeComponent();
        }

        /// <summary>
        /// Reads Styles.Parameters at call time, so calling it again applies any changed values.
        /// </summary>
        public override void Resize()
        {
            List.WidthRequest = Styles.Parameters.ListWidth;
            List.HeightRequest = Styles.Parameters.ListHeight;
            List.Margin = Styles.Parameters.ThickMargin;

            Title.FontSize = Styles.Parameters.FontSizeLarge;
            // Fixed 5 units left and right and none above or below, unlike the scaled sizes around
            // it.
            Title.Margin = new Thickness(5, 0);

            NameValue.FontSize = Styles.Parameters.FontSizeMedium;

            // Each pair below sets its label small and its value medium.
            ModelLabel.FontSize = Styles.Parameters.FontSizeSmall;
            ModelValue.FontSize = Styles.Parameters.FontSizeMedium;

            FLabel.FontSize = Styles.Parameters.FontSizeSmall;
            FValue.FontSize = Styles.Parameters.FontSizeMedium;

            SNLabel.FontSize = Styles.Parameters.FontSizeSmall;
            SNValue.FontSize = Styles.Parameters.FontSizeMedium;

            HWLabel.FontSize = Styles.Parameters.FontSizeSmall;
            HWValue.FontSize = Styles.Parameters.FontSizeMedium;

            FWLabel.FontSize = Styles.Parameters.FontSizeSmall;
            FWValue.FontSize = Styles.Parameters.FontSizeMedium;

            DFUStatusLabel.FontSize = Styles.Parameters.FontSizeSmall;

            // Shares the progress bar width parameter.
            FirmwareUpdateControls.WidthRequest = Styles.Parameters.ProgressBarWidth;
        }
    }
}
