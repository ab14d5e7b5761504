using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Quavatia.ViewModels;
using Quavatia.Views;
using Xamarin.Essentials;

namespace Quavatia.Droid
{
    /// <summary>
    /// Updates of a sideloaded build (no store to update it). The update address, a setting (environment variable
    /// QUAVATIA_UPDATE_URL), answers with a JSON object { "VersionCode": long, "DownloadUrl": string } for the newest
    /// build; when that is newer than the running one, the download is offered in the app's dialog popup.
    /// With no address set, no request is made.
    /// </summary>
    public static class APKUpdater
    {
        public const string UpdateAddressSetting = "QUAVATIA_UPDATE_URL";

        public static async Task CheckForUpdates(long versionCode)
        {
            var address = Environment.GetEnvironmentVariable(UpdateAddressSetting);
            if (string.IsNullOrWhiteSpace(address))
                return;

            long newestVersionCode;
            string downloadUrl;
            try
            {
                var answer = JObject.Parse(await App.HttpClient.GetStringAsync(address));
                newestVersionCode = answer.Value<long>("VersionCode");
                downloadUrl = answer.Value<string>("DownloadUrl");
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"Update check failed: {ex.Message}");
                return;
            }

            if (newestVersionCode <= versionCode || string.IsNullOrWhiteSpace(downloadUrl))
                return;

            await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
            {
                var updatePopup = new DialogPopupViewModel
                {
                    TitleText = Resx.AppResources.Update,
                    MessageText = downloadUrl,
                    YesText = Resx.AppResources.Update,
                    CancelText = Resx.AppResources.Cancel,
                };
                updatePopup.YesCommand = new Xamarin.Forms.Command(async () =>
                {
                    updatePopup.IsVisible = false;
                    await Launcher.OpenAsync(downloadUrl);
                });
                updatePopup.CancelCommand = new Xamarin.Forms.Command(() => updatePopup.IsVisible = false);

                App.AppModel.SetAppPopupContentAction?.Invoke(new DialogPopupContent { BindingContext = updatePopup });
            });
        }
    }
}
