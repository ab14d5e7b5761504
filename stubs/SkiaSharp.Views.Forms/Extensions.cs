// Stand-in for SkiaSharp.Views.Forms: Extensions, the conversions between Xamarin.Forms and SkiaSharp values
// that the app calls.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color)
        {
            return new SKColor(ToByte(color.R), ToByte(color.G), ToByte(color.B), ToByte(color.A));
        }

        public static Color ToFormsColor(this SKColor color)
        {
            return Color.FromRgba(color.Red / 255d, color.Green / 255d, color.Blue / 255d, color.Alpha / 255d);
        }

        public static Rectangle ToFormsRect(this SKRect rect)
        {
            return new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height);
        }

        static byte ToByte(double component)
        {
            // Components outside 0..1 are clamped: Color.Default (all -1) becomes transparent.
            return (byte)Math.Round(Math.Min(Math.Max(component, 0d), 1d) * 255d);
        }
    }
}
