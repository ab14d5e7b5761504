/*
 * Fills DOCX templates embedded in the app assembly and renders them to PDF. A template is opened
 * from resources, and FindAndReplace swaps each placeholder for text or a picture, chosen by the
 * first letter of its key. SaveDocumentAsPDF converts the result, can route one font name to
 * embedded font files, and disposes the Word document.
 */
namespace Quavatia.Util
{
    using Syncfusion.DocIO;
    using Syncfusion.DocIO.DLS;
    using Syncfusion.DocIORenderer;
    using Syncfusion.Drawing;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;

    public static class WordUtil
    {
        public static WordDocument OpenDocument(string fileName)
        {
            WordDocument doc = null;
            // Looks up Quavatia.Resx.Templates.<fileName> among the embedded resources; the stream
            // is disposed once the document has been constructed.
            using (var stream = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream($"Quavatia.Resx.Templates.{fileName}"))
            {
                doc = new WordDocument(stream, FormatType.Docx);
            }
            return doc;
        }

        public static WordDocument FindAndReplace(this WordDocument doc, Dictionary<string, object> keyValuePairs)
        {
            foreach (var keyValuePair in keyValuePairs)
            {
                switch (keyValuePair.Key.ToCharArray()[0])
                {
                    case 'T': //TEXT
                        if(keyValuePair.Value is string value) ReplaceText(doc, keyValuePair.Key, value);
                        break;
                    case 'I': //IMAGE
                        ReplaceTextWithImage(doc, keyValuePair.Key, keyValuePair.Value);
                        break;
                }
            }
            return doc;
        }

        public static void ReplaceText(this WordDocument doc, string find, string replace) => doc.Replace(find, replace, true, true);

        public static void ReplaceTextWithImage(this WordDocument doc, string find, object replaceImage)
        {
            var selection = doc.Find(find, true, true);

            if (selection == null) return;

            WTextRange txtrange = selection.GetAsOneRange();

            // An enclosing text box, if one is found within a few levels, supplies the area the
            // picture is scaled into.
            var textBoxOwner = txtrange.FindTextBoxOwner(5);

            var format = textBoxOwner?.TextBoxFormat;

            WParagraph paragraph = new WParagraph(doc);

            // Only a resource name or a stream is accepted; any other value leaves the placeholder
            // in place.
            if (!(replaceImage is string) && !(replaceImage is Stream)) return;

            Stream stream = replaceImage switch
            {
                string name => typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream($"Quavatia.Resx.Images.{name}"),
                Stream image => image,
                _ => null
            };

            try
            {
                if (selection != null && stream != null)
                {
                    WPicture picture = paragraph.AppendPicture(stream) as WPicture;

                    if (format != null)
                    {
                        float scaleWidthRatio = (format.Width - format.InternalMargin.Left - format.InternalMargin.Right) / picture.Width;
                        float scaleHeightRatio = (format.Height - format.InternalMargin.Top - format.InternalMargin.Bottom) / picture.Height;
                        // The smaller ratio is used so the picture fits the box's inner area
                        // without distortion. A box 200 wide with margins of 10 on each side
                        // leaves 180, so a 360-wide picture gets 0.5; if the height ratio is 1.2,
                        // both scales are multiplied by 0.5.
                        float scaleRatio = Math.Min(scaleWidthRatio, scaleHeightRatio);
                        picture.WidthScale *= scaleRatio;
                        picture.HeightScale *= scaleRatio;
                    }
                    picture.HorizontalAlignment = ShapeHorizontalAlignment.Center;
                    picture.VerticalAlignment = ShapeVerticalAlignment.Center;
                    TextBodyPart bodypart = new TextBodyPart(doc);
                    paragraph.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Center;
                    bodypart.BodyItems.Add(paragraph);
                    // The body part holding the centred picture replaces the placeholder text.
                    doc.Replace(selection.SelectedText, bodypart, true, true);
                }
            }
            finally
            {
                // Disposes the stream in every case, including a stream passed in by the caller,
                // so callers must not reuse it.
                stream?.Dispose();
            }
        }

        /// <summary>
        /// Finds the text box owner.
        /// </summary>
        private static WTextBox FindTextBoxOwner(this WTextRange textRange, int maximumAncestorLevel)
        {
            Entity owner = textRange.Owner;
            int i = 0;
            // Walks up the owner chain. With a limit of 5 it checks the direct owner and at most
            // six further ancestors, and it returns null if none of them is a text box.
            while (owner != null && !(owner is WTextBox))
            {
                if (i > maximumAncestorLevel)
                {
                    break;
                }
                else
                {
                    owner = owner.Owner;
                    i++;
                }
            }

            return owner as WTextBox;
        }

        public static MemoryStream SaveDocumentAsPDF(this WordDocument doc, FontRequest fontRequest = null)
        {
            SubstituteFontEventHandler substituteFontEvent = null;

            // Makes the requested font the font of the Normal style and supplies its faces from
            // embedded resources during conversion.
            if (fontRequest != null)
            {
                IWSection section = doc.Sections[0];
                IWParagraph paragraph = section.AddParagraph();
                var style = (doc.Styles.FindByName("Normal") as WParagraphStyle);
                style.CharacterFormat.FontName = fontRequest.FontName;

                substituteFontEvent = GetSubstituteFontEventHandler(fontRequest);

                doc.FontSettings.SubstituteFont += substituteFontEvent;
            }

            var renderer = new DocIORenderer();
            renderer.Settings.ChartRenderingOptions.ImageFormat = Syncfusion.OfficeChart.ExportImageFormat.Png; //SRGB.JPEG compresses too much
            renderer.Settings.EmbedFonts = true;

            var document = renderer.ConvertToPDF(doc);

            // The handler is detached once conversion is done, before the document is disposed.
            if (substituteFontEvent != null) doc.FontSettings.SubstituteFont -= substituteFontEvent;

            renderer.Dispose();
            // The WordDocument is disposed here, so callers cannot use it after this call.
            doc.Dispose();

            var memoryStream = new MemoryStream();
            // This method does not rewind the stream; PDFFileExporter sets Position to 0 before
            // use.
            document.Save(memoryStream);
            document.Close(true);
            Syncfusion.Pdf.PdfDocument.ClearFontCache();

            return memoryStream;
        }

        private static SubstituteFontEventHandler GetSubstituteFontEventHandler(FontRequest fontRequest) =>
            (sender, args) =>
            {
                string fontResourceName = null;

                // Only the requested font name is substituted. A style other than Regular, Bold or
                // Italic, such as a combined one, matches no case and supplies no stream.
                if (args.OriginalFontName == fontRequest.FontName)
                {
                    switch (args.FontStyle)
                    {
                        case FontStyle.Regular:
                            fontResourceName = fontRequest.RegularResourceName;
                            break;
                        case FontStyle.Bold:
                            fontResourceName = fontRequest.BoldResourceName;
                            break;
                        case FontStyle.Italic:
                            fontResourceName = fontRequest.ItalicResourceName;
                            break;
                    }
                    if (fontResourceName != null)
                        args.AlternateFontStream = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream($"Quavatia.Resx.Fonts.{fontResourceName}");
                }
            };
    }
}
