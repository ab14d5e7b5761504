/*
 * Declares a configuration that exposes a read-only LED mode.
 */
namespace Quavatia.Models
{
    public interface ILEDConfiguration
    {
        #region Properties

        LEDMode LEDMode { get; }

        #endregion
    }
}
