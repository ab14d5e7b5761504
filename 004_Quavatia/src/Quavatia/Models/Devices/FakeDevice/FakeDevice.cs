/*
 * Stands in for a real device with no hardware: startup and shutdown only flip the connection
 * status, which raises the same status handling that real devices drive.
 */
using DalroVex;
using DalroVex.Bluetooth;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Quavatia.Models.Devices.FakeDevice
{
    public class FakeDevice : IDevice
    {
        public FakeDevice(IDeviceStem stem)
        {
            Stem = stem;
        }

        public Connection Connection { get; set; } = new Connection();

        public IDeviceStem Stem { get; set; }

        public void ShutDown()
        {
            Connection.Status = ConnectionStatus.Disconnected;
        }

        public Task StartUpAsync()
        {

            // Completes synchronously, so status subscribers run before StartUpAsync returns.
            Connection.Status = ConnectionStatus.Connected;
            return Task.FromResult(true);
        }
    }
}
