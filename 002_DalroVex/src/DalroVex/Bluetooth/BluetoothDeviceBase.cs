/*
 * Base for a Bluetooth LE device. StartUpAsync marks the connection as starting, calls the
 * subclass's Connect, and waits on a completion source. OnServicesReady completes that source with
 * true, while Close or a 20000 ms timeout completes it with false. ShutDown moves the status
 * through ShuttingDown to Offline, disposing and clearing every service, and OnDisconnected sends
 * a lost link down the same path. Failures in startup and shutdown are reported to App Center
 * Crashes instead of being thrown.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalroVex.Bluetooth
{
    public abstract class BLEDeviceBase : IDevice
    {
        public Dictionary<Guid, AbstractBTService> Services { get; protected set; } = new Dictionary<Guid, AbstractBTService>();
        public IDeviceStem Stem { get; }
        public Connection Connection { get; } = new Connection();

        TCS<bool> ConnectTCS { get; set; }

        /// <summary>
        /// True only once the connect attempt has finished and finished with true. It is false
        /// before any attempt, while one is pending, and after a timeout or Close.
        /// </summary>
        protected bool ConnectionSucceeded => ConnectTCS?.Task?.IsCompleted == true && ConnectTCS.Task.Result;

        protected BLEDeviceBase(IDeviceStem stem)
        {
            Stem = stem;
        }

        public AbstractBTCharacteristic GetCharacteristic(Guid serviceId, Guid characteristicId)
        {
            try
            {
                // A missing service or characteristic id makes the dictionary lookup throw
                // KeyNotFoundException, which the catch turns into null.
                return Services[serviceId].Characteristics[characteristicId];
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<bool> ConnectAndInitAsync()
        {

            // Created before Connect, so a subclass that finishes synchronously can still complete
            // it. Each new attempt replaces the previous source.
            ConnectTCS = new TCS<bool>("ConnectAndInit BTLE Device", false, timeout: 20000);

            Connect();

            return await ConnectTCS.Task;
        }

        protected void OnServicesReady()
        {
            Connection.Status = DalroVex.ConnectionStatus.Online;
            ConnectTCS.TrySetResult(true);
        }

        protected void OnDisconnected(object sender, EventArgs e)
        {
            ShutDown();
        }

        protected abstract void Connect();

        protected virtual void Close()
        {
            // Releases any caller awaiting ConnectAndInitAsync with false when shutdown happens
            // mid-connect.
            if (!ConnectTCS.Task.IsCompleted) ConnectTCS.TrySetResult(false);

            foreach (var s in Services.Values)
            {
                s.Dispose();
            }
            Services.Clear();
        }


        public async Task StartUpAsync()
        {
            try
            {

                Connection.Status = DalroVex.ConnectionStatus.StartingUp;

                var success = await ConnectAndInitAsync();

                // Another process may have shut things down while we connected
                if (!success && Connection.Status != DalroVex.ConnectionStatus.ShuttingDown && Connection.Status != DalroVex.ConnectionStatus.Offline)
                    ShutDown();

            }
            catch (Exception e)
            {
                Crashes.TrackError(new Exception("BTLE device startup failed", e));
            }
        }

        public void ShutDown()
        {
            try
            {
                Connection.Status = DalroVex.ConnectionStatus.ShuttingDown;
                Close();
                Connection.Status = DalroVex.ConnectionStatus.Offline;

            }
            catch (Exception e)
            {
                Crashes.TrackError(new Exception("BTLE device shutdown failed", e));
            }
        }
    }
    

    
}
