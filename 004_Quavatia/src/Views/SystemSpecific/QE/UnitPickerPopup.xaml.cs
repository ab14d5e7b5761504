/*
 * Popup dialog content whose layout comes from compiled XAML; on each resize it applies the base
 * sizing first, then sets the divider's margin and its own width from shared Parameters values.
 */
using Quavatia.Styles;
using Quavatia.ViewModels;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views.SystemSpecific.QE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UnitPickerPopup : DialogPopupContent
    {
        public UnitPickerPopup()
        {
            InitializeComponent();
        }

        public override void Resize()
        {
            base.Resize();
            Divider.Margin = Parameters.ThinMargin;
            // The width follows Parameters.ListWidth rather than a fixed value.
            WidthRequest = Parameters.ListWidth;
        }

        public override void Rearrange()
        {
            // Only the base rearrangement runs.
            base.Rearrange();
        }
    }
}
