// Stand-in for Syncfusion DocIO: a paragraph and the items it holds: text ranges (with their character formatting),
// inline pictures (sized from the image, pixels at its resolution, and scaled) and text boxes (with their size, inner
// margins and own paragraphs).
using System.IO;
using System.Linq;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Metadata;

namespace Syncfusion.DocIO.DLS
{
    public interface IWParagraph { }

    public class WParagraph : Entity, IWParagraph
    {
        public WParagraph(WordDocument document)
        {
            Document = document;
            Items = new BodyItemCollection(this);
        }

        internal WordDocument Document { get; }

        /// <summary>The paragraph's items in order: WTextRange, WPicture, WTextBox.</summary>
        internal BodyItemCollection Items { get; }

        public WParagraphFormat ParagraphFormat { get; } = new WParagraphFormat();

        /// <summary>The paragraph's text; other items stand as U+FFFC so no match runs across them.</summary>
        internal string Text => string.Concat(Items.List.Select(item => (item as WTextRange)?.Text ?? "\uFFFC"));

        public WPicture AppendPicture(Stream imageStream)
        {
            var buffer = new MemoryStream();
            imageStream.CopyTo(buffer);
            var picture = new WPicture(buffer.ToArray());
            Items.Add(picture);
            return picture;
        }

        internal override Entity Clone()
        {
            var copy = new WParagraph(Document);
            copy.ParagraphFormat.HorizontalAlignment = ParagraphFormat.HorizontalAlignment;
            Items.List.ForEach(item => copy.Items.Add(item.Clone()));
            return copy;
        }
    }

    public enum HorizontalAlignment { Left, Center, Right }

    public class WParagraphFormat
    {
        public HorizontalAlignment HorizontalAlignment { get; set; }
    }

    public class WTextRange : Entity
    {
        internal WTextRange(string text, WCharacterFormat format)
        {
            Text = text;
            CharacterFormat = format;
        }

        internal string Text { get; set; }

        internal WCharacterFormat CharacterFormat { get; }
    }

    /// <summary>Character formatting of a run or a style; unset values (null) come from the Normal style.</summary>
    public class WCharacterFormat
    {
        public string FontName { get; set; }

        internal float? FontSize { get; set; }
        internal bool Bold { get; set; }
        internal bool Italic { get; set; }
    }

    public enum ShapeHorizontalAlignment { None, Center }

    public enum ShapeVerticalAlignment { None, Center }

    public class WPicture : Entity
    {
        private readonly float naturalWidth;
        private readonly float naturalHeight;

        internal WPicture(byte[] imageBytes)
        {
            ImageBytes = imageBytes;
            var info = Image.Identify(new MemoryStream(imageBytes, false))
                ?? throw new InvalidDataException("The stream holds no known image.");
            var units = info.Metadata.ResolutionUnits;
            naturalWidth = (float)(info.Width * 72 / DotsPerInch(units, info.Metadata.HorizontalResolution));
            naturalHeight = (float)(info.Height * 72 / DotsPerInch(units, info.Metadata.VerticalResolution));
        }

        /// <summary>The encoded image (PNG, JPEG, ...).</summary>
        internal byte[] ImageBytes { get; }

        /// <summary>Width and height in points.</summary>
        public float Width => naturalWidth * WidthScale / 100f;
        public float Height => naturalHeight * HeightScale / 100f;

        /// <summary>Width and height in percent of the image's own.</summary>
        public float WidthScale { get; set; } = 100f;
        public float HeightScale { get; set; } = 100f;

        /// <summary>Only place floating pictures; pictures here are inline, aligned with their paragraph.</summary>
        public ShapeHorizontalAlignment HorizontalAlignment { get; set; }
        public ShapeVerticalAlignment VerticalAlignment { get; set; }

        private static double DotsPerInch(PixelResolutionUnit unit, double resolution)
        {
            double dpi = unit == PixelResolutionUnit.PixelsPerInch ? resolution
                : unit == PixelResolutionUnit.PixelsPerCentimeter ? resolution * 2.54
                : unit == PixelResolutionUnit.PixelsPerMeter ? resolution * 0.0254 : 96;
            return dpi >= 10 ? dpi : 96;
        }
    }

    public class WTextBox : Entity
    {
        internal WTextBox() => Body = new TextBody(this);

        public WTextBoxFormat TextBoxFormat { get; } = new WTextBoxFormat();

        /// <summary>The box's paragraphs; their owner chain runs body, text box, paragraph.</summary>
        internal TextBody Body { get; }
    }

    public class WTextBoxFormat
    {
        // Points.
        public float Width { get; set; }
        public float Height { get; set; }

        public InternalMargin InternalMargin { get; } = new InternalMargin();
    }

    public class InternalMargin
    {
        // Points; Word's defaults (0.1 inch left and right, 0.05 inch top and bottom).
        public float Left { get; set; } = 7.2f;
        public float Right { get; set; } = 7.2f;
        public float Top { get; set; } = 3.6f;
        public float Bottom { get; set; } = 3.6f;
    }
}
