/*
 * Draws a beam body bitmap and a handle bitmap that swings about a vertical axis in perspective,
 * plus an up or down arrow that fills in as the swing advances. Progress holds the angle in
 * degrees, and each change to it makes OnCanvasViewPaintSurface redraw everything from Progress
 * and ActionDirection. Painting and animation run only while a renderer is attached. FireAnimation
 * first eases Progress to Sign(Progress) × 360 under the name "IsReturning"; if that is not
 * cancelled, StartCycleAnimation repeats 0 to 360 under "IsAnimating" while a direction is set.
 * Changing ActionDirection restarts this sequence, and losing the renderer unsubscribes painting
 * and aborts both animations.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Quavatia.Util;
using Quavatia.Styles;

namespace Quavatia.CustomControls
{
    class BendingBeamAnimation : SKCanvasView
    {
        /// <summary>
        /// Backing value for Progress in degrees. The animations move it between 0 and 360, and the
        /// paint handler turns it into both the handle's rotation and how far the arrow has filled.
        /// </summary>
        private float _Progress;
        /// <summary>
        /// Decoded once in the constructor from embedded resources. Its pixel size sets the drawing
        /// scale and the offset that centers both arrow paths.
        /// </summary>
        private SKBitmap BodyBitmap;
        private SKBitmap HandleBitmap;

        /// <summary>
        /// Up and Down choose which arrow is drawn and the sign of the handle rotation; None draws
        /// no arrow and stops StartCycleAnimation from looping.
        /// </summary>
        public enum Direction
        {
            Up = 0,
            Down,
            None
        }

        /// <summary>
        /// Arrow outline parsed from SVG path data in body-bitmap pixel coordinates. The
        /// constructor shifts it so it lines up with the body drawn centered on the origin.
        /// </summary>
        private readonly SKPath DownArrowPath = SKPath.ParseSvgPathData("M 1549.00,317.00 C 1547.56,315.31 1544.35,310.99 1542.68,310.03 1539.17,307.99 1535.97,309.97 1536.27,314.02 1536.56,317.98 1543.11,328.15 1545.40,332.00 1546.36,333.63 1548.32,337.26 1549.63,338.40 1552.57,340.94 1555.61,339.65 1557.68,336.85 1557.68,336.85 1568.19,319.00 1568.19,319.00 1569.34,316.96 1571.30,313.73 1570.35,311.31 1567.60,304.34 1558.87,314.86 1557.00,317.00 1557.00,317.00 1557.00,209.00 1557.00,209.00 1557.00,207.29 1557.13,203.79 1556.40,202.31 1555.15,199.76 1551.55,199.69 1550.02,201.60 1548.77,203.18 1549.00,207.02 1549.00,209.00 1549.00,209.00 1549.00,317.00 1549.00,317.00 Z");
        private readonly SKPath UpArrowPath = SKPath.ParseSvgPathData("M 1549.00, 89.00 C 1549.00, 89.00 1549.00, 198.00 1549.00, 198.00 1549.00, 199.98 1548.77, 203.82 1550.02, 205.40 1551.55, 207.31 1555.15, 207.24 1556.40, 204.69 1557.13, 203.21 1557.00, 199.71 1557.00, 198.00 1557.00, 198.00 1557.00, 89.00 1557.00, 89.00 1558.44, 90.69 1561.65, 95.01 1563.32, 95.97 1566.83, 98.01 1570.03, 96.03 1569.73, 91.98 1569.44, 88.02 1562.89, 77.85 1560.60, 74.00 1559.64, 72.37 1557.68, 68.74 1556.37, 67.60 1553.43, 65.06 1550.39, 66.35 1548.32, 69.15 1548.32, 69.15 1537.81, 87.00 1537.81, 87.00 1536.66, 89.04 1534.70, 92.27 1535.65, 94.69 1538.40, 101.66 1547.13, 91.14 1549.00, 89.00 Z");

        #region Constructors

        /// <summary>
        /// Both bitmaps must be decoded before the arrow offsets run, because those offsets read
        /// BodyBitmap's size.
        /// </summary>
        public BendingBeamAnimation()
        {
            string path_resource = "Quavatia.Resx.Images.BendingBeamBody.png";

            using (Stream stream = GetType().Assembly.GetManifestResourceStream(path_resource))
            {
                BodyBitmap = SKBitmap.Decode(stream);
            }

            path_resource = "Quavatia.Resx.Images.BendingBeamHandle.png";

            using (Stream stream = GetType().Assembly.GetManifestResourceStream(path_resource))
            {
                HandleBitmap = SKBitmap.Decode(stream);
            }

            // Integer halves of the body size. After this shift the arrows share the space in
            // which the body is drawn at (-W/2, -H/2), i.e. centered on the origin.
            DownArrowPath.Offset(-BodyBitmap.Width / 2, -BodyBitmap.Height / 2);
            UpArrowPath.Offset(-BodyBitmap.Width / 2, -BodyBitmap.Height / 2);
        }

        #endregion

        #region Methods

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // The Renderer property changes when a platform renderer is attached or detached, and
            // this is the only place painting and animation are switched on or off.
            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                var rendererResolver = DependencyService.Get<Util.IRendererResolver>();
                if (rendererResolver.HasRenderer(this))
                {
                    // Removing the handler before adding it keeps a single subscription when
                    // Renderer changes more than once while attached.
                    PaintSurface -= OnCanvasViewPaintSurface;
                    PaintSurface += OnCanvasViewPaintSurface;
                    FireAnimation();
                }
                else
                {
                    // Without a renderer there is nothing to paint, so the handler is dropped and
                    // both named animations stop updating Progress.
                    PaintSurface -= OnCanvasViewPaintSurface;
                    this.AbortAnimation("IsAnimating");
                    this.AbortAnimation("IsReturning");
                }
            }
        }

        /// <summary>
        ///     This event fires on drawing surface, is responsible for clean up canvas
        ///     and making all draw again.
        /// </summary>
        private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            SKImageInfo info = e.Info;
            SKSurface surface = e.Surface;
            SKCanvas canvas = surface.Canvas;

            using (SKPaint drawingPen = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                IsAntialias = true,
                StrokeWidth = 7,
                StrokeCap = SKStrokeCap.Round
            })
            using (SKPaint filledPen = new SKPaint
            {
                Color = Colors.Info.ToSKColor(),
                IsAntialias = true,
                Style = SKPaintStyle.StrokeAndFill,
                StrokeCap = SKStrokeCap.Butt,
                StrokeWidth = 4
            })
            {
                // Ratio of surface pixels to view units. For example, a 300 px surface on a view
                // 100 units wide gives 3.
                float scaleCanvas = (float)(info.Width / Width);

                canvas.Clear();

                float centerWidht = info.Width / 2;
                float centerHeight = info.Height / 2;

                // The origin moves to the surface center, so everything below is drawn around
                // (0,0).
                canvas.Translate(centerWidht, centerHeight);
                canvas.Scale(scaleCanvas);


                //Calculate the scale
                float scaleWidth = (float)(Width / BodyBitmap.Width);
                float scaleHeigth = (float)(Height / BodyBitmap.Height);

                // Fits the body inside the view while keeping its aspect ratio. A 100×200 view and
                // a 1000×1000 bitmap give 0.1 and 0.2, so 0.1 is used.
                float scaleDraw = Math.Min(scaleHeigth, scaleWidth);
                canvas.Scale(scaleDraw);
                // Saves the centered and scaled state so Restore can bring it back after the
                // handle's custom matrix, for the body and arrow drawn afterwards.
                canvas.Save();

                // Down negates the angle, so the handle swings the opposite way.
                float fRotate = ActionDirection == Direction.Down ? -Progress : Progress;

                // Chooses draw order. For 0 ≤ angle < 180 or angle < -180 the body is drawn after
                // the handle at the later check, so it covers the handle; otherwise it is drawn
                // here, under the handle.
                if ((fRotate >= 0 && fRotate >= 180) || (fRotate < 0 && fRotate >= -180))
                    canvas.DrawBitmap(BodyBitmap, new SKPoint(-BodyBitmap.Width / 2, -BodyBitmap.Height / 2), drawingPen);

                // Maps body-bitmap point (637, 0) to device coordinates. This is the pivot, so the
                // rotation is built in device space: move the pivot to the origin, rotate, then
                // move it back.
                SKPoint point = canvas.TotalMatrix.MapPoint(637, 0);
                var translateMidPath = SKMatrix.MakeTranslation(-point.X, -point.Y);
                var rotationMatrix = SKMatrix44.CreateIdentity();
                rotationMatrix.PostConcat(SKMatrix44.CreateRotationDegrees(0, 1, 0, fRotate));

                var transform = SKMatrix44.CreateIdentity();
                // A nonzero [3,2] entry makes depth feed into the w divisor. This gives the
                // rotation about the Y axis its perspective foreshortening.
                transform[3, 2] = -0.002f;

                rotationMatrix.PostConcat(transform);
                SKMatrix.PostConcat(ref translateMidPath, rotationMatrix.Matrix);
                SKMatrix.PostConcat(ref translateMidPath, SKMatrix.MakeTranslation(point.X, point.Y));

                // SetMatrix replaces the whole transform. The center translation and both scales
                // are then applied again, so the handle is placed in bitmap coordinates before the
                // pivot rotation acts in device space.
                canvas.SetMatrix(translateMidPath);
                canvas.Translate(centerWidht, centerHeight);
                canvas.Scale(scaleCanvas);
                canvas.Scale(scaleDraw);
                // The handle sits at a fixed offset from the body center, in body-bitmap pixels.
                canvas.DrawBitmap(HandleBitmap, new SKPoint(472, -160), drawingPen);
                canvas.Restore();

                if ((fRotate >= 0 && fRotate < 180) || (fRotate < 0 && fRotate < -180))
                    canvas.DrawBitmap(BodyBitmap, new SKPoint(-BodyBitmap.Width / 2, -BodyBitmap.Height / 2), drawingPen);

                if (ActionDirection == Direction.Up)
                {
                    using (SKPath arrowPath = new SKPath())
                    {
                        SKRect bounds = UpArrowPath.Bounds;
                        // The clip rectangle has zero height at Progress 0, so nothing is drawn.
                        // As Progress nears 360, its top edge moves up by up to 1.2 bounds heights
                        // while its bottom stays nearly fixed, revealing the arrow from below.
                        SKRect rectBounds = SKRect.Create(bounds.Left * 0.99f,
                                                          bounds.Top * 1.1f + (bounds.Height * 1.2f) * (1 - Progress / 360),
                                                          bounds.Width * 1.5f,
                                                          (bounds.Height * 1.3f) * Progress / 360);

                        arrowPath.AddRect(rectBounds);

                        canvas.ClipPath(arrowPath, SKClipOperation.Intersect);

                        // A vertical gradient over the arrow's own bounds, running from Accent at
                        // its top to SubtleAccent at its bottom.
                        filledPen.Shader = SKShader.CreateLinearGradient(
                            new SKPoint(bounds.MidX, bounds.Top),
                            new SKPoint(bounds.MidX, bounds.Bottom),
                            new SKColor[] { Colors.Accent.ToSKColor(), Colors.SubtleAccent.ToSKColor() },
                            new float[] { 0, 1 },
                            SKShaderTileMode.Clamp);

                        canvas.DrawPath(UpArrowPath, filledPen);
                    }
                }
                else if (ActionDirection == Direction.Down) 
                {
                    using (SKPath arrowPath = new SKPath())
                    {
                        SKRect bounds = DownArrowPath.Bounds;
                        // This rectangle keeps a fixed height of 1.3 bounds heights, and its top
                        // slides down in proportion to Progress.
                        SKRect rectBounds = SKRect.Create(bounds.Left * 0.99f,
                                                          bounds.Top * 1.1f + (bounds.Height * 1.3f) * Progress / 360,
                                                          bounds.Width * 1.5f,
                                                          (bounds.Height * 1.3f));

                        arrowPath.AddRect(rectBounds);

                        // Difference draws the arrow everywhere except inside the sliding
                        // rectangle, so the visible part grows from the top down as Progress
                        // rises.
                        canvas.ClipPath(arrowPath, SKClipOperation.Difference);

                        filledPen.Shader = SKShader.CreateLinearGradient(
                            new SKPoint(bounds.MidX, bounds.Top),
                            new SKPoint(bounds.MidX, bounds.Bottom),
                            new SKColor[] { Colors.AlraniaRedVeryLight.ToSKColor(), Colors.AlraniaRedLight.ToSKColor() },
                            new float[] { 0, 1 },
                            SKShaderTileMode.Clamp);
                        canvas.DrawPath(DownArrowPath, filledPen);
                    }
                }
            }
        }

        /// <summary>
        ///     This method generates the beam animation and start cycle.
        /// </summary>
        private void FireAnimation()
        {
            // The return eases from the current angle to 360 with the same sign. From 120 it
            // animates to 360; from 0 the target is Sign(0) × 360 = 0, so it stays at 0.
            double startValue = Progress;

            new Animation
            {
                {
                    // Takes 2 s at 16 ms frames. StartCycleAnimation runs only if "IsReturning"
                    // was not cancelled, for example by losing the renderer.
                    0, 1, new Animation(
                        v => Progress = (float)v,
                        startValue, System.Math.Sign(startValue) * 360,
                        Easing.CubicInOut)
                }
            }.Commit(this, "IsReturning", length: 2000, rate: 16, finished: (value, cancelled) => { if (!cancelled) StartCycleAnimation(); }, repeat: () => false);
        }

        /// <summary>
        ///     This method starts the repeating beam cycle while a direction is set.
        /// </summary>
        private void StartCycleAnimation()
        {
            // With Direction.None the handle is left wherever the return animation stopped.
            if (ActionDirection != Direction.None)
            {
                new Animation
                {
                    {
                        // Each 5 s pass eases 0 to 360 and repeats. The jump back from 360 to 0
                        // lands on the same visual angle.
                        0, 1, new Animation(
                            v => Progress = (float)v,
                            0, 360,
                            Easing.CubicInOut)
                    }
                }.Commit(this, "IsAnimating", length: 5000, rate: 16, repeat: () => true);
            }
        }

        public float Progress
        {
            get => _Progress;
            set
            {
                // Only a real change triggers a repaint and a notification. The notification
                // reaches OnPropertyChanged above, where only "Renderer" has any effect.
                if (value != _Progress)
                {
                    _Progress = value;
                    InvalidateSurface();
                    OnPropertyChanged(nameof(Progress));
                }
            }
        }

        public Direction ActionDirection
        {
            get { return (Direction)GetValue(ActionDirectionProperty); }
            set { SetValue(ActionDirectionProperty, value); }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Any change aborts the running cycle and calls FireAnimation, which brings Progress to
        /// its end angle and restarts the cycle unless the new value is None.
        /// </summary>
        public static readonly BindableProperty ActionDirectionProperty =
            BindableProperty.Create(
                nameof(ActionDirection),
                typeof(Direction),
                typeof(BendingBeamAnimation),
                Direction.None,
                BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    (bindable as BendingBeamAnimation).AbortAnimation("IsAnimating");
                    (bindable as BendingBeamAnimation).FireAnimation();
                });

        #endregion


    }
}
