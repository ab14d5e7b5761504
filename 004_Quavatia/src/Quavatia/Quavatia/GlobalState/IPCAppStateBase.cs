/*
 * Implements IAppState through a getter-only IPCAction list that starts out empty.
 */
using Quavatia.IPC;
using System.Collections.Generic;

namespace Quavatia
{
    class IPCAppStateBase : IAppState
    {
        public List<IPCAction> Actions { get; } = new List<IPCAction>();
    }
}
