/*
 * Holds a device's connection status, starting at Offline, and raises StatusChanged only on real
 * changes.
 */
using System;

namespace DalroVex
{
    public class Connection
    {
        ConnectionStatus _Status = ConnectionStatus.Offline;
        public ConnectionStatus Status
        {
            get { return _Status;}
            set {
                if (_Status != value)
                {
                    // Stored before the event fires, so handlers reading Status see the new value.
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
