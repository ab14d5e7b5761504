/*
 * Blink LED setting: a color with on and off times; the mode is fixed to Blink.
 */
using Xamarin.Forms;

namespace Quavatia.Models
{
    public class LEDBlink : ILEDConfiguration
    {
        public Color Color { get; set; }
        public ushort OnTime { get; set; }
        public ushort OffTime { get; set; }
        public LEDMode LEDMode { get; } = LEDMode.Blink;
    }
}
