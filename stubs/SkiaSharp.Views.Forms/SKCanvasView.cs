// Stand-in for SkiaSharp.Views.Forms: SKCanvasView, SKPaintSurfaceEventArgs, SKTouchEventArgs, SKTouchAction.
// InvalidateSurface() paints at once: it makes a real SkiaSharp raster surface of the view's size (Width x Height,
// one pixel per unit) and raises OnPaintSurface / PaintSurface on it, as the platform view does on its next frame.
// A view without a size yet paints nothing; a new size paints again, as a platform view does after layout.
// Touches come from the platform, which does not deliver any here, so OnTouch is only there to be overridden.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public enum SKTouchAction
    {
        Pressed,
    }

    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }

    public class SKTouchEventArgs : EventArgs
    {
        public SKTouchEventArgs(SKTouchAction actionType, SKPoint location)
        {
            ActionType = actionType;
            Location = location;
        }

        public SKTouchAction ActionType { get; }

        public SKPoint Location { get; }
    }

    public class SKCanvasView : View
    {
        public static readonly BindableProperty EnableTouchEventsProperty = BindableProperty.Create(nameof(EnableTouchEvents), typeof(bool),
            typeof(SKCanvasView), false);

        bool painting;

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public bool EnableTouchEvents
        {
            get { return (bool)GetValue(EnableTouchEventsProperty); }
            set { SetValue(EnableTouchEventsProperty, value); }
        }

        /// <summary>The size of the canvas in pixels: the view's size, or empty before it has one.</summary>
        public SKSize CanvasSize
        {
            get
            {
                SKSizeI size = PixelSize();
                return new SKSize(size.Width, size.Height);
            }
        }

        public void InvalidateSurface()
        {
            // A paint handler that invalidates again is already being drawn: the current paint shows its state.
            if (painting)
                return;

            SKSizeI size = PixelSize();
            if (size.Width <= 0 || size.Height <= 0)
                return;

            var info = new SKImageInfo(size.Width, size.Height, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
            using (SKSurface surface = SKSurface.Create(info))
            {
                if (surface == null)
                    return;
                painting = true;
                try
                {
                    OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
                }
                finally
                {
                    painting = false;
                }
                surface.Canvas.Flush();
            }
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            PaintSurface?.Invoke(this, e);
        }

        protected virtual void OnTouch(SKTouchEventArgs e)
        {
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }

        SKSizeI PixelSize()
        {
            double width = Width;
            double height = Height;
            if (width <= 0 || height <= 0 || double.IsNaN(width) || double.IsNaN(height))
                return SKSizeI.Empty;
            return new SKSizeI((int)Math.Ceiling(width), (int)Math.Ceiling(height));
        }
    }
}
