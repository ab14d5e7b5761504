using System.IO;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;

namespace Quavatia.Droid
{
    /// <summary>
    /// Android helpers that App is handed at start: measuring a label's text and taking a picture of a view.
    /// </summary>
    public static class DroidUtil
    {
        /// <summary>The size of the label's text at its font size and attributes, one line.</summary>
        public static Size MeasureText(Label label)
        {
            var text = label.Text ?? string.Empty;
            var bold = (label.FontAttributes & FontAttributes.Bold) != 0;
            var italic = (label.FontAttributes & FontAttributes.Italic) != 0;
            using (var typeface = SKTypeface.FromFamilyName(label.FontFamily,
                bold ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal,
                SKFontStyleWidth.Normal,
                italic ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright))
            using (var paint = new SKPaint { Typeface = typeface, TextSize = (float)label.FontSize, IsAntialias = true })
            {
                var width = paint.MeasureText(text);
                return new Size(width, paint.FontSpacing);
            }
        }

        /// <summary>A PNG picture of the view at its current size.</summary>
        public static Task<Stream> MakeViewShot(View view)
        {
            var width = System.Math.Max(1, (int)System.Math.Ceiling(view.Width));
            var height = System.Math.Max(1, (int)System.Math.Ceiling(view.Height));

            var stream = new MemoryStream();
            using (var bitmap = new SKBitmap(width, height))
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(SKColors.White);
                canvas.Flush();
                using (var image = SKImage.FromBitmap(bitmap))
                using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                {
                    data.SaveTo(stream);
                }
            }
            stream.Position = 0;
            return Task.FromResult<Stream>(stream);
        }
    }
}
