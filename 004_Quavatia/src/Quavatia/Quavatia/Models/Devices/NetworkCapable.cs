/*
 * Declares an internal device client that asynchronously joins a network by ID and position or
 * exits it, each reporting success as a bool.
 */
using Microsoft.AppCenter.Crashes;
using System.Threading.Tasks;

namespace Quavatia.Models.Devices
{
    internal interface INetworkCapable : IDeviceClient
    {
        #region Methods

        Task<bool> JoinNetwork(string networkID, string position);

        Task<bool> ExitNetwork();

        #endregion
    }
}
