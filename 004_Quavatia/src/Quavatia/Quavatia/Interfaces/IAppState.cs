/*
 * Exposes a getter-only list of IPC actions, though callers can still change the list's contents.
 */
using System.Collections.Generic;

namespace Quavatia.IPC
{
    public interface IAppState
    {
        #region Properties

        List<IPCAction> Actions { get; }

        #endregion
    }
}
