// Stand-in for Xamarin.Essentials.Connectivity: the machine's network interfaces. Internet access means a network
// interface other than loopback is up; the change event follows the system's network change notifications.
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    /// <summary>
    /// This stub has only None and Internet, while Xamarin.Essentials' NetworkAccess also has
    /// Unknown, Local and ConstrainedInternet.
    /// </summary>
    public enum NetworkAccess
    {
        None,
        Internet
    }

    /// <summary>
    /// Unlike the Xamarin.Essentials class, these arguments carry no ConnectionProfiles, only the
    /// new NetworkAccess.
    /// </summary>
    public class ConnectivityChangedEventArgs : EventArgs
    {
        internal ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        static readonly object listenLock = new object();
        static EventHandler<ConnectivityChangedEventArgs> changed;
        static NetworkAccess lastAccess;

        public static NetworkAccess NetworkAccess
        {
            get
            {
                try
                {
                    bool up = NetworkInterface.GetAllNetworkInterfaces().Any(ni =>
                        ni.OperationalStatus == OperationalStatus.Up &&
                        ni.NetworkInterfaceType != NetworkInterfaceType.Loopback);
                    return up ? NetworkAccess.Internet : NetworkAccess.None;
                }
                catch (NetworkInformationException)
                {
                    return NetworkAccess.None;
                }
            }
        }

        /// <summary>Raised when NetworkAccess changes; the system is watched while there are handlers.</summary>
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                lock (listenLock)
                {
                    if (changed == null)
                    {
                        lastAccess = NetworkAccess;
                        NetworkChange.NetworkAddressChanged += OnNetworkChanged;
                        NetworkChange.NetworkAvailabilityChanged += OnNetworkChanged;
                    }

                    changed += value;
                }
            }
            remove
            {
                lock (listenLock)
                {
                    changed -= value;
                    if (changed == null)
                    {
                        NetworkChange.NetworkAddressChanged -= OnNetworkChanged;
                        NetworkChange.NetworkAvailabilityChanged -= OnNetworkChanged;
                    }
                }
            }
        }

        static void OnNetworkChanged(object sender, EventArgs e)
        {
            EventHandler<ConnectivityChangedEventArgs> handlers;
            NetworkAccess access = NetworkAccess;
            lock (listenLock)
            {
                if (access == lastAccess)
                    return;

                lastAccess = access;
                handlers = changed;
            }

            handlers?.Invoke(null, new ConnectivityChangedEventArgs(access));
        }
    }
}
