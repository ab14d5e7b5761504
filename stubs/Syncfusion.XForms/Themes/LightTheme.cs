// Stand-in for Syncfusion.XForms.Themes (Syncfusion.Core.XForms): LightTheme, and the namespace
// Syncfusion.XForms.Graphics that the app imports without using.
// LightTheme is the theme's root dictionary, which the app merges into its resources. It holds no keys of its own
// here: the one themed control the app uses, SfTextInputLayout, takes its keys from SfTextInputLayoutStyles.
using Xamarin.Forms;

namespace Syncfusion.XForms.Themes
{
    public class LightTheme : ResourceDictionary
    {
    }
}

namespace Syncfusion.XForms.Graphics
{
    // Imported by the app but nothing of it is used: this keeps the namespace.
    internal static class NamespacePlaceholder
    {
    }
}
