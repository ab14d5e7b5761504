/*
 * Stack layout whose content is defined in its XAML markup, compiled at build time.
 */
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SensorStatusView : StackLayout
{
    public SensorStatusView()
    {
        InitializeComponent();
    }
}
