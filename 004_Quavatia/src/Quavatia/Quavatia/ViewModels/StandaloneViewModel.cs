/*
 * Holds a standalone device's screens in one menu. About and Settings pages are both bound to the
 * device info view model, and a sensor calibration page is bound to the calibration view model.
 */
using Quavatia.ViewModels;
using Quavatia.CustomControls;
using Quavatia.Views;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Quavatia.Resx;

namespace Quavatia.ViewModels
{
    public class StandaloneViewModel : ViewModelBase
    {
		public MenuItemStack MenuView { get; } = new MenuItemStack();

		public StandaloneViewModel(StandAloneDeviceInfoViewModel configViewModel, CalibrationViewModel calibVM)
        {
			// Both view models are stored before the menu views are created, so each view gets a
			// non-null binding context. Items appear in the order they are added.
			ConfigViewModel = configViewModel;
			CalibrationViewModel = calibVM;
			MenuView.AddItem(new MenuItemViewModel
			{
				 View = new InfoView { BindingContext = ConfigViewModel },
			     Label = AppResources.About,
			});
            MenuView.AddItem(new MenuItemViewModel
            {
                View = new StandAloneConfigView { BindingContext = ConfigViewModel },
                Label = AppResources.SettingsMenuItem,
            });
            MenuView.AddItem(new MenuItemViewModel
            {
                View = new SensorCalibrationView { BindingContext = CalibrationViewModel },
                Label = AppResources.SensorCalibration,
            });
		}

		public CalibrationViewModel CalibrationViewModel { get; }

		public StandAloneDeviceInfoViewModel ConfigViewModel { get; }
	}
}
