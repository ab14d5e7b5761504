/*
 * A SkiaSharp canvas that draws an angle as an arc from the three o'clock direction with an
 * arrowhead at its end. When ShowAngleText is set, it also draws the text "ϴ = value" along an
 * outer arc. Painting is hooked to PaintSurface only while the view has a parent. Only an Angle
 * change forces a redraw; Radius, Color and ShowAngleText are read at paint time. Drawing uses
 * view units with the origin at the canvas centre, scaled to pixels.
 */
using System;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Quavatia.Styles;

namespace Quavatia.CustomControls
{
    class DynamicAngle : SKCanvasView
    {
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent != null)
            {
                // Removing first prevents a double subscription when the view is reparented.
                PaintSurface -= OnCanvasViewPaintSurface;
                PaintSurface += OnCanvasViewPaintSurface;
            }
            else
                PaintSurface -= OnCanvasViewPaintSurface;
        }

        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var info = e.Info;
            var surface = e.Surface;
            var canvas = surface.Canvas;

            // Pixels per view unit, e.g. 300 px for Width 100 gives 3.
            float canvasScale = (float)(info.Width / Width);

            canvas.Clear();
            var centerX = info.Width / 2;
            var centerY = info.Height / 2;

            canvas.Save();
            canvas.Translate(centerX, centerY);


            canvas.Scale(canvasScale);
            // Stroke thickness scales with the radius: Radius 50 gives 2, so the arc bounds span
            // ±50.5.
            var thickness = 0.04f * Radius;

            var circleBounds = new SKRect(-(Radius + thickness / 4), -(Radius + thickness / 4), (Radius + thickness / 4), (Radius + thickness / 4));

            // Three line segments taken as pairs for DrawPoints: two slanted sides meeting at the
            // arc's start point on the right edge, plus a short crossbar of width 1.2 times the
            // thickness. They are built for 0° and rotated later.
            SKPoint[] pts = new SKPoint[]
            {
                new SKPoint (circleBounds.Right            , circleBounds.MidY),
                new SKPoint (circleBounds.Right + thickness, circleBounds.MidY + 2 * thickness),
                new SKPoint (circleBounds.Right - thickness, circleBounds.MidY + 2 * thickness),
                new SKPoint (circleBounds.Right            , circleBounds.MidY),
                new SKPoint (circleBounds.Right - 0.6F * thickness    , circleBounds.MidY),
                new SKPoint (circleBounds.Right + 0.6F * thickness    , circleBounds.MidY),
            };

            using var circleBorderPaint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = Color.ToSKColor(),
                IsAntialias = true,
                StrokeWidth = thickness / 1.5F,
                StrokeCap = SKStrokeCap.Round,
            };

            using var arcArrowPaint = new SKPaint
            {
                Style = SKPaintStyle.StrokeAndFill,
                Color = Color.ToSKColor(),
                IsAntialias = true,
                StrokeWidth = thickness / 1.5F,
                StrokeCap = SKStrokeCap.Round,
            };

            using var angleTextPaint = new SKPaint();

            using var textPath = new SKPath();

            lock (this)
            {
                // "--" is drawn as 0 so no arc appears; other strings go through Convert.ToSingle
                // with the current culture.
                var angle = Angle == "--" ? 0F : Convert.ToSingle(Angle);

                if (angle != 0f)
                {
                    // Short tick from the circle's edge inward to 92% of its x extent, marking the
                    // zero direction.
                    canvas.DrawLine(circleBounds.Right, circleBounds.MidY, circleBounds.Right * 0.92F, circleBounds.MidY, circleBorderPaint);
                    // A negative sweep runs counterclockwise on screen, so 45 draws an arc up
                    // toward half past one.
                    canvas.DrawArc(circleBounds, 0, -angle, false, circleBorderPaint);

                    // The arrowhead turns by the same angle around the centre, which is the origin
                    // because the bounds are symmetric.
                    pts = RotateSetOfPoints(pts, -angle, new SKPoint(circleBounds.MidX, circleBounds.MidY));

                    canvas.DrawPoints(SKPointMode.Lines, pts, arcArrowPaint);
                }

                if (ShowAngleText)
                {
                    var circleOuter = new SKRect(-(Radius * 1.1F + thickness / 4), -(Radius * 1.1F + thickness / 4), (Radius * 1.1F + thickness / 4), (Radius * 1.1F + thickness / 4));

                    // The arc starts at -75° and spans 60°, so the text follows the upper right,
                    // outside the circle at 110% of the radius.
                    textPath.AddArc(circleOuter, -75, 60);

                    angleTextPaint.TextAlign = SKTextAlign.Center;
                    angleTextPaint.TextSize = 100;
                    angleTextPaint.IsAntialias = true;
                    var textWidth = angleTextPaint.MeasureText("ϴ =   1");

                    // Rescales from the width of a reference string at size 100 so that it spans
                    // about 0.794 times the radius, e.g. width 300 and Radius 50 give size ≈13.2.
                    angleTextPaint.TextSize *= 0.6908F * Radius * 1.15F / textWidth;

                    angleTextPaint.Color = Color.ToSKColor();
                    // The placeholder is shown literally; a number is rounded to whole degrees.
                    canvas.DrawTextOnPath("ϴ = " + (Angle == "--" ? Angle : angle.ToString("F0")), textPath, 0, 0, angleTextPaint);
                }
            }
        }

        /// <summary>
        /// Rotates each point by angle degrees around center with the standard 2D rotation and
        /// returns a new array; the input entries are left shifted by minus center.
        /// </summary>
        SKPoint[] RotateSetOfPoints(SKPoint[] points, double angle, SKPoint center)
        {
            var angleRad = angle * Math.PI / 180;
            var rotated = new SKPoint[points.Length];

            for (int i = 0; i < points.Length; i++)
            {
                points[i] -= center;

                rotated[i] = new SKPoint((float)(points[i].X * Math.Cos(angleRad) - points[i].Y * Math.Sin(angleRad)),
                    (float)(points[i].X * Math.Sin(angleRad) + points[i].Y * Math.Cos(angleRad)));

                rotated[i] += center;
            }

            return rotated;
        }

        /// <summary>
        /// Defaults to 0, which gives zero thickness and a degenerate circle.
        /// </summary>
        public static readonly BindableProperty RadiusProperty =
        BindableProperty.Create(nameof(Radius), typeof(float), typeof(DynamicAngle));

        public float Radius
        {
            get => (float)GetValue(RadiusProperty);
            set => SetValue(RadiusProperty, value);
        }

        public static readonly BindableProperty AngleProperty =
        BindableProperty.Create(nameof(Angle), typeof(string), typeof(DynamicAngle),
            propertyChanged: AngleChanged);

        /// <summary>
        /// Only Angle triggers a redraw on change.
        /// </summary>
        static void AngleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as DynamicAngle).InvalidateSurface();
        }

        public string Angle
        {
            get => (string)GetValue(AngleProperty);
            set => SetValue(AngleProperty, value);
        }


        public static readonly BindableProperty ColorProperty =
        BindableProperty.Create(nameof(Color), typeof(Color), typeof(DynamicAngle), Colors.Info);

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        /// <summary>
        /// Plain property: changing it does not repaint.
        /// </summary>
        public bool ShowAngleText { get; set; } = false;
    }
}
