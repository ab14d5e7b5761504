/*
 * Static LED setting holding only a color, with the mode fixed to Static.
 */
using Xamarin.Forms;

namespace Quavatia.Models
{
    public class LEDStatic : ILEDConfiguration
    {
        public Color Color { get; set; }
        public LEDMode LEDMode { get; } = LEDMode.Static;
    }
}
