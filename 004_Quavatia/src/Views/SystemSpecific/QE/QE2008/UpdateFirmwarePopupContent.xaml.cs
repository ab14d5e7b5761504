/*
 * Code-behind for a Xamarin.Forms view whose content comes entirely from its compiled XAML.
 */
using System.Runtime.CompilerServices;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views.SystemSpecific.QE.QE2008
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateFirmwarePopupContent : ContentView
    {
        public UpdateFirmwarePopupContent()
        {
            // Builds the XAML-declared children; skipping it leaves the view empty.
            InitializeComponent();
        }
    }
}
