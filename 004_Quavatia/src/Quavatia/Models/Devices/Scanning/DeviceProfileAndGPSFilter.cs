/*
 * Narrows a device-profile scan filter so a device stem passes only when the phone's last known
 * location lies inside a fixed region or the region passed to the constructor. The region test
 * runs once in the background behind a semaphore and its answer is cached. Until that answer
 * exists, or while no location is known, every candidate is rejected. With no location, a GPS
 * refresh is also started.
 */
using DalroVex;
using DalroVex.Bluetooth;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Quavatia.Models.Devices.Scanning
{
    class DeviceProfileAndGPSFilter : DalroVex.DeviceProfileFilter
    {
        private Quavatia.Util.GeoLocationHelper.Region AllowedRegion;
        /// <summary>
        /// Null means the region has not been determined yet; once set, it is never reset.
        /// </summary>
        private bool? IsWithinAllowedRegionBool = null;
        private SemaphoreSlim IsWithinRegionMutex = new SemaphoreSlim(1);

        public DeviceProfileAndGPSFilter(IBLEManager bleManager, DeviceProfile profile, Quavatia.Util.GeoLocationHelper.Region allowedRegion) :
            base(bleManager, profile)
        {
            AllowedRegion = allowedRegion;
        }

        protected override DalroVex.IDeviceStem TryGetStem(object obj)
        {
            var result = base.TryGetStem(obj);
            if (result == null)
            {
                return null;
            }

            if (Util.GeoLocationHelper.LastKnownLocation == null)
            {
                Util.GeoLocationHelper.RefreshGPSLocation(null);
                return null;
            }

            // The check is started without awaiting, so this call may still see no value and
            // reject the stem; later scans read the cached answer.
            if (!IsWithinAllowedRegionBool.HasValue)
                IsWithinAllowedRegion(Util.GeoLocationHelper.LastKnownLocation, new List<Util.GeoLocationHelper.Region>
                { Util.GeoLocationHelper.Region.Quavatia_Aadorf, AllowedRegion});

            // A null cached value counts as outside.
            return IsWithinAllowedRegionBool == true ? result : null;
        }

        private Task IsWithinAllowedRegion(Location location, List<Util.GeoLocationHelper.Region> allowedRegions) => Task.Run(async () =>
        {
            try
            {
                await IsWithinRegionMutex.WaitAsync();
                // Re-checked inside the semaphore so that checks queued at the same time compute
                // the answer only once.
                if (!IsWithinAllowedRegionBool.HasValue)
                    IsWithinAllowedRegionBool = Util.GeoLocationHelper.IsWithinAllowedRegion(location.Latitude, location.Longitude, allowedRegions);
            }
            catch (Exception)
            {
                // On failure the value stays unset, so the next matching stem starts another
                // attempt.
                return;
            }
            finally
            {
                IsWithinRegionMutex.Release();
            }
        });
    }
}
