/*
 * Builds the entry layout from its XAML, compiled at build time, whenever an instance is created.
 */
using Xamarin.Forms.Xaml;

namespace Quavatia.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntryLayout
    {
        public EntryLayout()
        {
            InitializeComponent();
        }
    }
}
