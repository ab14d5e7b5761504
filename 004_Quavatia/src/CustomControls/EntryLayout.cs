using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;

namespace Quavatia.CustomControls
{
    public partial class EntryLayout : SfTextInputLayout
    {
    }
}
