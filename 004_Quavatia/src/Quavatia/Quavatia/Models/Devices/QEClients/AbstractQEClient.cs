/*
 * Base for device clients on DeviceClientBase. Subclasses must implement ResetAll and may override
 * ReadSensorStatus, a completed no-op by default, and OnSystemConfigurationChanged, null by
 * default.
 */
using DalroVex;
using Quavatia.Models.Devices.BLEClients;
using System;
using System.Threading.Tasks;

namespace Quavatia.Models.Devices.QEClients
{
    public abstract class AbstractQEClient : DeviceClientBase
    {
        public virtual Task ReadSensorStatus() => Task.CompletedTask;
        public abstract Task ResetAll(); //to reset measurements, calibrations etc...
        protected override void OnConnectionStatusChanged(object sender, EventArgs e)
        {
            base.OnConnectionStatusChanged(sender, e);
            // After the base handling, a Lost connection reports false through OnDeviceIsReady
            // when a callback is set.
            if (Connection.Status == ConnectionStatus.Lost)
                OnDeviceIsReady?.Invoke(false);
        }
        public Action<bool> OnDeviceIsReady { get; set; }
        protected virtual Action OnSystemConfigurationChanged() => null;
        public AbstractQEClient(IDevice device) : base(device) { }
    }
}
