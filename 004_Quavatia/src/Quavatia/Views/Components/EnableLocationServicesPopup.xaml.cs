/*
 * Popup view with two touch handlers: one opens the Windows location-privacy settings page through
 * an ms-settings URI, the other opens this app's own settings page.
 */
using System;
using Quavatia.Behaviors;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnableLocationServicesPopup : ContentView
    {
        public EnableLocationServicesPopup()
        {
            this.InitializeComponent();
        }

        private async void UWP_OpenLocationSettingsButton(object sender, ButtonBehavior.TouchEventArgs e)
        {
            // Acting only on release means each press-and-release triggers one launch, not one on
            // press as well.
            if (e.Action == TouchAction.Up)
            {
                await Launcher.OpenAsync("ms-settings:privacy-location");
            }
        }

        private void OpenAppSettingsButton(object sender, ButtonBehavior.TouchEventArgs e)
        {
            if (e.Action == TouchAction.Up)
            {
                // Opens this app's settings page rather than the system location page.
                AppInfo.ShowSettingsUI();
            }
        }
    }
}
