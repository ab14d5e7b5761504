/*
 * Declares an internal sensor contract that holds default and current LED configurations and
 * raises an event when the LED color changes.
 */
using Quavatia.Models.Sensors.Interfaces;
using System;

namespace Quavatia.Models.Sensors.Interfaces
{
    internal interface ILEDConfigurableSensor
    {
        #region Properties

        ILEDConfiguration DefaultLEDConfig { get; set; }

        ILEDConfiguration CurrentLEDConfig { get; set; }

        #endregion

        #region Events

        event EventHandler LEDColorChanged;

        #endregion
    }
}
