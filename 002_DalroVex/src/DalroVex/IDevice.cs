/*
 * Contract for a connectable device: its stem, its status, and starting and stopping it.
 */
using System.Threading.Tasks;

namespace DalroVex
{
    public interface IDevice
    {
        IDeviceStem Stem { get; }
        Connection Connection { get; }
        Task StartUpAsync();
        void ShutDown();
    }
}
