// Stand-in for Syncfusion DocIO: the file formats a WordDocument is opened from.
namespace Syncfusion.DocIO
{
    public enum FormatType { Docx }
}
