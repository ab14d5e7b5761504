// Stand-in for SkiaSharp.Extended.Svg: SKSvg.
// Loading an SVG document is handed on to Svg.Skia, which turns it into a real SKPicture.
using System;
using System.IO;

namespace SkiaSharp.Extended.Svg
{
    public class SKSvg
    {
        readonly global::Svg.Skia.SKSvg renderer = new global::Svg.Skia.SKSvg();

        /// <summary>The picture of the last document loaded, or null before any.</summary>
        public SKPicture Picture { get; private set; }

        public SKPicture Load(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            SKPicture picture = renderer.Load(stream);
            if (picture == null)
                throw new InvalidDataException("The stream holds no SVG document that could be drawn.");

            Picture = picture;
            return picture;
        }
    }
}
