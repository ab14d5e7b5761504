/*
 * Grid-based view whose layout is compiled XAML, built when the constructor runs.
 */
#pragma warning disable
namespace Quavatia.Views;

[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
public partial class BatteryView : global::Xamarin.Forms.Grid
{
	public BatteryView()
	{
		// Named child elements stay null until this call returns.
		InitializeComponent();
	}
}
