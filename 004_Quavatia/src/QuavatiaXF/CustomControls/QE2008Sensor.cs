/*
 * Draws a sensor image from an embedded SVG resource onto a SkiaSharp canvas, with an optional
 * drop shadow, a highlighted keyhole outline and a text label. Layout decides the drawing height.
 * OnMeasure requests a size from SizeRequest or Size plus a fixed padding, and OnSizeAllocated
 * writes the final height into Size. That Size change invalidates the surface, so OnPaintSurface
 * redraws at the new height. Several bindable properties redraw on change, while SizeRequest
 * remeasures instead. The loaded SVG and the keyhole path are static and shared by all instances,
 * and painting shifts the path and then shifts it back.
 */
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using SkiaSharp.Views.Forms;
using System;
using System.ComponentModel;
using Quavatia.Styles;
using Xamarin.Forms;

namespace Quavatia.CustomControls
{
    
    public class QE2008Sensor : SKCanvasView
    {
        /// <summary>
        /// Shared by every instance, and each constructor loads the embedded resource into it
        /// again. Painting and measuring treat its picture's CullRect as the drawing's bounds.
        /// </summary>
        private static readonly SKSvg SensorSVG = new SKSvg();
        private static readonly SKPath OuterEdgePath = SKPath.ParseSvgPathData("M 172.00,8.00 C 172.00,8.00 171.00,23.00 171.00,23.00 171.00,23.00 102.00,23.00 102.00,23.00 97.63,23.01 93.57,22.68 90.31,26.23 87.86,28.90 88.02,31.63 88.00,35.00 88.00,35.00 88.00,59.00 88.00,59.00 88.09,71.84 97.58,71.98 108.00,72.00 108.00,72.00 143.00,71.00 143.00,71.00 143.00,71.00 143.00,151.00 143.00,151.00 140.23,150.21 134.95,149.05 132.71,151.58 129.49,155.24 135.99,162.65 139.17,164.22 144.84,167.03 163.78,166.00 171.00,166.00 171.00,166.00 171.00,171.00 171.00,171.00 171.00,171.00 149.00,175.61 149.00,175.61 149.00,175.61 141.00,178.00 141.00,178.00 137.74,181.19 127.95,190.30 133.00,195.00 132.86,201.31 136.77,204.17 142.00,206.87 150.61,211.32 161.42,213.00 171.00,213.00 171.00,216.14 171.48,221.20 169.40,223.69 166.96,226.60 160.58,226.68 157.00,227.16 151.39,227.90 146.03,229.83 141.00,232.38 137.86,233.97 136.23,234.96 134.30,238.04 132.42,241.02 132.51,243.27 130.56,244.69 128.44,246.23 124.54,246.00 122.00,246.00 122.00,246.00 40.00,246.00 40.00,246.00 29.72,246.02 29.17,248.83 22.00,256.00 18.99,259.01 10.72,266.60 9.27,270.00 8.29,272.31 7.16,283.91 6.92,287.00 6.92,287.00 4.94,303.00 4.94,303.00 4.94,303.00 4.94,311.00 4.94,311.00 4.94,311.00 3.35,323.00 3.35,323.00 2.08,327.51 0.14,326.36 0.00,334.00 0.00,334.00 0.00,388.00 0.00,388.00 0.00,388.00 0.00,496.00 0.00,496.00 0.00,496.00 0.00,819.00 0.00,819.00 0.00,819.00 400.00,819.00 400.00,819.00 400.00,819.00 400.00,418.00 400.00,418.00 400.00,418.00 400.00,336.00 400.00,336.00 399.98,324.13 397.50,327.10 396.27,320.91 396.27,320.91 394.83,301.00 394.83,301.00 394.08,293.12 392.23,284.89 393.00,277.00 390.40,273.34 391.97,272.18 390.23,269.00 388.93,266.61 383.20,261.20 381.00,259.00 373.28,251.28 371.22,246.02 360.00,246.00 360.00,246.00 230.00,246.00 230.00,246.00 230.00,246.00 230.00,240.00 230.00,240.00 234.66,239.90 248.11,238.36 251.00,235.00 258.17,235.04 266.92,229.76 267.00,222.00 271.50,217.78 264.95,209.33 260.96,206.87 254.04,202.63 247.77,201.72 240.00,199.72 237.72,199.14 232.30,198.38 231.02,196.60 229.66,194.71 230.00,189.40 230.00,187.00 233.36,186.90 235.76,185.99 239.00,185.44 246.97,184.08 258.66,182.31 264.24,175.81 266.41,173.29 268.82,169.43 268.68,166.00 268.58,163.40 267.05,161.22 267.22,158.61 267.24,156.34 269.11,153.56 267.22,151.56 265.41,149.50 259.67,150.00 257.00,150.00 257.00,150.00 257.00,71.00 257.00,71.00 257.00,71.00 300.00,72.00 300.00,72.00 308.72,71.86 311.94,67.36 312.00,59.00 312.00,59.00 312.00,36.00 312.00,36.00 311.98,24.87 308.65,23.02 298.00,23.00 298.00,23.00 230.00,23.00 230.00,23.00 230.00,18.38 230.87,7.62 228.40,4.06 225.66,0.09 222.33,0.03 218.00,0.10 218.00,0.10 183.00,0.10 183.00,0.10 181.40,0.00 178.47,-0.06 177.00,0.10 173.79,1.12 168.87,4.69 172.00,8.00 Z");
        private static readonly SKPath SLogoPath = SKPath.ParseSvgPathData("M158.378 460.580 C 127.762 463.134,114.768 472.382,104.512 498.919 C 98.477 514.534,88.259 557.451,86.495 574.595 C 85.883 580.541,84.923 589.297,84.362 594.054 C 83.778 599.002,83.735 604.553,84.262 607.027 C 84.769 609.405,85.543 612.963,85.984 614.933 C 87.215 620.445,95.633 627.095,104.591 629.633 C 111.149 631.492,116.681 631.747,158.930 632.138 C 216.870 632.673,213.432 631.378,209.581 651.216 C 206.540 666.884,211.445 665.946,132.597 665.946 L 66.168 665.946 62.833 680.270 C 60.998 688.149,58.590 698.851,57.482 704.054 L 55.466 713.514 150.706 713.479 C 256.496 713.441,262.012 713.163,274.733 707.215 C 290.440 699.871,304.041 678.577,308.165 654.872 C 308.655 652.051,310.241 645.240,311.688 639.737 C 332.257 561.498,330.656 548.498,299.459 540.416 C 296.273 539.590,278.310 538.991,247.385 538.679 C 191.093 538.111,195.778 539.489,197.750 524.079 C 200.315 504.031,194.305 505.515,275.569 504.865 L 343.127 504.324 346.056 491.892 C 347.667 485.054,349.827 475.568,350.856 470.811 C 351.885 466.054,352.956 461.554,353.236 460.811 C 353.812 459.281,176.464 459.070,158.378 460.580 ");
        /// <summary>
        /// Keyhole outline in the same picture coordinates as the SVG. OnPaintSurface shifts it
        /// onto the drawn picture and back again, so it must hold these coordinates between paints.
        /// </summary>
        private static readonly SKPath InnerEdgePath = SKPath.ParseSvgPathData("M 66.00,330.11 C 59.76,331.59 54.66,332.82 49.00,335.90 32.58,344.84 23.09,361.47 23.00,380.00 23.00,380.00 23.00,398.00 23.00,398.00 23.00,398.00 23.00,437.00 23.00,437.00 23.00,437.00 23.00,766.00 23.00,766.00 23.05,795.51 44.49,816.95 74.00,817.00 74.00,817.00 326.00,817.00 326.00,817.00 332.46,816.99 337.85,816.29 344.00,814.14 348.62,812.51 351.99,810.79 356.00,807.96 369.55,798.39 376.92,783.46 377.00,767.00 377.00,767.00 377.00,751.00 377.00,751.00 377.00,751.00 377.00,717.00 377.00,717.00 377.00,717.00 377.00,381.00 377.00,381.00 376.95,351.49 355.51,330.05 326.00,330.11 326.00,330.11 154.00,330.11 154.00,330.11 154.00,330.11 97.00,330.11 97.00,330.11 97.00,330.11 66.00,330.11 66.00,330.11 Z");

