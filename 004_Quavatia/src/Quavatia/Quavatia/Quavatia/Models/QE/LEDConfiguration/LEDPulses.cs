/*
 * Pulses LED setting: a color, a pulse count and on and off times; the mode is fixed to Pulses.
 */
using Xamarin.Forms;

namespace Quavatia.Models
{
    public class LEDPulses : ILEDConfiguration
    {
        public Color Color { get; set; }
        public ushort AmountOfPulses { get; set; }
        public ushort OnTime { get; set; }
        public ushort OffTime { get; set; }
        public LEDMode LEDMode { get; } = LEDMode.Pulses;
    }
}
