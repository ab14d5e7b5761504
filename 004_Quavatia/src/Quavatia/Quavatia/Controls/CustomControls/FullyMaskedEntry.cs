/*
 * Declares an internal contract exposing a Completed event and a read-only enabled flag.
 */
using System;
using Xamarin.Forms;

namespace Quavatia.CustomControls
{
    interface IEntryCompleted
    {
        #region Events

        event EventHandler Completed;

        #endregion

        #region Properties

        bool IsEnabled { get; }

        #endregion
    }
}
