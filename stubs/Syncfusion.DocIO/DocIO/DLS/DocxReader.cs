// Stand-in for Syncfusion DocIO: reads a .docx with DocumentFormat.OpenXml into the document model: the body's
// paragraphs with their text runs and text boxes (wps shapes), the paragraph styles' names and fonts, the default
// font and the page size and margins. Tables, headers and footers, pictures and VML shapes of the file are skipped.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using W = DocumentFormat.OpenXml.Wordprocessing;
using Wps = DocumentFormat.OpenXml.Office2010.Word.DrawingShape;

namespace Syncfusion.DocIO.DLS
{
    internal static class DocxReader
    {
        private const float EmusPerPoint = 12700f;
        private const float TwipsPerPoint = 20f;

        public static void Read(WordDocument document, Stream stream)
        {
            // Markup compatibility is resolved as Word 2010 would, so text boxes come as wps shapes, not VML fallbacks.
            var settings = new OpenSettings
            {
                MarkupCompatibilityProcessSettings = new MarkupCompatibilityProcessSettings(
                    MarkupCompatibilityProcessMode.ProcessAllParts, FileFormatVersions.Office2010)
            };
            using (var package = WordprocessingDocument.Open(stream, false, settings))
            {
                var main = package.MainDocumentPart ?? throw new InvalidDataException("The package holds no Word document.");
                ReadStyles(document, main.StyleDefinitionsPart?.Styles);
                // A single section is made for the whole body, unlike DocIO, which gives each
                // section of the file its own WSection.
                var section = new WSection(document);
                document.Sections.List.Add(section);
                var body = main.Document?.Body;
                if (body != null)
                {
                    ReadParagraphs(document, body, section.Body);
                    ReadPageSetup(section, body.GetFirstChild<SectionProperties>());
                }
            }
        }

        // The Normal style (the base of the others) with its font and size, else the document's default ones.
        private static void ReadStyles(WordDocument document, Styles styles)
        {
            var defaults = styles?.DocDefaults?.RunPropertiesDefault?.RunPropertiesBaseStyle;
            var normal = styles?.Elements<Style>().FirstOrDefault(s => s.StyleName?.Val?.Value == "Normal")?.StyleRunProperties;
            // Only this Normal style is added, while DocIO's Styles holds every style of the file.
            var style = new WParagraphStyle("Normal");
            style.CharacterFormat.FontName = normal?.RunFonts?.Ascii?.Value ?? defaults?.RunFonts?.Ascii?.Value;
            style.CharacterFormat.FontSize = Points(normal?.FontSize?.Val ?? defaults?.FontSize?.Val, 2);
            document.Styles.List.Add(style);
        }

        private static void ReadPageSetup(WSection section, SectionProperties properties)
        {
            var size = properties?.GetFirstChild<PageSize>();
            var margin = properties?.GetFirstChild<PageMargin>();
            section.PageWidth = Points(size?.Width, TwipsPerPoint) ?? section.PageWidth;
            section.PageHeight = Points(size?.Height, TwipsPerPoint) ?? section.PageHeight;
            section.TopMargin = Points(margin?.Top, TwipsPerPoint) ?? section.TopMargin;
            section.BottomMargin = Points(margin?.Bottom, TwipsPerPoint) ?? section.BottomMargin;
            section.LeftMargin = Points(margin?.Left, TwipsPerPoint) ?? section.LeftMargin;
            section.RightMargin = Points(margin?.Right, TwipsPerPoint) ?? section.RightMargin;
        }

        private static void ReadParagraphs(WordDocument document, OpenXmlElement container, TextBody target)
        {
            foreach (var element in container.Elements<Paragraph>())
            {
                var paragraph = new WParagraph(document);
                string alignment = element.ParagraphProperties?.Justification?.Val?.InnerText;
                // Justified and distributed paragraphs come out left-aligned here, while DocIO has
                // Justify and Distribute values for them.
                paragraph.ParagraphFormat.HorizontalAlignment = alignment == "center" ? HorizontalAlignment.Center
                    : alignment == "right" || alignment == "end" ? HorizontalAlignment.Right
                    : HorizontalAlignment.Left;
                // Runs may sit in hyperlinks, fields and the like too, but those of text boxes belong to the boxes.
                foreach (var run in element.Descendants<Run>().Where(r => r.Ancestors<Paragraph>().First() == element))
                {
                    ReadRun(document, run, paragraph);
                }
                target.Items.Add(paragraph);
            }
        }

        private static void ReadRun(WordDocument document, Run run, WParagraph paragraph)
        {
            var properties = run.RunProperties;
            var format = new WCharacterFormat
            {
                FontName = properties?.RunFonts?.Ascii?.Value,
                FontSize = Points(properties?.FontSize?.Val, 2),
                Bold = IsOn(properties?.Bold),
                Italic = IsOn(properties?.Italic)
            };
            foreach (var child in run.ChildElements)
            {
                if (child is W.Drawing drawing)
                {
                    ReadTextBoxes(document, drawing, paragraph);
                }
                else if (child is Text || child is TabChar || child is Break || child is CarriageReturn)
                {
                    // A tab becomes a space and every break a line feed, whereas DocIO keeps the
                    // tab character and makes a break its own Break item.
                    string text = child is Text piece ? piece.Text : child is TabChar ? " " : "\n";
                    paragraph.Items.Add(new WTextRange(text, format));
                }
            }
        }

        private static void ReadTextBoxes(WordDocument document, W.Drawing drawing, WParagraph paragraph)
        {
            var extent = drawing.Descendants<DW.Extent>().FirstOrDefault();
            foreach (var content in drawing.Descendants<TextBoxContent>())
            {
                var textBox = new WTextBox();
                var format = textBox.TextBoxFormat;
                format.Width = Points(extent?.Cx, EmusPerPoint) ?? 0;
                format.Height = Points(extent?.Cy, EmusPerPoint) ?? 0;
                var insets = content.Ancestors<Wps.WordprocessingShape>().FirstOrDefault()?.GetFirstChild<Wps.TextBodyProperties>();
                var margin = format.InternalMargin;
                margin.Left = Points(insets?.LeftInset, EmusPerPoint) ?? margin.Left;
                margin.Right = Points(insets?.RightInset, EmusPerPoint) ?? margin.Right;
                margin.Top = Points(insets?.TopInset, EmusPerPoint) ?? margin.Top;
                margin.Bottom = Points(insets?.BottomInset, EmusPerPoint) ?? margin.Bottom;
                ReadParagraphs(document, content, textBox.Body);
                paragraph.Items.Add(textBox);
            }
        }

        // A length given in units (twips, EMUs, half points) in points; null when not given.
        private static float? Points(OpenXmlSimpleType value, float unitsPerPoint)
            => float.TryParse(value?.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out float units)
                ? Math.Abs(units) / unitsPerPoint : null;

        private static bool IsOn(OnOffType value) => value != null && (value.Val == null || value.Val.Value);
    }
}
