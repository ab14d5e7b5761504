/*
 * Keeps a cached GPS fix and tests coordinates against a set of regions. RefreshGPSLocation runs
 * on the main thread and uses a one-slot semaphore so only one refresh runs at a time. It reuses
 * the cached fix if it is younger than the cache window; otherwise it requests a high-accuracy fix
 * with a 15-second timeout and stores it with its timestamp. A null fix shows a low-signal popup,
 * and an exception shows an enable-location popup at most once.
 */
using Xamarin.Forms;
using Xamarin.Essentials;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Quavatia.ViewModels;
using Quavatia.Views;
using Quavatia.Views.Components;
using Quavatia.Resx;

namespace Quavatia.Util
{
    public static partial class GeoLocationHelper
    {
        /// <summary>
        /// One slot, so only one refresh reads or writes the cached location at a time.
        /// </summary>
        private static System.Threading.SemaphoreSlim GetGPSMutex = new System.Threading.SemaphoreSlim(1);
        /// <summary>
        /// Static and never reset here, so the enable-location popup appears at most once per
        /// process.
        /// </summary>
        private static bool WasPopupShown = false;

        /// <summary>
        /// Returns false for an empty region sequence, since Any finds no match.
        /// </summary>
        public static bool IsWithinAllowedRegion(double latitude, double longitude, IEnumerable<Region> regions)
        {
            return regions.Any(region => IsWithinAllowedRegion(latitude, longitude, region));     // Value is within at least 1 allowed region.
        }

        public static Location LastKnownLocation { get; set; }                     // null means it hasn't been fetched yet.
        public static DateTimeOffset? LastKnownLocationTimestamp { get; set; }          // null means it hasn't been fetched yet.

        public static Task RefreshGPSLocation(TimeSpan? validCacheTime = null)
        {
            return Device.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    await GetGPSMutex.WaitAsync();

                    validCacheTime = validCacheTime ?? TimeSpan.FromSeconds(20);

                    // Example: with the default 20 seconds, a fix stamped 12 seconds ago skips the
                    // request, and one stamped 25 seconds ago triggers a new fetch.
                    if (LastKnownLocationTimestamp != null &&
                        DateTimeOffset.Now - LastKnownLocationTimestamp < validCacheTime)
                    {
                        // Returning inside try still runs finally, so the semaphore is released.
                        return;
                    }

                    Location newLocation = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.High, TimeSpan.FromSeconds(15)));

                    if (newLocation == null)
                    {
                        App.AppModel.SetAppPopupContentAction(new DialogPopupContent
                        {
                            BindingContext = new DialogPopupViewModel
                            {
                                TitleText = AppResources.LowGPSSignalWarning,
                                MessageText = AppResources.LowGPSSignalAdviceMessage,
                                CancelOnCurtainTouch = true
                            }
                        }, null, false);
                        return;
                    }

                    // Prevent value from being changed by mocking locations.
                    if (!newLocation.IsFromMockProvider)
                    {
                        LastKnownLocationTimestamp = DateTimeOffset.Now;
                        LastKnownLocation = newLocation;
                    }
                }
                catch (Exception)
                {
                    if (!WasPopupShown)
                    {
                        WasPopupShown = true;
                        App.AppModel.SetAppPopupContentAction(new DialogPopupContent
                        {
                            BindingContext = new DialogPopupViewModel
                            {
                                TitleText = AppResources.EnableLocationTitle,
                                MessageText = AppResources.EnableLocationMessage,
                                CancelOnCurtainTouch = true
                            },
                            CustomContent = new EnableLocationServicesPopup()
                        }, null, false);
                    }
                }
                finally
                {
                    GetGPSMutex.Release();
                }
            });
        }
    }
}
