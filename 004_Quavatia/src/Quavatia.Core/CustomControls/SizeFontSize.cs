using Xamarin.Forms;

namespace Quavatia.CustomControls
{
    /// <summary>A label size and the font size it was fitted from: the key of AFLabel's fitted font size cache.</summary>
    record struct SizeFontSize
    {
        public Size Size { get; set; }
        public double FontSize { get; set; }
    }
}
