/*
 * Defines an asynchronous IPC method delegate with optional input, and status codes whose values
 * equal HTTP 200, 400, 404 and 409.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Quavatia.IPC
{
    public delegate Task<IPCMessage> ExecuteMethod(object input = null);

    public enum IPCStatus
    {
        OK = 200,
        BadRequest = 400,
        MethodNotFound = 404,
        Conflict = 409
    }
}
