/*
 * Paints one frame of confetti. While IsRunning is true, each paint scatters 60 small rectangles
 * at random places, colours and angles over the surface; otherwise the surface is left cleared.
 * Nothing here repaints on its own, so the pieces change only when the surface is invalidated,
 * which toggling IsRunning does.
 */
using System;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace Quavatia.CustomControls
{
    /// <summary>
    /// Confetti over the whole view while <see cref="IsRunning"/> is true.
    /// </summary>
    public class SKConfettiView : SKCanvasView
    {
        /// <summary>
        /// The comma-separated hex list is parsed once by SkiaSharp's confetti colour converter and
        /// shared by every instance.
        /// </summary>
        static readonly SKConfettiColorCollection ConfettiColors =
            (SKConfettiColorCollection)new SKConfettiColorCollectionTypeConverter().ConvertFromInvariantString("#fce18a,#ff726d,#b48def,#f4306d,#3aaab8");

        const int PiecesCount = 60;

        /// <summary>
        /// One generator per view, so every paint draws a fresh scatter.
        /// </summary>
        readonly Random Random = new Random();

        public static readonly BindableProperty IsRunningProperty =
        BindableProperty.Create(nameof(IsRunning), typeof(bool), typeof(SKConfettiView), false,
            propertyChanged: (bindable, oldValue, newValue) => (bindable as SKConfettiView).InvalidateSurface());

        public bool IsRunning
        {
            get => (bool)GetValue(IsRunningProperty);
            set => SetValue(IsRunningProperty, value);
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            base.OnPaintSurface(e);

            var canvas = e.Surface.Canvas;
            canvas.Clear();

            if (!IsRunning)
                return;

            // Each piece is a sixtieth of the smaller side, but at least 4 pixels. Example: a
            // 1200×900 surface gives 15 by 7.5 pieces, while a 120×90 surface gives 4 by 2.
            float pieceSize = Math.Max(4, Math.Min(e.Info.Width, e.Info.Height) / 60f);

            using var paint = new SKPaint { Style = SKPaintStyle.Fill, IsAntialias = true };

            for (int i = 0; i < PiecesCount; i++)
            {
                paint.Color = ConfettiColors[Random.Next(ConfettiColors.Count)].ToSKColor();
                float x = (float)Random.NextDouble() * e.Info.Width;
                float y = (float)Random.NextDouble() * e.Info.Height;

                // The rotation is about the piece's corner, and Restore undoes it so it does not
                // add up over later pieces.
                canvas.Save();
                canvas.RotateDegrees((float)Random.NextDouble() * 360, x, y);
                canvas.DrawRect(SKRect.Create(x, y, pieceSize, pieceSize / 2), paint);
                canvas.Restore();
            }
        }
    }
}
