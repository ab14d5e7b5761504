/*
 * Builds a view from compiled XAML and, on each Resize call, re-applies widths, font sizes and a
 * margin to its named elements from the shared Parameters values.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Quavatia.Styles;
using Xamarin.Essentials;
using Syncfusion.SfPullToRefresh.XForms;
using Quavatia.Models;
using Syncfusion.SfChart.XForms;
using Quavatia.CustomControls;
using Quavatia.Views.Components.Settings;

namespace Quavatia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorCalibrationView : Quavatia.CustomControls.ElasticViewBase
    {
        public SensorCalibrationView()
        {
            InitializeComponent();
        }

        public override void Resize()
        {
            MainStack.WidthRequest = Parameters.ListWidth;
            // The send button takes a third of the list width, so a list width of 300 gives a
            // width of 100.
            SendButton.WidthRequest = Parameters.ListWidth / 3f;
            ValueView.FontSize = Parameters.FontSizeLarge;
            ValueView.Margin = Parameters.ThickMargin;
            SendButton.FontSize = Parameters.FontSizeMedium;
            ResetButton.FontSize = Parameters.FontSizeMedium;
        }
    }
}
