/*
 * Code-behind for a StackLayout whose content comes only from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views.Components.Settings {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextEntrySettingView : StackLayout {
        public TextEntrySettingView() : base() {
            InitializeComponent();
        }
    }
}
