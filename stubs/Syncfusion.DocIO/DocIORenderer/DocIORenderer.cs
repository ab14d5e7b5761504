// Stand-in for Syncfusion DocIORenderer: converts a Word document to a PDF (laid out by PdfLayout, written by
// PdfSharpCore).
using System;
using Syncfusion.DocIO.DLS;
using Syncfusion.OfficeChart;

namespace Syncfusion.DocIORenderer
{
    public class DocIORenderer : IDisposable
    {
        public DocIORendererSettings Settings { get; } = new DocIORendererSettings();

        public Syncfusion.Pdf.PdfDocument ConvertToPDF(WordDocument document)
        {
            FontResolver.Install();
            var pdf = new PdfSharpCore.Pdf.PdfDocument();
            new PdfLayout(document ?? throw new ArgumentNullException(nameof(document)), pdf).Run();
            return new Syncfusion.Pdf.PdfDocument(pdf);
        }

        public void Dispose() { }
    }

    public class DocIORendererSettings
    {
        public ChartRenderingOptions ChartRenderingOptions { get; } = new ChartRenderingOptions();

        /// <summary>PdfSharpCore always embeds (a subset of) each font, so the PDF holds its fonts either way.</summary>
        public bool EmbedFonts { get; set; }
    }

    public class ChartRenderingOptions
    {
        /// <summary>The format charts are drawn in; the documents converted here hold no charts.</summary>
        public ExportImageFormat ImageFormat { get; set; }
    }
}
