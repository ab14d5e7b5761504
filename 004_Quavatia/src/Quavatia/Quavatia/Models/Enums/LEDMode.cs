/*
 * Lists LED modes with explicit values from zero, Static, to three, Pulses.
 */
namespace Quavatia.Models
{
    public enum LEDMode
    {
        Static = 0,
        Blink = 1,
        Fade = 2,
        Pulses = 3
    }
}
