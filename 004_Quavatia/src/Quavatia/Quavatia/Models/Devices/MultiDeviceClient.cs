/*
 * Extends the device client contract with a list of standalone device clients, a settable
 * discovered-sensor count, a read-only connected-sensor count and a network connection.
 */
using Microsoft.AppCenter.Crashes;
using Quavatia.Util;
using DalroVex;
using System.Collections.Generic;

namespace Quavatia.Models.Devices
{
    public interface IMultiDeviceClient : IDeviceClient
    {
        #region Properties

        List<IDeviceClient> StandaloneDevicesClients { get; set; }

        int DiscoveredSensorsCount { get; set; }

        int ConnectedSensors { get; }

        NetworkConnection NetworkConnection { get; }

        #endregion
    }
}
