/*
 * Implements IAppState with one IPCAction list, created empty and never reassigned.
 */
using Quavatia.IPC;
using System.Collections.Generic;

namespace Quavatia
{
    class AppStatusBase : IAppState
    {
        public List<IPCAction> Actions { get; } = new List<IPCAction>();
    }
}