        /// <summary>
        /// Setting a label redraws, and a null label skips text drawing entirely.
        /// </summary>
        public static readonly BindableProperty SensorLabelProperty = 
            BindableProperty.Create(
                nameof(SensorLabel),
                typeof(string),
                typeof(QE2008Sensor),
                defaultValue: null,
                propertyChanged: (bindable, oldValue, newValue) => (bindable as QE2008Sensor)?.InvalidateSurface());

        /// <summary>
        /// The default Transparent leaves both the keyhole outline and its half-alpha fill
        /// invisible.
        /// </summary>
        public static readonly BindableProperty HighlightColorProperty = 
            BindableProperty.Create(
                nameof(HighlightColor),
                typeof(Color),
                typeof(QE2008Sensor),
                defaultValue: Color.Transparent,
                propertyChanged: (bindable, oldValue, newValue) => (bindable as QE2008Sensor)?.InvalidateSurface());

        public static readonly BindableProperty HasShadowProperty = 
            BindableProperty.Create(
                nameof(HasShadow),
                typeof(bool),
                typeof(QE2008Sensor),
                defaultValue: null, 
                propertyChanged: (bindable, oldValue, newValue) => (bindable as QE2008Sensor)?.InvalidateSurface());

        public static readonly BindableProperty ShadowColorProperty =
            BindableProperty.Create(
                nameof(ShadowColor),
                typeof(Color),
                typeof(QE2008Sensor),
                defaultValue: Color.Black,
                propertyChanged: (bindable, oldValue, newValue) => (bindable as QE2008Sensor)?.InvalidateSurface());

