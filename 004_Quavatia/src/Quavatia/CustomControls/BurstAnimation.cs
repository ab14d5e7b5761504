/*
 * Draws a looping chart animation on a SkiaSharp canvas: a fixed "physical" curve, then a sparse
 * sample path traced over it, then a dense sample path, each with fading points and legend
 * entries. Everything is driven by Progress, a 0 to 100 value that a repeating 15-second
 * Xamarin.Forms animation sets. Each change of Progress requests a redraw, and the paint handler
 * picks a stage from its value. The paths are built and the animation starts only once the view
 * has a renderer; when the renderer goes away, painting and the animation stop and the paths are
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quavatia.Behaviors;
using Quavatia.Styles;
using Quavatia.Util;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace Quavatia.CustomControls {
    /// <summary>
    /// Canvas view that owns three parsed paths and redraws them by stage whenever Progress
    /// changes; OnMeasure keeps the control at the real path's aspect ratio.
    /// </summary>
    class BurstAnimation : SKCanvasView, IElasticView {
        private float _Progress;

        /// <summary>
        /// Animation position from 0 to 100, written by each segment of FireAnimation; the paint
        /// handler maps it to a drawing stage.
        /// </summary>
        public float Progress {
            get => _Progress;
            set {
                // Skipping equal values avoids a redraw and a change notification when the
                // animation writes the same value twice.
                if (value != _Progress) {
                    _Progress = value;
                    InvalidateSurface();
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Resting opacity, out of 255, that faded curves and points settle at; the 35–50 and 75–90
        /// stages fade from 255 down to this value.
        /// </summary>
        int BackgroundAlpha = 155;

        /// <summary>
        /// Reference curve, parsed and rescaled whenever a renderer is attached; OnMeasure and the
        /// paint handler read its bounds.
        /// </summary>
        private SKPath RealPath;
        /// <summary>
        /// Sparse sample path; its distinct points are the dots shown in the normal-mode stages.
        /// </summary>
        private SKPath SlowSamplePath;
        /// <summary>
        /// Dense sample path; its distinct points are the dots shown in the burst stages.
        /// </summary>
        private SKPath FastSamplePath;

        public BurstAnimation() {
        }

        /// <summary>
        /// Builds or tears down the drawing state when the Renderer property changes; all other
        /// property changes only go to the base class.
        /// </summary>
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) {
            base.OnPropertyChanged(propertyName);
            // The resolver decides whether a native renderer now exists: with one, paths are built
            // and the animation starts; without one, everything is stopped and freed.
            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase)) {
                var resolver = DependencyService.Get<IRendererResolver>();
                if (resolver.HasRenderer(this)) {
                    (from bh in base.Behaviors where bh is ElasticViewBehavior select bh).ToList().ForEach(bh => base.Behaviors.Remove(bh));
                    // Existing ElasticViewBehavior instances are removed just above, so after
                    // repeated renderer changes the view still carries exactly one.
                    base.Behaviors.Add(new ElasticViewBehavior());
                    
                    // Paths from an earlier attach are disposed before new ones replace them, so
                    // native path memory is not held twice.
                    RealPath?.Dispose();
                    SlowSamplePath?.Dispose();
                    FastSamplePath?.Dispose();
                    //From SVG
                    PaintSurface -= OnCanvasViewPaintSurface;
                    RealPath = SKPath.ParseSvgPathData("M 145.00,373.00 C 139.80,362.05 130.68,363.19 124.00,372.00M 103.00,372.00 C 96.68,369.09 91.57,370.13 85.00,371.00M 30.00,371.00 C 36.51,374.78 55.77,371.07 63.00,371.00M 63.00,371.00 C 68.49,373.80 79.45,373.91 84.91,371.00M 103.03,372.00 C 109.02,376.73 118.47,378.08 124.00,372.00M 145.03,373.00 C 149.38,380.73 157.86,392.76 164.20,379.00   165.28,376.66 172.08,347.48 172.55,345.00M 457.00,378.00 C 457.00,378.00 460.00,387.00 460.00,387.00   460.00,387.00 462.88,387.25 462.88,387.25   462.88,387.25 465.06,383.56 465.06,383.56   465.06,383.56 467.00,379.00 467.00,379.00M 401.00,378.06 C 401.00,378.06 402.42,388.00 402.42,388.00   402.42,388.00 407.00,404.00 407.00,404.00   412.76,400.12 412.46,393.37 413.42,387.00   413.81,384.39 415.11,378.07 414.99,378.00M 401.00,378.00 C 401.00,378.00 399.17,361.00 399.17,361.00   399.17,361.00 395.17,318.00 395.17,318.00   395.17,318.00 392.83,287.00 392.83,287.00   392.83,287.00 387.28,236.00 387.28,236.00   387.28,236.00 381.25,175.00 381.25,175.00   378.64,159.33 377.59,143.16 372.74,128.00   371.35,123.64 369.72,112.71 363.00,114.66   355.50,116.83 352.12,132.82 344.00,135.61   336.83,138.08 333.22,125.59 323.00,125.26   315.80,125.04 310.76,131.53 305.00,131.58   299.07,131.63 291.71,124.45 283.00,126.39   276.31,127.88 271.97,134.82 267.00,134.35   260.70,133.74 255.74,123.30 251.82,119.02   249.79,116.81 247.29,114.26 244.02,114.79   235.94,116.11 232.77,134.47 226.82,136.83   222.74,138.45 219.89,132.99 218.71,130.00   218.71,130.00 211.32,109.00 211.32,109.00   210.49,106.82 208.85,102.22 206.66,101.17   201.74,98.82 200.08,111.22 199.58,114.00   199.58,114.00 193.05,163.00 193.05,163.00   193.05,163.00 191.04,177.00 191.04,177.00   191.04,177.00 191.04,185.00 191.04,185.00   191.04,185.00 188.83,207.00 188.83,207.00   188.83,207.00 185.17,237.00 185.17,237.00   185.17,237.00 183.83,257.00 183.83,257.00   183.83,257.00 178.72,302.00 178.72,302.00   178.72,302.00 172.57,345.00 172.57,345.00M 427.00,378.00 C 428.21,387.15 426.90,396.56 431.00,405.00   432.80,403.91 433.64,403.62 434.92,401.78   437.64,397.86 440.86,381.43 441.56,376.25M 427.00,378.00 C 426.98,369.82 425.53,361.77 423.00,354.00   423.00,354.00 421.00,354.00 421.00,354.00   417.47,360.49 415.34,370.60 415.00,378.00M 457.00,378.00 C 457.00,378.00 455.09,373.02 455.09,373.02   454.61,372.09 454.08,371.08 453.35,370.31   446.98,363.53 442.25,373.56 441.56,376.38M 478.00,379.00 C 474.50,372.78 469.00,369.25 467.00,379.00");
                    SlowSamplePath = SKPath.ParseSvgPathData("M 28.56,371.75 C 28.56,371.75 118.56,374.44 118.56,374.44 118.56,374.44 208.48,102.30 208.48,102.30 208.48,102.30 298.57,130.35 298.57,130.35 298.57,130.35 388.42,220.61 388.42,220.61 388.42,220.61 478.50,378.50 478.50,378.50");
                    FastSamplePath = SKPath.ParseSvgPathData("M 28.62,371.19 C 28.62,371.19 38.59,371.62 38.59,371.62 38.59,371.62 48.56,371.28 48.56,371.28 48.56,371.28 58.69,371.31 58.69,371.31 58.69,371.31 68.47,372.09 68.47,372.09 68.47,372.09 78.47,371.97 78.47,371.97 78.47,371.97 88.56,370.47 88.56,370.47 88.56,370.47 98.66,370.44 98.66,370.44 98.66,370.44 108.62,373.94 108.62,373.94 108.62,373.94 118.66,374.66 118.66,374.66 118.66,374.66 128.59,367.97 128.59,367.97 128.59,367.97 138.62,365.06 138.62,365.06 138.62,365.06 148.59,376.66 148.59,376.66 148.59,376.66 158.66,385.88 158.66,385.88 158.66,385.88 168.12,368.34 168.12,368.34 168.12,368.34 178.19,307.66 178.19,307.66 178.19,307.66 188.28,212.09 188.28,212.09 188.28,212.09 198.38,122.12 198.38,122.12 198.38,122.12 208.41,102.25 208.41,102.25 208.41,102.25 218.25,129.50 218.25,129.50 218.25,129.50 228.59,136.72 228.59,136.72 228.59,136.72 238.50,118.62 238.50,118.62 238.50,118.62 248.56,115.25 248.56,115.25 248.56,115.25 258.59,129.22 258.59,129.22 258.59,129.22 268.53,134.91 268.53,134.91 268.53,134.91 278.53,128.44 278.53,128.44 278.53,128.44 288.62,125.31 288.62,125.31 288.62,125.31 298.62,130.41 298.62,130.41 298.62,130.41 308.59,130.97 308.59,130.97 308.59,130.97 318.62,125.59 318.62,125.59 318.62,125.59 328.75,126.34 328.75,126.34 328.75,126.34 338.53,134.84 338.53,134.84 338.53,134.84 348.62,133.81 348.62,133.81 348.62,133.81 358.44,118.16 358.44,118.16 358.44,118.16 368.56,115.66 368.56,115.66 368.56,115.66 378.19,150.09 378.19,150.09 378.19,150.09 388.53,240.72 388.53,240.72 388.53,240.72 398.50,351.66 398.50,351.66 398.50,351.66 408.53,402.72 408.53,402.72 408.53,402.72 418.47,360.44 418.47,360.44 418.47,360.44 428.31,380.69 428.31,380.69 428.31,380.69 438.55,393.82 438.55,393.82 438.55,393.82 448.55,365.64 448.55,365.64 448.55,365.64 458.55,384.00 458.55,384.00 458.55,384.00 468.55,372.82 468.55,372.82 468.55,372.82 478.82,378.27 478.5,378.5"); 
                    // Rescaling happens before the handler is attached, so the first frame already
                    // sees paths whose largest side is 500 units.
                    ScaleImportedPathsForConsistenPaintSizes(new List<SKPath>() { RealPath, SlowSamplePath, FastSamplePath });
                    // The handler was detached before parsing, so this leaves exactly one
                    // subscription even when a renderer is assigned again.
                    PaintSurface += OnCanvasViewPaintSurface;
                    // Starts the repeating animation; from here on, each Progress change triggers
                    // a repaint.
                    FireAnimation();
                }
                else {
                    // Detaching the handler and aborting the animation before disposal keeps any
                    // later paint from touching disposed paths.
                    PaintSurface -= OnCanvasViewPaintSurface;
                    StopAnimation();
                    RealPath?.Dispose();
                    SlowSamplePath?.Dispose();
                    FastSamplePath?.Dispose();
                }
            }
        }

        /// <summary>
        /// Asks the layout system to call OnMeasure again, which recomputes the aspect-fit size.
        /// </summary>
        public void Rearrange() {
            InvalidateMeasure();
        }

        public void Resize() {
        }

        /// <summary>
        /// Returns a size with the real path's width-to-height ratio that fits the smaller
        /// constraint.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint) {
            //make sure it is in a ratio
            float ratio = RealPath.Bounds.Width / RealPath.Bounds.Height;
            // The narrower side limits the size: with a ratio of 2 and constraints of 300 by 600,
            // width wins and the request is 300 by 150; with 600 by 300 it is 600 by 300.
            if (widthConstraint < heightConstraint) {
                return new SizeRequest(new Size(widthConstraint, widthConstraint / ratio));
            }
            return new SizeRequest(new Size(heightConstraint * ratio, heightConstraint));
        }

        /// <summary>
        /// Renders one frame: it centres and fits the paths, draws the physical curve and legend,
        /// then draws the stage selected by Progress.
        /// </summary>
        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs e) {
            SKImageInfo info = e.Info;
            SKSurface surface = e.Surface;
            SKCanvas canvas = surface.Canvas;

            // All paints are rebuilt and disposed on every frame, so alpha and dash changes made
            // in one stage never carry into the next frame.
            using (var DefaultBurstBackgroundPaint = new SKPaint {
                Color = Color.White.ToSKColor().WithAlpha((Byte)BackgroundAlpha),
                IsAntialias = true,
                Style = SKPaintStyle.StrokeAndFill,
                StrokeCap = SKStrokeCap.Round,
                ImageFilter = SKImageFilter.CreateBlur(15, 15),
            }) {
                using (var DefaultNormalModePaint = new SKPaint {
                    Color = Colors.Accent.ToSKColor(),
                    IsAntialias = true,
                    Style = SKPaintStyle.Stroke,
                    StrokeCap = SKStrokeCap.Round,
                    StrokeWidth = 6,
                }) {
                    using (var DefaultBurstModePaint = new SKPaint {
                        Color = Color.GreenYellow.ToSKColor(),
                        IsAntialias = true,
                        Style = SKPaintStyle.Stroke,
                        StrokeCap = SKStrokeCap.Round,
                        StrokeWidth = 6,
                    }) {
                        using (var DefaultRealCurvePaint = new SKPaint {
                            Color = Colors.Info.ToSKColor(),
                            IsAntialias = true,
                            Style = SKPaintStyle.Stroke,
                            StrokeCap = SKStrokeCap.Round,
                            StrokeWidth = 7,
                            ImageFilter = SKImageFilter.CreateDropShadow(3, 3, 5, 5, Color.Black.ToSKColor()),
                        }) {
                            using (var DefaultRealPointsPaint = new SKPaint {
                                Color = Colors.Error.ToSKColor(),
                                IsAntialias = true,
                                Style = SKPaintStyle.Fill,
                                StrokeCap = SKStrokeCap.Round,
                                StrokeWidth = 6,

                            }) {
                                using (var DefaultLegendTextPaint = new SKPaint {
                                    Color = Color.Black.ToSKColor(),
                                    TextSize = 20,
                                    SubpixelText = true,
                                    FakeBoldText = true,
                                    IsAntialias = true,
                                }) {
                                    using (var pointPaint = new SKPaint {
                                        Color = Colors.Info.ToSKColor(),
                                        IsAntialias = true,
                                        Style = SKPaintStyle.Fill,
                                        StrokeCap = SKStrokeCap.Round,
                                        StrokeWidth = 15
                                    }) {
                                        // The measures give the total length of each sample path,
                                        // used to size dash patterns so a single dash can cover
                                        // the whole path.
                                        using (var SlowPathMeasure = new SKPathMeasure(SlowSamplePath, false)) {
                                            using (var FastPathMeasure = new SKPathMeasure(FastSamplePath, false)) {
                                                // Converts view units to surface pixels: a 300-unit
                                                // view rendered 900 pixels wide gives 3.
                                                var scale1 = (float)(info.Width / this.Width);

                                                // Clearing first removes the previous frame, since
                                                // every stage redraws the full picture.
                                                canvas.Clear();

                                                // Integer division happens before the cast, so an
                                                // odd width of 901 pixels puts the origin at 450.
                                                var w = (float)(info.Width / 2);
                                                var h = (float)(info.Height / 2);
                                                canvas.Translate(w, h);
                                                canvas.Scale(scale1);
                                                canvas.Save();

                                                var bounds = this.RealPath.Bounds;

                                                // Fits the real path into the shorter side of the
                                                // view with a margin of one part in 1.1. In a 300 by
                                                // 400 view, bounds of 500 by 250 give 0.545 and
                                                // 1.09, and the smaller value keeps the width at
                                                // about 273 units.
                                                var XScale = Math.Min(Width, Height) / 1.1f / bounds.Width;
                                                var YScale = Math.Min(Width, Height) / 1.1f / bounds.Height;

                                                // The offsets centre all three paths on the real
                                                // path's midpoint. After the first frame that
                                                // midpoint is already at the origin, so later frames
                                                // shift by about zero.
                                                RealPath.Offset(-bounds.MidX, -bounds.MidY);
                                                SlowSamplePath.Offset(-bounds.MidX, -bounds.MidY);
                                                FastSamplePath.Offset(-bounds.MidX, -bounds.MidY);
                                                canvas.Scale((float)Math.Min(YScale, XScale));

                                                // Distinct drops repeated coordinates, such as
                                                // control points that sit on an endpoint, so each
                                                // sample position is drawn and measured once.
                                                var SlowSample = SlowSamplePath.Points.Distinct().ToArray();
                                                var FastSample = FastSamplePath.Points.Distinct().ToArray();

                                                //Draw real curve + legend
                                                float TextSize = DefaultLegendTextPaint.TextSize;
                                                // The legend is anchored at the top-left of the real
                                                // path's bounds, with text one text size to the
                                                // right and half a text size down.
                                                var legendStartingPoint = new SKPoint(bounds.Left, bounds.Top);
                                                var textPoint = new SKPoint(legendStartingPoint.X + TextSize, legendStartingPoint.Y + (TextSize / 2));
                                                // Half the dot's stroke width and a quarter text
                                                // size move the dot so it lines up beside the text
                                                // baseline.
                                                legendStartingPoint.Offset(pointPaint.StrokeWidth / 2, TextSize / 4);
                                                canvas.DrawPath(RealPath, DefaultRealCurvePaint);
                                                canvas.DrawPoint(legendStartingPoint, pointPaint);
                                                canvas.DrawText("Physical curve", textPoint, DefaultLegendTextPaint);
                                                // Rows for stages already passed are drawn at full
                                                // opacity, 40 units (two text sizes) below each
                                                // other; the stage branches below add the fading
                                                // version while a row is appearing.
                                                if (Progress > 30) {
                                                    legendStartingPoint.Offset(0, 2 * TextSize);
                                                    pointPaint.Color = DefaultNormalModePaint.Color;
                                                    textPoint.Offset(0, 2 * TextSize);
                                                    canvas.DrawPoint(legendStartingPoint, pointPaint);
                                                    canvas.DrawText("Normal Mode", textPoint, DefaultLegendTextPaint);
                                                }
                                                if (Progress > 70) {
                                                    legendStartingPoint.Offset(0, 2 * TextSize);
                                                    pointPaint.Color = DefaultBurstModePaint.Color;
                                                    textPoint.Offset(0, 2 * TextSize);
                                                    canvas.DrawPoint(legendStartingPoint, pointPaint);
                                                    canvas.DrawText("Burst Mode", textPoint, DefaultLegendTextPaint);
                                                }

                                                // Stages by Progress: 10–30 traces the sparse path,
                                                // 30–35 fades in its points, 35–50 dims them, 50–70
                                                // traces the dense path, 70–75 fades in its points,
                                                // 75–90 dims them, and 90–100 holds.
                                                if (Progress <= 10) {
                                                    //Nothing happens in first 10%
                                                }
                                                else if (Progress <= 30) {
                                                    //Draw slow samples step by step
                                                    var step = 20.0f / SlowSample.Length;
                                                    var l = 0.0f;
                                                    // Each sample point takes up 20/Length of progress.
                                                    // With 6 points the step is about 3.33, so at 20 the
                                                    // loop sums the first 2 segments. At 30 the bound is
                                                    // Length−1, so i+1 never passes the last index.
                                                    for (int i = 0; i < Math.Round((Progress - 10) / step) - 1; i++) {
                                                        l += SKPoint.Distance(SlowSample[i + 1], SlowSample[i]);
                                                    }
                                                    // A dash of length l followed by a gap three times
                                                    // the path length shows only the first l units. The
                                                    // chord sum matches the drawn length where the
                                                    // segments are straight.
                                                    DefaultNormalModePaint.PathEffect = SKPathEffect.CreateDash(new float[] { l, SlowPathMeasure.Length * 3 }, 0);
                                                    canvas.DrawPath(SlowSamplePath, DefaultNormalModePaint);
                                                    //Animate legend
                                                    legendStartingPoint.Offset(0, 2 * TextSize);
                                                    // Fades the legend dot in over 10–30: at 20 the
                                                    // alpha is 127.5, which Convert.ToByte rounds to
                                                    // 128.
                                                    pointPaint.Color = DefaultNormalModePaint.Color.WithAlpha(Convert.ToByte((255 * (Progress - 10) / 20)));
                                                    textPoint.Offset(0, 2 * TextSize);
                                                    // The text alpha changes only after "Physical curve"
                                                    // has been drawn, so only the "Normal Mode" row
                                                    // fades.
                                                    DefaultLegendTextPaint.Color = DefaultLegendTextPaint.Color.WithAlpha(Convert.ToByte((255 * (Progress - 10) / 20)));
                                                    canvas.DrawPoint(legendStartingPoint, pointPaint);
                                                    canvas.DrawText("Normal Mode", textPoint, DefaultLegendTextPaint);
                                                }
                                                else if (Progress <= 35) {
                                                    // The paint is new for this frame and has no dash
                                                    // effect, so the whole sparse path is drawn.
                                                    canvas.DrawPath(SlowSamplePath, DefaultNormalModePaint);
                                                    // The points fade in over five units of progress: at
                                                    // 32.5 the alpha is 128, and at 35 it is 255.
                                                    DefaultRealPointsPaint.Color = DefaultRealPointsPaint.Color.WithAlpha(Convert.ToByte((255 * (Progress - 30) / 5)));
                                                    foreach (var point in SlowSample) {
                                                        canvas.DrawPoint(point, DefaultRealPointsPaint);
                                                    }
                                                }
                                                else if (Progress <= 50) {
                                                    // Interpolates the alpha from 255 at 35 down to
                                                    // BackgroundAlpha at 50: at 42.5 it is 100 × 7.5/15
                                                    // + 155 = 205.
                                                    DefaultNormalModePaint.Color = DefaultNormalModePaint.Color.WithAlpha(Convert.ToByte(((255 - BackgroundAlpha) * (50 - Progress) / 15) + BackgroundAlpha));
                                                    DefaultRealPointsPaint.Color = DefaultRealPointsPaint.Color.WithAlpha(Convert.ToByte(((255 - BackgroundAlpha) * (50 - Progress) / 15) + BackgroundAlpha));
                                                    canvas.DrawPath(SlowSamplePath, DefaultNormalModePaint);
                                                    foreach (var point in SlowSample) {
                                                        canvas.DrawPoint(point, DefaultRealPointsPaint);
                                                    }
                                                }
                                                else if (Progress <= 70) {
                                                    // The sparse path and its points stay at resting
                                                    // opacity while the dense path is traced over them.
                                                    DefaultRealPointsPaint.Color = DefaultRealPointsPaint.Color.WithAlpha(Convert.ToByte(BackgroundAlpha));
                                                    DefaultNormalModePaint.Color = DefaultNormalModePaint.Color.WithAlpha(Convert.ToByte(BackgroundAlpha));
                                                    canvas.DrawPath(SlowSamplePath, DefaultNormalModePaint);
                                                    foreach (var point in SlowSample) {
                                                        canvas.DrawPoint(point, DefaultRealPointsPaint);
                                                    }
                                                    //Burst Sample animation
                                                    DefaultBurstModePaint.PathEffect = SKPathEffect.CreateDash(new float[] { (Progress - 50) * FastPathMeasure.Length / 20, FastPathMeasure.Length * 3 }, 0);
                                                    // The dash set just above grows linearly from 0 at
                                                    // 50 to the full dense-path length at 70; the
                                                    // CubicOut easing on this segment makes the trace
                                                    // start fast and slow down.
                                                    canvas.DrawPath(FastSamplePath, DefaultBurstModePaint);
                                                    //Animate legend
                                                    legendStartingPoint.Offset(0, 2 * TextSize);
                                                    // The "Burst Mode" legend row fades in over the same
                                                    // 50–70 span, using the same formula as the
                                                    // normal-mode row.
                                                    pointPaint.Color = DefaultBurstModePaint.Color.WithAlpha(Convert.ToByte((255 * (Progress - 50) / 20)));
                                                    textPoint.Offset(0, 2 * TextSize);
                                                    DefaultLegendTextPaint.Color = DefaultLegendTextPaint.Color.WithAlpha(Convert.ToByte((255 * (Progress - 50) / 20)));
                                                    canvas.DrawPoint(legendStartingPoint, pointPaint);
                                                    canvas.DrawText("Burst Mode", textPoint, DefaultLegendTextPaint);
                                                }
                                                else if (Progress <= 75) {
                                                    // From here on only the dense path's points are
                                                    // drawn; the sparse points drop out.
                                                    DefaultNormalModePaint.Color = DefaultNormalModePaint.Color.WithAlpha(Convert.ToByte(BackgroundAlpha));
                                                    canvas.DrawPath(SlowSamplePath, DefaultNormalModePaint);
                                                    canvas.DrawPath(FastSamplePath, DefaultBurstModePaint);
                                                    // The dense points fade in from 0 at 70 to 255 at
                                                    // 75.
                                                    DefaultRealPointsPaint.Color = DefaultRealPointsPaint.Color.WithAlpha(Convert.ToByte(255 * (Progress - 70) / 5));
                                                    foreach (var point in FastSample) {
                                                        canvas.DrawPoint(point, DefaultRealPointsPaint);
                                                    }
                                                }
                                                else if (Progress <= 90) {
                                                    DefaultNormalModePaint.Color = DefaultNormalModePaint.Color.WithAlpha(Convert.ToByte(BackgroundAlpha));
                                                    canvas.DrawPath(SlowSamplePath, DefaultNormalModePaint);
                                                    // The dense path and its points fade from 255 at 75
                                                    // to BackgroundAlpha at 90, with the same formula as
                                                    // the 35–50 stage.
                                                    DefaultBurstModePaint.Color = DefaultBurstModePaint.Color.WithAlpha(Convert.ToByte(((255 - BackgroundAlpha) * (90 - Progress) / 15) + BackgroundAlpha));
                                                    canvas.DrawPath(FastSamplePath, DefaultBurstModePaint);
                                                    DefaultRealPointsPaint.Color = DefaultRealPointsPaint.Color.WithAlpha(Convert.ToByte(((255 - BackgroundAlpha) * (90 - Progress) / 15) + BackgroundAlpha));
                                                    foreach (var point in FastSample) {
                                                        canvas.DrawPoint(point, DefaultRealPointsPaint);
                                                    }
                                                }
                                                else if (Progress <= 100) {
                                                    // The final stage holds every curve and the dense
                                                    // points at resting opacity until the animation
                                                    // repeats.
                                                    DefaultRealPointsPaint.Color = DefaultRealPointsPaint.Color.WithAlpha(Convert.ToByte(BackgroundAlpha));
                                                    DefaultNormalModePaint.Color = DefaultNormalModePaint.Color.WithAlpha(Convert.ToByte(BackgroundAlpha));
                                                    canvas.DrawPath(SlowSamplePath, DefaultNormalModePaint);
                                                    DefaultBurstModePaint.Color = DefaultBurstModePaint.Color.WithAlpha(Convert.ToByte(BackgroundAlpha));
                                                    canvas.DrawPath(FastSamplePath, DefaultBurstModePaint);
                                                    foreach (var point in FastSample) {
                                                        canvas.DrawPoint(point, DefaultRealPointsPaint);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chains eight linear child animations that map time fractions onto Progress. Each child's
        /// time span equals its progress range divided by 100, so the 10–30 stage lasts 3 of the 15
        /// seconds.
        /// </summary>
        void FireAnimation() {
            var animation = new Animation();
            animation.Add(0.0, 0.1, new Animation(v => Progress = (float)v, start: 0, end: 10));
            animation.Add(0.1, 0.3, new Animation(v => Progress = (float)v, start: 10, end: 30));
            animation.Add(0.3, 0.35, new Animation(v => Progress = (float)v, start: 30, end: 35));
            animation.Add(0.35, 0.5, new Animation(v => Progress = (float)v, start: 35, end: 50));
            // Only this segment is eased, so Progress, and with it the dense-path trace, moves
            // quickly at first within its 3-second window.
            animation.Add(0.5, 0.7, new Animation(v => Progress = (float)v, start: 50, end: 70, easing: Easing.CubicOut));
            animation.Add(0.7, 0.75, new Animation(v => Progress = (float)v, start: 70, end: 75));
            animation.Add(0.75, 0.9, new Animation(v => Progress = (float)v, start: 75, end: 90));
            animation.Add(0.9, 1.0, new Animation(v => Progress = (float)v, start: 90, end: 100));

            // Repeating forever restarts the cycle every 15 seconds; the name is the handle that
            // StopAnimation uses to abort it.
            animation.Commit(this, "BurstAnimation", length: 15000, repeat: () => true);
        }

        /// <summary>
        /// Aborts the animation committed under the same name, so Progress stops changing.
        /// </summary>
        void StopAnimation() {
            this.AbortAnimation("BurstAnimation");
        }

        //Set boundaries to 500*500
        void ScaleImportedPathsForConsistenPaintSizes(List<SKPath> paths) {
            // Each path is scaled by its own factor, so the three stay aligned only while their
            // largest dimensions are equal.
            foreach (var path in paths) {
                var bounds = path.Bounds;
                var maxDim = Math.Max(bounds.Width, bounds.Height);
                // A uniform scale about the origin keeps the shape's proportions: a path 250 wide
                // and 100 tall is scaled by 2 to become 500 by 200, and the paint handler later
                // centres it.
                path.Transform(SKMatrix.CreateScale(500.0f / maxDim, 500.0f / maxDim));
            }
        }
    }
}
