/*
 * Reply to an IPC request: a fixed status plus a string-keyed payload dictionary that callers fill
 * after construction.
 */
using System.Collections.Generic;

namespace Quavatia.IPC
{
    public class IPCMessage
    {
        public IPCMessage(IPCStatus status)
        {
            Status = status;
        }

        public Dictionary<string, object> Message { get; } = new Dictionary<string, object>();

        public IPCStatus Status { get; }

        /// <summary>
        /// Single shared instances, reused for every reply with that status.
        /// </summary>
        public static IPCMessage StatusOK = new IPCMessage(IPCStatus.OK);
        public static IPCMessage BadRequest = new IPCMessage(IPCStatus.BadRequest);
        public static IPCMessage MethodNotFound = new IPCMessage(IPCStatus.MethodNotFound);
    }
}
