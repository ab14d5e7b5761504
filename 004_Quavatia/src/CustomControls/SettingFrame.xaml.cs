/*
 * A Frame whose content comes from its compiled XAML, built by InitializeComponent on
 * construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingFrame : Frame
    {
        public SettingFrame()
        {
            InitializeComponent();
        }
    }
}
