/*
 * Numeric text box limited to four decimal digits that displays values without trailing zeros.
 */
using Quavatia.Behaviors;
using Quavatia.Styles;
using Syncfusion.SfNumericTextBox.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NumericEntry : SfNumericTextBox
    {
        public NumericEntry()
        {
            MaximumNumberDecimalDigits = 4;
            InitializeComponent();

            // Assigned after InitializeComponent, so this replaces any format set while loading
            // markup; 2.50 displays as "2.5".
            FormatString = "0.####";
        }
    }
}
