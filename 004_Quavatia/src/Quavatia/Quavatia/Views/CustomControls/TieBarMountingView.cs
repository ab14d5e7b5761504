/*
 * Draws a ring of sensor pictures around a shaded circle on a SkiaSharp canvas and runs a sensor's
 * command when its picture is tapped. Each item of ItemsSource is turned into a
 * MountingSensorModel through ItemTemplate and kept in Sensors, with ViewDict mapping the item
 * back to its model. OnPaintSurface places each sensor by its Angle, draws its highlight and
 * label, and stores its hit area in sensor.Location. OnTouch later tests presses against those
 * stored areas, so hit-testing reflects the last paint. Size comes from Radius, which
 * OnSizeAllocated derives from the allocated space or from RadiusRequest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

using SkiaSharp;
using SkiaSharp.Extended.Svg;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using static System.Math;

namespace Quavatia.CustomControls
{
    public class TieBarMountingView : SKCanvasView
    {
        /// <summary>
        /// One SVG shared by every instance; each constructor reloads it, and painting reads its
        /// Picture and CullRect.
        /// </summary>
        static readonly SKSvg SensorSVG;
        static readonly SKPath OuterEdgePath;
        static readonly SKPath SLogoPath;
        static readonly SKPath InnerEdgePath;

        /// <summary>
        /// The three outline paths are parsed once in the picture's own coordinate space. Painting
        /// shifts them temporarily, so every shift must be undone before the next sensor or
        /// instance uses them.
        /// </summary>
        static TieBarMountingView()
        {
            SensorSVG = new SKSvg();

            OuterEdgePath = SKPath.ParseSvgPathData("M 164.00,27.00 C 164.00,27.00 108.00,27.00 108.00,27.00 103.80,27.01 100.39,26.68 97.31,30.15 94.69,33.10 95.01,36.34 95.00,40.00 94.98,49.98 91.87,63.74 106.00,64.00 106.00,64.00 141.00,64.00 141.00,64.00 141.00,64.00 141.00,132.00 141.00,132.00 141.00,132.00 132.00,132.00 132.00,132.00 132.41,135.57 132.92,138.05 136.11,140.26 140.32,143.19 158.11,142.00 164.00,142.00 164.00,142.00 164.00,149.00 164.00,149.00 156.91,149.16 146.25,150.97 140.00,154.33 132.81,158.19 133.90,161.04 130.73,162.98 128.71,164.21 125.33,164.00 123.00,164.00 123.00,164.00 32.00,164.00 32.00,164.00 29.46,164.01 25.52,163.68 23.60,165.60 21.96,167.23 22.04,169.86 22.00,172.00 22.00,172.00 22.00,192.00 22.00,192.00 22.00,192.00 22.00,285.00 22.00,285.00 22.00,285.00 22.00,682.00 22.00,682.00 22.00,682.00 352.00,682.00 352.00,682.00 352.00,682.00 352.00,54.00 352.00,54.00 351.98,43.08 349.06,40.06 338.00,40.00 338.00,40.00 279.00,40.00 279.00,40.00 278.99,30.69 278.51,27.07 268.00,27.00 268.00,27.00 210.00,27.00 210.00,27.00 210.00,22.30 211.08,12.70 207.69,9.31 205.45,7.08 202.93,7.06 200.00,7.00 200.00,7.00 176.00,7.00 176.00,7.00 172.57,7.01 168.96,6.67 166.31,9.31 162.92,12.70 164.00,22.30 164.00,27.00 Z");
            SLogoPath = SKPath.ParseSvgPathData("M158.378 460.580 C 127.762 463.134,114.768 472.382,104.512 498.919 C 98.477 514.534,88.259 557.451,86.495 574.595 C 85.883 580.541,84.923 589.297,84.362 594.054 C 83.778 599.002,83.735 604.553,84.262 607.027 C 84.769 609.405,85.543 612.963,85.984 614.933 C 87.215 620.445,95.633 627.095,104.591 629.633 C 111.149 631.492,116.681 631.747,158.930 632.138 C 216.870 632.673,213.432 631.378,209.581 651.216 C 206.540 666.884,211.445 665.946,132.597 665.946 L 66.168 665.946 62.833 680.270 C 60.998 688.149,58.590 698.851,57.482 704.054 L 55.466 713.514 150.706 713.479 C 256.496 713.441,262.012 713.163,274.733 707.215 C 290.440 699.871,304.041 678.577,308.165 654.872 C 308.655 652.051,310.241 645.240,311.688 639.737 C 332.257 561.498,330.656 548.498,299.459 540.416 C 296.273 539.590,278.310 538.991,247.385 538.679 C 191.093 538.111,195.778 539.489,197.750 524.079 C 200.315 504.031,194.305 505.515,275.569 504.865 L 343.127 504.324 346.056 491.892 C 347.667 485.054,349.827 475.568,350.856 470.811 C 351.885 466.054,352.956 461.554,353.236 460.811 C 353.812 459.281,176.464 459.070,158.378 460.580 ");
            InnerEdgePath = SKPath.ParseSvgPathData("M 66.00,330.11 C 59.76,331.59 54.66,332.82 49.00,335.90 32.58,344.84 23.09,361.47 23.00,380.00 23.00,380.00 23.00,398.00 23.00,398.00 23.00,398.00 23.00,437.00 23.00,437.00 23.00,437.00 23.00,766.00 23.00,766.00 23.05,795.51 44.49,816.95 74.00,817.00 74.00,817.00 326.00,817.00 326.00,817.00 332.46,816.99 337.85,816.29 344.00,814.14 348.62,812.51 351.99,810.79 356.00,807.96 369.55,798.39 376.92,783.46 377.00,767.00 377.00,767.00 377.00,751.00 377.00,751.00 377.00,751.00 377.00,717.00 377.00,717.00 377.00,717.00 377.00,381.00 377.00,381.00 376.95,351.49 355.51,330.05 326.00,330.11 326.00,330.11 154.00,330.11 154.00,330.11 154.00,330.11 97.00,330.11 97.00,330.11 97.00,330.11 66.00,330.11 66.00,330.11 Z");
        }

        /// <summary>
        /// Draw and hit-test order; on overlapping areas, the earlier sensor wins the touch.
        /// </summary>
        private readonly IList<MountingSensorModel> Sensors = new List<MountingSensorModel>();
        /// <summary>
        /// Keyed by the source item under its default equality, so the same item cannot be added
        /// twice: Dictionary.Add throws ArgumentException on a duplicate.
        /// </summary>
        private Dictionary<object, MountingSensorModel> ViewDict { get; } = new Dictionary<object, MountingSensorModel>();

        public TieBarMountingView()
        {
            // Loads the embedded resource into the shared static SKSvg, replacing the picture for
            // all instances.
            SensorSVG.Load(GetType().Assembly.GetManifestResourceStream("Quavatia.Resx.QE2.svg"));
        }

        /// <summary>
        /// Has the PropertyChangedEventHandler signature, so it can be attached to a sender's
        /// PropertyChanged; any change repaints.
        /// </summary>
        void UpdateView(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            => InvalidateSurface();

        /// <summary>
        /// Handles only Pressed. Moves and releases fall through to the base handling.
        /// </summary>
        protected override void OnTouch(SKTouchEventArgs e)
        {
            base.OnTouch(e);

            if (e.ActionType == SKTouchAction.Pressed)
            {
                // Pixels per device-independent unit, e.g. a 740-pixel canvas in a 370-unit view
                // gives 2. Dividing the touch point by this puts it in the same units as
                // sensor.Location.
                float scale = (float)(CanvasSize.Width / Width);

                // Takes the first sensor whose stored path contains the point. Paths are written
                // during paint, so a press before any paint tests stale or unset areas.
                var sensor = Sensors.FirstOrDefault(s => s.Location.Contains(e.Location.X / scale, e.Location.Y / scale));

                if (sensor != null) sensor.OnTouchCommand?.Execute(sensor.OnTouchCommandParameter);
            }
        }

        /// <summary>
        /// The canvas is centred and then scaled twice: first to device-independent units, then to
        /// the sensor picture's units. After that, each sensor is rotated into place, drawn, and
        /// rotated back before its label is drawn.
        /// </summary>
        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            SKImageInfo info = e.Info;
            SKSurface surface = e.Surface;
            SKCanvas canvas = surface.Canvas;
            // Same ratio as the touch scale: pixels per device-independent unit.
            float pixelScale = (float)(info.Width / Width);

            canvas.Clear();

            float x = info.Width / 2;
            float y = info.Height / 2;

            canvas.Save();

            // Moves the origin to the canvas centre in pixels. The following Scale then makes
            // every later length, including Radius, device-independent.
            canvas.Translate(x, y);
            canvas.Scale( pixelScale);

            // A 4% border, e.g. Radius 100 gives a stroke 4 units wide.
            float borderSize = 0.04f * Radius;

            using (SKPaint strokePaint = new SKPaint()
            {
                Style = SKPaintStyle.Stroke,
                Color = BorderColor.ToSKColor(),
                IsAntialias = true,
                StrokeWidth = borderSize,
                StrokeCap = SKStrokeCap.Round
            })
            {
                // The same paint object is reused: first a stroked rim, then a white fill, then a
                // gradient fill over that.
                canvas.DrawCircle(0, 0, Radius, strokePaint);

                strokePaint.Style = SKPaintStyle.Fill;
                strokePaint.Color = Color.White.ToSKColor();
                canvas.DrawCircle(0, 0, Radius, strokePaint);

                strokePaint.Color = InnerCircleColor.ToSKColor();
                // The gradient runs from a 1-unit circle at half the radius right of centre out to
                // the full circle, fading from half-alpha to full InnerCircleColor. Clamp holds
                // the end colours beyond those circles.
                strokePaint.Shader = SKShader.CreateTwoPointConicalGradient(new SKPoint(Radius / 2, 0), 1, new SKPoint(0, 0), Radius, new SKColor[]{ InnerCircleColor.MultiplyAlpha(.5).ToSKColor(), InnerCircleColor.ToSKColor() }, SKShaderTileMode.Clamp);
                canvas.DrawCircle(0, 0, Radius, strokePaint);

                SKRect cullrect = SensorSVG.Picture.CullRect;
                // Scales the picture so its height is 70% of Radius, e.g. Radius 100 and a cull
                // height of 200 give 70 / 200 = 0.35.
                float scaleFactor = (float)(0.7 * Radius) / cullrect.Height;

                canvas.Scale(scaleFactor);

                // Radius measured in picture units after the second Scale, e.g. 100 / 0.35 ≈
                // 285.7. The border is recomputed in those units, so it stays 4% of Radius on
                // screen.
                float actualRadius = Radius / scaleFactor;
                ActualRadius = actualRadius;
                borderSize = 0.04f * actualRadius;

                // Centres the picture horizontally on the vertical axis and puts its bottom edge
                // actualRadius above the centre, so it sits just outside the circle's top.
                SKPoint point = new SKPoint(-cullrect.MidX, -cullrect.Bottom - actualRadius);

                canvas.Save();

                // The shadow is shifted 5 units toward negative y in the rotated frame, which
                // points away from the circle's centre.
                SKPaint sensorPaint = new SKPaint
                {
                    IsAntialias = true,
                    Style = SKPaintStyle.Fill,
                    ImageFilter = SKImageFilter.CreateDropShadow(0, -5, 5, 5, Color.Black.ToSKColor())
                };

                using(SKPaint paint = sensorPaint)
                {
                    // TextSize and StrokeWidth are divided by scaleFactor, so FontSize and the
                    // 1-unit stroke are in device-independent units despite the picture scale.
                    using (SKPaint textPaint = new SKPaint
                    {
                        Style = SKPaintStyle.StrokeAndFill,
                        Color = TextColor.ToSKColor(),
                        TextSize = FontSize / scaleFactor,
                        StrokeWidth = 1f / scaleFactor,
                        TextAlign = SKTextAlign.Center
                    })
                    using (SKPaint highlightPaint = new SKPaint()
                    {
                        Style = SKPaintStyle.Stroke,
                        StrokeWidth = borderSize,
                        IsAntialias = true,
                        StrokeCap = SKStrokeCap.Round
                    })
                    {
                        foreach (MountingSensorModel sensor in Sensors)
                        {
                            SKPath path = new SKPath();

                            // The hit rectangle is built in device-independent units around the
                            // view centre (x / pixelScale, y / pixelScale). Since actualRadius *
                            // scaleFactor equals Radius, it spans from Radius to Radius plus the
                            // picture height above the centre, and ±MidX scaled horizontally.
                            SKRect rect = new SKRect(-cullrect.MidX * scaleFactor + x / pixelScale, -(cullrect.Height + actualRadius) * scaleFactor + y / pixelScale, cullrect.MidX * scaleFactor + x / pixelScale, -(actualRadius) * scaleFactor + y / pixelScale);
                            path.AddRect(rect);

                            // Angle is measured counter-clockwise from the right. Angle 90 gives
                            // no rotation (top), 0 rotates 90° clockwise (right), and 180 gives
                            // −90° (left). The same rotation is applied to the canvas below so the
                            // hit area matches the picture.
                            SKMatrix matrix = SKMatrix.CreateRotationDegrees(90 - sensor.Angle, x / pixelScale, y / pixelScale);

                            path.Transform(matrix);

                            sensor.Location = path;

                            canvas.RotateDegrees(90 - sensor.Angle);
                            canvas.DrawPicture(SensorSVG.Picture, point, paint);
                            highlightPaint.Color = sensor.Color.ToSKColor();
                            switch (sensor.HighlightStyle)
                            {
                                case MountingSensorModel.HighlightStyleEnum.InnerBorder:
                                    // Shifts the shared path to the picture's position, draws a
                                    // thin stroke plus a half-alpha fill, then shifts it back.
                                    InnerEdgePath.Offset(point);
                                    canvas.DrawPath(InnerEdgePath, new SKPaint { Style = SKPaintStyle.Stroke, Color = sensor.Color.ToSKColor(), IsAntialias = true, StrokeWidth = borderSize / 3f });
                                    canvas.DrawPath(InnerEdgePath, new SKPaint { Style = SKPaintStyle.Fill, Color = sensor.Color.MultiplyAlpha(.5).ToSKColor(), IsAntialias = true, StrokeWidth = borderSize / 3f });
                                    InnerEdgePath.Offset(-point.X, -point.Y);
                                    break;

                                // Fills the logo shape in the sensor's colour, using the same
                                // shift-and-restore step as the other paths.
                                case MountingSensorModel.HighlightStyleEnum.SLogo:
                                    SLogoPath.Offset(point);
                                    canvas.DrawPath(SLogoPath, new SKPaint { Style = SKPaintStyle.Fill, Color = sensor.Color.ToSKColor(), IsAntialias = true, StrokeWidth = borderSize / 3f });
                                    SLogoPath.Offset(-point.X, -point.Y);
                                    break;

                                // Any other highlight style draws only the outer outline as a thin
                                // stroke.
                                default:
                                    OuterEdgePath.Offset(point);
                                    canvas.DrawPath(OuterEdgePath, new SKPaint { Style = SKPaintStyle.Stroke, Color = sensor.Color.ToSKColor(), IsAntialias = true, StrokeWidth = borderSize / 3f });
                                    OuterEdgePath.Offset(-point.X, -point.Y);
                                    break;
                            }
                            // Undoes this sensor's rotation so the next sensor and this label
                            // start from the unrotated frame.
                            canvas.RotateDegrees(-(90 - sensor.Angle));

                            float textWidth = textPaint.MeasureText(sensor.Label);

                            // Rescales the text so the label is 60% of the picture width, e.g. a
                            // picture 300 wide and a label measuring 240 give a factor 180 / 240 =
                            // 0.75. Because each label is measured at the current size, its final
                            // width is set by this ratio and not by earlier labels.
                            textPaint.TextSize *= SensorSVG.Picture.CullRect.Width * .60f / textWidth;

                            var bounds = new SKRect();

                            // Point on the circle of radius actualRadius in the sensor's
                            // direction. Y is negated because canvas y grows downward, e.g. angle
                            // 90 gives (0, −actualRadius).
                            var textCenter = new SKPoint((float)(actualRadius * Cos(ToRadian(sensor.Angle))), -(float)(actualRadius * Sin(ToRadian(sensor.Angle))));

                            textPaint.MeasureText(sensor.Label, ref bounds);
                            // A radial offset of half the outline height minus half the text
                            // height, e.g. an outline 600 high and text 40 high give 280. InPoint
                            // uses no offset, leaving the label on the circle edge.
                            var textRight = TextPosition == TSTextPosition.InPoint ? new SKPoint(0, 0) : new SKPoint(((OuterEdgePath.Bounds.Height / 2f - bounds.Height / 2f) * (float)Cos(ToRadian(sensor.Angle))), 
                                -((OuterEdgePath.Bounds.Height / 2f - bounds.Height / 2f) * (float)Sin(ToRadian(sensor.Angle))));

                            // OutsideCircle adds the offset, moving the label outward over the
                            // sensor. InsideCircle subtracts it, moving the label toward the
                            // centre.
                            var textLocation = TextPosition == TSTextPosition.OutsideCircle ? textCenter + textRight : textCenter - textRight;

                            // Subtracting the bounds' MidY centres the text vertically on the
                            // point, since the measured bounds are relative to the baseline.
                            canvas.DrawText(sensor.Label, textLocation.X, textLocation.Y - bounds.MidY, textPaint);
                        }
                    }

                }
            }
        }

        float ToRadian(float degreeAngle)
            => (float)(degreeAngle * PI / 180);

        /// <summary>
        /// Repaints once the view is attached to a parent.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            if (Parent != null) InvalidateSurface();
        }

        /// <summary>
        /// RadiusRequest of −1 means no request. A sensor picture is 0.7 × Radius tall and sits
        /// outside the circle, so opposite sensors span 2 + 1.4 = 3.4 radii; the 3.7 factor leaves
        /// the rest as margin.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            if (RadiusRequest != -1f)
            {
                return new SizeRequest(new Size(RadiusRequest * 3.7, RadiusRequest * 3.7));
            }

            // When the view expands both ways, it asks for a square of the larger constraint.
            if (HorizontalOptions.Expands && VerticalOptions.Expands)
            {
                var val = Max(widthConstraint, heightConstraint);

                return new SizeRequest(new Size(val, val));
            }
            else
            {
                var size = new Size(Radius * 3.7, Radius * 3.7);
                return new SizeRequest(size);
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Falls back to the largest radius that fits when there is no request or the request
            // does not fit, e.g. 370 × 500 gives 100. A request of 80 needs 296 and is kept; 120
            // needs 444 and falls back to 100.
            if (RadiusRequest == -1 || RadiusRequest * 3.7 > Min(width, height)) Radius = (float)Min(width, height) / 3.7f;
            else Radius = RadiusRequest;

            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// Radius in the sensor picture's units, written during each paint.
        /// </summary>
        public float ActualRadius
        {
            get => _ActualRadius;
            set
            {
                // Raises PropertyChanged only on a real change, so repeated paints at the same
                // size stay silent.
                if (value == _ActualRadius) return;

                _ActualRadius = value;

                OnPropertyChanged();
            }
        }

        private float _ActualRadius;

        public Color InnerCircleColor
        {
            get { return (Color)GetValue(InnerCircleColorProperty); }
            set
            {
                SetValue(InnerCircleColorProperty, value);
                
            }
        } // Sets the color of the cicle in the middle of the sensor

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set
            {
                SetValue(BorderColorProperty, value);
                
            }
        }

        public TSTextPosition TextPosition
        {
            get { return (TSTextPosition)GetValue(TextPositionProperty); }
            set
            {
                SetValue(TextPositionProperty, value);
                
            }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set
            {
                SetValue(TextColorProperty, value);
            }
        } // Sets the color of the text in the label

        public float FontSize
        {
            get { return (float)GetValue(FontSizeProperty); }
            set
            {
                SetValue(FontSizeProperty, value);
            }
        }

        /// <summary>
        /// InPoint puts the label on the circle edge. InsideCircle and OutsideCircle move it inward
        /// or outward along the sensor's direction.
        /// </summary>
        public enum TSTextPosition { InPoint, InsideCircle, OutsideCircle }

        /// <summary>
        /// Changing Radius, including from OnSizeAllocated, repaints the surface.
        /// </summary>
        public static readonly BindableProperty RadiusProperty = BindableProperty.Create("Radius", typeof(float), typeof(TieBarMountingView), 100f, propertyChanged: (bindable, oldValue, newValue) => (bindable as TieBarMountingView).InvalidateSurface());

        public float Radius
        {
            get { return (float)GetValue(RadiusProperty); }
            set {
            SetValue(RadiusProperty, value); }
        }

        // Sets the color of the cicle in the middle of the sensor
        public static readonly BindableProperty InnerCircleColorProperty = BindableProperty.Create
        (
            propertyName: "InnerCircleColor", returnType: typeof(Color), declaringType: typeof(TieBarMountingView), defaultValue: Styles.Colors.Success
        );

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create
        (
            propertyName: "BorderColor", returnType: typeof(Color), declaringType: typeof(TieBarMountingView), defaultValue: Color.Black
        );

        public static readonly BindableProperty TextPositionProperty = BindableProperty.Create
        (
            propertyName: "TextPosition", returnType: typeof(TSTextPosition), declaringType: typeof(TieBarMountingView), defaultValue: TSTextPosition.OutsideCircle
        );

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create
        (
            propertyName: "TextColor", returnType: typeof(Color), declaringType: typeof(TieBarMountingView), defaultValue: Styles.Colors.Text
        );

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create
        (
            propertyName: "FontSize", returnType: typeof(float), declaringType: typeof(TieBarMountingView), defaultValue: 20f
        );

        /// <summary>
        /// Re-runs the sizing rule with the current Width and Height, so a new request takes effect
        /// without a new layout pass.
        /// </summary>
        public static readonly BindableProperty RadiusRequestProperty = BindableProperty.Create("RadiusRequest", typeof(float), typeof(TieBarMountingView), -1f, propertyChanged: (bindable, oldValue, newValue) => (bindable as TieBarMountingView).OnSizeAllocated((bindable as TieBarMountingView).Width, (bindable as TieBarMountingView).Height));

        public float RadiusRequest
        {
            get { return (float)GetValue(RadiusRequestProperty); }
            set { SetValue(RadiusRequestProperty, value); }
        }

        // SubElement List
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IEnumerable<object>), typeof(TieBarMountingView), defaultBindingMode: BindingMode.TwoWay);

        public IEnumerable<object> ItemsSource
        {
            get { return (IEnumerable<object>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        // Subelement Template
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create("ItemTemplate", typeof(DataTemplate), typeof(TieBarMountingView));

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// Keeps Sensors and ViewDict in step with an observable source. Added items are appended.
        /// A move is handled only for a single item, and multi-item moves and Replace throw
        /// NotImplementedException.
        /// </summary>
        protected void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var item in e.NewItems)
                    {
                        InsertItem(item);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems)
                    {
                        RemoveItem(item);
                    }

                    break;
                case NotifyCollectionChangedAction.Move:
                    if(e.NewItems.Count == 1 && e.OldItems.Count == 1)
                    {
                        RemoveItem(e.OldItems[0]);
                        InsertItemAt(e.NewItems[0], e.OldStartingIndex);

                    }
                    else throw new NotImplementedException();
                    break;
                // Clears both collections together so no model is left without its key.
                case NotifyCollectionChangedAction.Reset:
                    Sensors.Clear();
                    ViewDict.Clear();
                    InvalidateSurface();
                    break;
                case NotifyCollectionChangedAction.Replace:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The item must have been added through InsertItem; the dictionary indexer throws
        /// KeyNotFoundException otherwise. Null items are ignored.
        /// </summary>
        private void RemoveItem(object item)
        {
            if (item == null) return;

            var view = ViewDict[item];
            Sensors.Remove(view);
            ViewDict.Remove(item);
            InvalidateSurface();
        }

        private void InsertItem(object item)
        {
            if (item == null) return;

            // ItemTemplate must be set before items arrive. Content that is not a
            // MountingSensorModel is dropped silently, and such an item then has no entry in
            // ViewDict.
            var obj = (ItemTemplate.CreateContent() as Element);
            var view = obj as MountingSensorModel;

            if (view == null) return;

            obj.BindingContext = item;
            // Lets the model request a repaint when its own values change.
            view.OnUpdate = () => InvalidateSurface();

            // Adds to the dictionary first, so a duplicate key throws before Sensors is changed.
            ViewDict.Add(item, view);
            Sensors.Add(view);
            InvalidateSurface();
        }

        private void InsertItemAt(object item, int index)
        {
            if (item == null) return;

            var obj = (ItemTemplate.CreateContent() as Element);
            var view = obj as MountingSensorModel;

            if (view == null) return;

            obj.BindingContext = item;
            view.OnUpdate = () => InvalidateSurface();

            ViewDict.Add(item, view);
            Sensors.Insert(index, view);
            InvalidateSurface();
        }

        /// <summary>
        /// Runs before ItemsSource is replaced: removes the old items' models and unsubscribes, so
        /// the old collection no longer drives this view.
        /// </summary>
        protected override void OnPropertyChanging([CallerMemberName] string propertyName = null)
        {
            if (propertyName == "ItemsSource" && ItemsSource != null)
            {
                foreach (var item in ItemsSource)
                {
                    RemoveItem(item);
                }

                if (ItemsSource is INotifyCollectionChanged observable)
                    observable.CollectionChanged -= OnItemsChanged;
            }
            base.OnPropertyChanging(propertyName);
        }

        /// <summary>
        /// Runs after ItemsSource is set: builds a model for each item, then subscribes to changes.
        /// A null source leaves the view with no sensors.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (propertyName == "ItemsSource" && ItemsSource != null)
            {
                // set BindingContext
                foreach (var item in ItemsSource)
                {
                    InsertItem(item);
                }

                if (ItemsSource is INotifyCollectionChanged observable)
                    observable.CollectionChanged += OnItemsChanged;
            }
            else if (propertyName == "InnerCircleColor")
            {
                InvalidateSurface();
            }

            base.OnPropertyChanged(propertyName);
        }
    }
}