        /// <summary>
        /// TextColor and FontSize have no change callback, so a new value shows only at the next
        /// redraw triggered by something else.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(
                nameof(TextColor),
                typeof(Color),
                typeof(QE2008Sensor),
                defaultValue: Colors.Text,
                propertyChanged: null);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(
                nameof(FontSize),
                typeof(float),
                typeof(QE2008Sensor),
                defaultValue: 20f,
                propertyChanged: null);

        /// <summary>
        /// Height in device-independent units that the picture is drawn at. OnSizeAllocated
        /// overwrites it from the allocated height, and zero suppresses painting.
        /// </summary>
        public static readonly BindableProperty SizeProperty = 
            BindableProperty.Create(
                nameof(Size),
                typeof(float),
                typeof(QE2008Sensor),
                defaultValue: 20f,
                propertyChanged: (bindable, oldValue, newValue) => (bindable as QE2008Sensor)?.InvalidateSurface());

        /// <summary>
        /// -1 means no fixed request. Any other value fixes the measured height and, through
        /// OnSizeAllocated, the drawn Size when it fits. A change remeasures layout rather than
        /// redrawing.
        /// </summary>
        public static readonly BindableProperty SizeRequestProperty = 
            BindableProperty.Create(
                nameof(SizeRequest),
                typeof(float),
                typeof(QE2008Sensor),
                defaultValue: -1f,
                propertyChanged: (bindable, oldValue, newValue) => (bindable as QE2008Sensor).InvalidateMeasure());

        /// <summary>
        /// Executed with OnTouchCommandParameter when a press starts; while null, touches have no
        /// effect.
        /// </summary>
        public static readonly BindableProperty OnTouchCommandProperty = 
            BindableProperty.Create(
                nameof(OnTouchCommand),
                typeof(Command),
                typeof(QE2008Sensor),
                defaultValue: null,
                propertyChanged: null);

        public static readonly BindableProperty OnTouchCommandParameterProperty = 
            BindableProperty.Create(
                nameof(OnTouchCommandParameter),
                typeof(object),
                typeof(QE2008Sensor),
                defaultValue: null,
                propertyChanged: null);

        /// <summary>
        /// Padding added to the measured width and height and subtracted from the allocated height,
        /// leaving a margin around the picture.
        /// </summary>
        private int sizeOffset = 8;

        public QE2008Sensor(){
            // The resource name must match the embedded file's manifest resource name, or there is
            // no stream to load.
            SensorSVG.Load(GetType().Assembly.GetManifestResourceStream( "Quavatia.Resx.QE2.svg"));
        }
        private void UpdateView(object sender, PropertyChangedEventArgs e) => InvalidateSurface();

