/*
 * Draws a static S on a SkiaSharp canvas as two arcs in Color, stacked above and below the centre.
 * All sizes come from the smaller side of the surface, so the logo scales with the view and stays
 * centred. Changing Color redraws it.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Quavatia.Styles;

namespace Quavatia.CustomControls
{
    /// <summary>
    /// Busy indicator: the S logo, drawn as two opposite arcs in <see cref="Color"/>.
    /// </summary>
    public class IsBusySLogo : SKCanvasView
    {
        public static readonly BindableProperty ColorProperty =
        BindableProperty.Create(nameof(Color), typeof(Color), typeof(IsBusySLogo), Colors.Accent,
            propertyChanged: (bindable, oldValue, newValue) => (bindable as IsBusySLogo).InvalidateSurface());

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            base.OnPaintSurface(e);

            var canvas = e.Surface.Canvas;
            // Clears to transparent, so a colour change leaves nothing of the previous arcs.
            canvas.Clear();

            // Example: a 200×100 pixel surface gives size 100, radius 25 and stroke 10, so the S
            // is 100 pixels tall.
            float size = System.Math.Min(e.Info.Width, e.Info.Height);
            float radius = size / 4;
            float thickness = size / 10;
            float centerX = e.Info.Width / 2f;
            float centerY = e.Info.Height / 2f;

            using var paint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = Color.ToSKColor(),
                IsAntialias = true,
                StrokeWidth = thickness,
                StrokeCap = SKStrokeCap.Round,
            };

            // Each arc's box is a circle of this radius, one above the centre and one below,
            // touching at the centre.
            var upperArc = new SKRect(centerX - radius, centerY - 2 * radius, centerX + radius, centerY);
            var lowerArc = new SKRect(centerX - radius, centerY, centerX + radius, centerY + 2 * radius);
            // Both arcs sweep 270 degrees counterclockwise. The upper one runs from its right side
            // to its bottom and leaves its lower-right quarter open. The lower one runs from its
            // left side to its top and leaves its upper-left quarter open. Both ends meet at the
            // centre, forming one S stroke.
            canvas.DrawArc(upperArc, 0, -270, false, paint);
            canvas.DrawArc(lowerArc, 180, -270, false, paint);
        }
    }
}
