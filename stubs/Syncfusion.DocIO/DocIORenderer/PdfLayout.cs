// Stand-in for Syncfusion DocIORenderer: lays a Word document out on PDF pages with PdfSharpCore. The paragraphs (a
// text box's right after the paragraph holding it) flow top to bottom between the margins, their words wrapped and
// the lines aligned, pictures inline at their size; a line that does not fit on the page starts a new one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using Syncfusion.DocIO.DLS;
using Syncfusion.Drawing;

namespace Syncfusion.DocIORenderer
{
    internal sealed class PdfLayout
    {
        private const string DefaultFontName = "Calibri";
        private const float DefaultFontSize = 11;
        /// <summary>
        /// A fixed gap follows each paragraph; the paragraph's own spacing before and after, which
        /// Syncfusion's renderer applies, is not read in this stub.
        /// </summary>
        private const double ParagraphSpacing = 6;

        private readonly WordDocument document;
        private readonly WSection section;
        private readonly PdfSharpCore.Pdf.PdfDocument pdf;
        private readonly Dictionary<(string, bool, bool), string> faces = new();
        private XGraphics graphics;
        private double y;

        /// <summary>A word with the spaces after it (Width leaves them out, Advance not), a picture or "\n".</summary>
        private sealed record Piece(string Text, XFont Font, WPicture Picture, double Width, double Advance);

        public PdfLayout(WordDocument document, PdfSharpCore.Pdf.PdfDocument pdf)
        {
            this.document = document;
            this.pdf = pdf;
            // Only the first section is laid out here, or a blank one with the A4 defaults when
            // the document has none; Syncfusion's renderer lays out every section.
            section = document.Sections.List.FirstOrDefault() ?? new WSection(document);
        }

        private double LineWidth => section.PageWidth - section.RightMargin - section.LeftMargin;

        public void Run()
        {
            NewPage();
            TextFinder.Paragraphs(section.Body).ToList().ForEach(LayoutParagraph);
            graphics.Dispose();
        }

        private void NewPage()
        {
            graphics?.Dispose();
            var page = pdf.AddPage();
            page.Width = XUnit.FromPoint(section.PageWidth);
            page.Height = XUnit.FromPoint(section.PageHeight);
            graphics = XGraphics.FromPdfPage(page);
            y = section.TopMargin;
        }

        private void LayoutParagraph(WParagraph paragraph)
        {
            var line = new List<Piece>();
            foreach (var piece in Pieces(paragraph))
            {
                if (piece.Text == "\n" || (line.Count > 0 && line.Sum(p => p.Advance) + piece.Width > LineWidth))
                {
                    PlaceLine(paragraph, line);
                    line.Clear();
                }
                if (piece.Text != "\n")
                {
                    line.Add(piece);
                }
            }
            PlaceLine(paragraph, line);
            y += ParagraphSpacing;
        }

        private IEnumerable<Piece> Pieces(WParagraph paragraph)
        {
            foreach (var item in paragraph.Items.List)
            {
                if (item is WPicture picture)
                {
                    yield return new Piece(null, null, picture, picture.Width, picture.Width);
                }
                else if (item is WTextRange range)
                {
                    var font = Font(range.CharacterFormat);
                    foreach (Match word in Regex.Matches(range.Text, "\n|[^ \n]+ *| +"))
                    {
                        string text = word.Value;
                        yield return new Piece(text, font, null, Measure(text.TrimEnd(' '), font), Measure(text, font));
                    }
                }
            }
        }

        private double Measure(string text, XFont font) => text.Length == 0 ? 0 : graphics.MeasureString(text, font).Width;

        // Draws a line below the ones before (on a new page when it does not fit), text and pictures on one baseline.
        private void PlaceLine(WParagraph paragraph, List<Piece> line)
        {
            var fonts = line.Count == 0 ? new[] { Font(null) } : line.Select(p => p.Font).Where(f => f != null).ToArray();
            double ascent = fonts.Select(f => f.Size * f.Metrics.Ascent / f.Metrics.UnitsPerEm)
                .Concat(line.Select(p => (double)(p.Picture?.Height ?? 0))).DefaultIfEmpty(0).Max();
            double descent = fonts.Select(f => f.Size * Math.Abs(f.Metrics.Descent) / f.Metrics.UnitsPerEm)
                .DefaultIfEmpty(0).Max();
            if (y + ascent + descent > section.PageHeight - section.BottomMargin && y > section.TopMargin)
            {
                NewPage();
            }

            double width = line.Sum(p => p.Advance) - line.Select(p => p.Advance - p.Width).LastOrDefault();
            var alignment = paragraph.ParagraphFormat.HorizontalAlignment;
            double x = section.LeftMargin + Math.Max(0, alignment == HorizontalAlignment.Center ? (LineWidth - width) / 2
                : alignment == HorizontalAlignment.Right ? LineWidth - width : 0);
            double baseline = y + ascent;
            foreach (var piece in line)
            {
                if (piece.Picture != null)
                {
                    var image = XImage.FromStream(() => new MemoryStream(piece.Picture.ImageBytes, false));
                    graphics.DrawImage(image, x, baseline - piece.Picture.Height, piece.Picture.Width, piece.Picture.Height);
                }
                else
                {
                    // All text is drawn black in this stub; the run's font color, which
                    // Syncfusion's renderer uses, is not read.
                    graphics.DrawString(piece.Text, piece.Font, XBrushes.Black, x, baseline, XStringFormats.BaseLineLeft);
                }
                x += piece.Advance;
            }
            y = baseline + descent;
        }

        // The run's font, else the Normal style's.
        private XFont Font(WCharacterFormat format)
        {
            var normal = document.Styles.FindByName("Normal").CharacterFormat;
            string name = format?.FontName ?? normal.FontName ?? DefaultFontName;
            float size = format?.FontSize ?? normal.FontSize ?? DefaultFontSize;
            bool bold = format?.Bold ?? false;
            bool italic = format?.Italic ?? false;
            var style = (bold ? XFontStyle.Bold : XFontStyle.Regular) | (italic ? XFontStyle.Italic : XFontStyle.Regular);
            return new XFont(Face(name, bold, italic), size, style, new XPdfFontOptions(PdfFontEncoding.Unicode));
        }

        private string Face(string name, bool bold, bool italic)
            => faces.TryGetValue((name, bold, italic), out string face)
                ? face : faces[(name, bold, italic)] = FindFace(name, bold, italic);

        // The face for a font: installed, else handed over by the SubstituteFont handlers, else an installed fallback.
        private string FindFace(string name, bool bold, bool italic)
        {
            string face = FontResolver.FindInstalled(name, bold, italic);
            if (face == null)
            {
                var style = (bold ? FontStyle.Bold : FontStyle.Regular) | (italic ? FontStyle.Italic : FontStyle.Regular);
                using (var stream = document.FontSettings.RaiseSubstituteFont(document, name, style))
                {
                    face = stream == null ? null : FontResolver.Register(stream);
                }
            }
            return face ?? FontResolver.Fallback(bold, italic);
        }
    }
}
