// Stand-in for Syncfusion.OfficeChart: the image format charts are rendered in on conversion.
namespace Syncfusion.OfficeChart
{
    public enum ExportImageFormat { Png }
}