        protected override void OnTouch(SKTouchEventArgs e)
        {
            base.OnTouch(e);
            // Only the press fires the command, so moving or releasing the finger does not fire it
            // again.
            if (e.ActionType == SKTouchAction.Pressed)
                OnTouchCommand?.Execute(OnTouchCommandParameter);
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            // A zero Size would make the scale zero and the text stroke width 1/scaling infinite,
            // so nothing is drawn.
            if (Size == 0) return;


{
            SKImageInfo info = e.Info;
            SKSurface surface = e.Surface;
            SKCanvas canvas = surface.Canvas;

            // Ratio of surface pixels to the view's device-independent width. For example, a
            // 300-pixel surface on a 100-unit view gives 3, so later coordinates can be given in
            // units instead of pixels.
            float rescaleFactor = info.Width / (float)this.Width;

            canvas.Clear();

            // Integer division, so an odd pixel size puts the center half a pixel low.
            float centerX = info.Width / 2;
            float centerY = info.Height / 2;

            // The picture's cull rectangle serves as the drawing's bounds in picture units for all
            // later scaling and placement.
            SKRect bounds = SensorSVG.Picture.CullRect;

            canvas.Save();
            canvas.Translate(centerX , centerY);

            canvas.Scale(rescaleFactor);
            // After both scales, the picture's bounds height is drawn exactly Size units tall. For
            // example, Size 100 with a bounds height of 800 gives 0.125.
            float scaling = Size / bounds.Height;

            canvas.Scale(scaling);

            canvas.Save();

            // Stroke widths derive from the picture height so they scale with the drawing. The
            // keyhole uses a third of this, so a bounds height of 800 gives 800 × 0.04 / 3 ≈ 10.7
            // picture units.
            float strokeWidth = 0.04f * bounds.Height;

            // X moves the picture's horizontal middle onto the center. Y is half the canvas height
            // in picture units minus the bounds height, so content spanning y 0 to bounds.Height
            // ends at the canvas's bottom edge.
            SKPoint translate = new SKPoint(-bounds.MidX, info.Height / (rescaleFactor * scaling) / 2 - bounds.Height);

            // The text stroke width of 1/scaling keeps the outline about one unit wide on screen
            // whatever Size is.
            using (var picturePaint = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Fill
            })
            using (var fontPaint = new SKPaint
            {
                Style = SKPaintStyle.StrokeAndFill,
                Color = TextColor.ToSKColor(),
                TextSize = FontSize,
                StrokeWidth = 1 / scaling,
                TextAlign = SKTextAlign.Center,
            })
            using (var keyhole = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = HighlightColor.ToSKColor(),
                IsAntialias = true,
                StrokeWidth = strokeWidth / 3
            })
            using (var keyholeFill = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = HighlightColor.MultiplyAlpha(0.5).ToSKColor(),
                IsAntialias = true,
                StrokeWidth = strokeWidth / 3
            })
            {
                // The first pass paints only the shadow, 5 picture units down with a 20-unit blur,
                // beneath everything else.
                if (HasShadow)
                    picturePaint.ImageFilter = SKImageFilter.CreateDropShadowOnly(0, 5, 20f, 20f, this.ShadowColor.ToSKColor());

                canvas.DrawPicture(SensorSVG.Picture, translate, picturePaint);

                // The second pass reuses the same paint. With HasShadow it swaps in a filter that
                // draws the shadow together with the picture.
                if (HasShadow)
                    picturePaint.ImageFilter = SKImageFilter.CreateDropShadow(0, 5, 20f, 20f, this.ShadowColor.ToSKColor());

                canvas.DrawPicture(SensorSVG.Picture, translate, picturePaint);

                // The shared path is moved by the same offset as the picture, stroked and filled,
                // then moved back by the exact opposite offset so the next paint starts from its
                // original coordinates.
                InnerEdgePath.Offset(-bounds.MidX, translate.Y);
                canvas.DrawPath(InnerEdgePath, keyhole);
                canvas.DrawPath(InnerEdgePath, keyholeFill);
                InnerEdgePath.Offset(bounds.MidX, -translate.Y);

                if (SensorLabel != null)
                {
                    float textWidth = fontPaint.MeasureText(SensorLabel);
                    // Text width grows linearly with TextSize, so this rescales the label to about
                    // 60% of the picture width. For example, FontSize 20 measuring 50 on a
                    // 400-wide picture becomes 96, so FontSize only sets the starting size.
                    fontPaint.TextSize *= SensorSVG.Picture.CullRect.Width * 0.6f / textWidth;

                    SKRect size = new SKRect();
                    // Y is the canvas's vertical middle in picture units minus half the bounds
                    // height, which is the middle of the drawn picture's height.
                    SKPoint lineOffset = new SKPoint(0, (info.Height / (rescaleFactor * scaling)) / 2 - bounds.Height/2);

                    // Bounds are measured after resizing so that Height and MidY reflect the final
                    // TextSize. They are relative to the text baseline.
                    fontPaint.MeasureText(SensorLabel, ref size);

                    SKPoint bottomLeft = new SKPoint(0, size.Height);

                    SKPoint origin = lineOffset + bottomLeft;

                    // The baseline sits the text height below the picture's middle and is then
                    // shifted by the negated vertical midpoint of the glyph bounds.
                    canvas.DrawText(SensorLabel, origin.X, origin.Y - size.MidY, fontPaint);
                }
            }
                }

        }

        /// <summary>
        /// Converts degrees to radians, so 180 gives π.
        /// </summary>
        private float ToRadian(float degreeAngle) => (float)(degreeAngle * (Math.PI / 180));

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Redraws once attached so the control paints with its current bindable values;
            // detaching does not redraw.
            if (Parent != null)
                InvalidateSurface();
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            Size measuredSize;

            // Width over height of the picture bounds, used to derive a width from a height.
            float aspectRatio = SensorSVG.Picture.CullRect.Width / SensorSVG.Picture.CullRect.Height;

            // A fixed request takes precedence over the layout options. With aspect 0.5 and
            // SizeRequest 100, the request is 58 × 108 including sizeOffset.
            if (SizeRequest != -1f)
                return new SizeRequest(new Size(SizeRequest * aspectRatio + sizeOffset, SizeRequest + sizeOffset));

            // When expanding both ways, it asks for a square as large as the bigger constraint, so
            // 300 × 500 gives 500 × 500.
            if (HorizontalOptions.Expands && VerticalOptions.Expands)
            {
                double max = Math.Max(widthConstraint, heightConstraint);
                return new SizeRequest(new Size(max, max));
            }
            else
            {
                // Otherwise it uses the current Size plus padding, which an earlier
                // OnSizeAllocated may have set.
                measuredSize = new Size(Size * aspectRatio + sizeOffset, Size + sizeOffset);
                return new SizeRequest(measuredSize);
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            float aspectRatio = SensorSVG.Picture.CullRect.Width / SensorSVG.Picture.CullRect.Height;

            // The allocated height is used when there is no request or the padded request would
            // not fit. With aspect 0.5, SizeRequest 100 and 58 × 100 allocated, min(116, 100) =
            // 100 is less than 108, so Size becomes 92.
            if (SizeRequest == -1
                || SizeRequest + sizeOffset > Math.Min(width / aspectRatio, height))
            {
                Size = Convert.ToSingle(height-sizeOffset);
            }
            else
                Size = SizeRequest;

            base.OnSizeAllocated(width, height);
        }

        public string SensorLabel
        {
            get => (string)GetValue(SensorLabelProperty);
            set => SetValue(SensorLabelProperty, value);
        }

        public Color HighlightColor
        {
            get => (Color)GetValue(HighlightColorProperty);
            set => SetValue(HighlightColorProperty, value);
        }

        /// <summary>
        /// Read on every paint to decide whether the two drawing passes get shadow filters.
        /// </summary>
        public bool HasShadow
        {
            get => (bool)GetValue(HasShadowProperty);
            set => SetValue(HasShadowProperty, value);
        }

        public Color ShadowColor
        {
            get => (Color)GetValue(ShadowColorProperty);
            set => SetValue(ShadowColorProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public float FontSize
        {
            get => (float)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }
        
        /// <summary>
        /// Written by OnSizeAllocated during layout, so a value set directly is replaced at the
        /// next allocation.
        /// </summary>
        public float Size
        {
            get => (float)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        /// <summary>
        /// Measuring and allocation compare it with -1 exactly to detect the no-request case.
        /// </summary>
        public float SizeRequest
        {
            get => (float)GetValue(SizeRequestProperty);
            set => SetValue(SizeRequestProperty, value);
        }
        /// <summary>
        /// Typed as Command rather than ICommand, so a bound value must be a Command instance.
        /// </summary>
        public Command OnTouchCommand
        {
            get => (Command)GetValue(OnTouchCommandProperty);
            set => SetValue(OnTouchCommandProperty, value);
        }

        /// <summary>
        /// Passed unchanged to OnTouchCommand.Execute and may be null.
        /// </summary>
        public object OnTouchCommandParameter
        {
            get => GetValue(OnTouchCommandParameterProperty);
            set => SetValue(OnTouchCommandParameterProperty, value);
        }
    }
}
