/*
 * Holds a status that starts Offline and raises StatusChanged, with empty args, only when an
 * assignment actually changes the value; listeners read Status themselves.
 */
using System;

namespace Quavatia.Models
{
    public class NetworkConnection
    {
        private NetworkConnectionStatus _Status = NetworkConnectionStatus.Offline;
        public NetworkConnectionStatus Status
        {
            get
            {
                return _Status;
            }
            set
            {
                if (_Status != value)
                {
                    _Status = value;
                    OnStatusChanged();
                }
            }
        }

        public event EventHandler StatusChanged;

        protected void OnStatusChanged()
        {
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
