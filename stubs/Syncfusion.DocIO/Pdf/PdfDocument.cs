// Stand-in for Syncfusion.Pdf: the PDF a Word document was converted to (written by PdfSharpCore).
using System.IO;
using Syncfusion.DocIORenderer;

namespace Syncfusion.Pdf
{
    public class PdfDocument
    {
        private readonly PdfSharpCore.Pdf.PdfDocument document;

        internal PdfDocument(PdfSharpCore.Pdf.PdfDocument document) => this.document = document;

        /// <summary>Writes the PDF to the stream, which stays open.</summary>
        public void Save(Stream stream) => document.Save(stream, false);

        public void Close(bool completely) => document.Dispose();

        /// <summary>Forgets the font data loaded for writing PDFs.</summary>
        public static void ClearFontCache() => FontResolver.Clear();
    }
}
