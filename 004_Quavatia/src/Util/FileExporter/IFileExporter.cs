/*
 * Describes one export format: GetStream produces the file content on demand as a MemoryStream,
 * alongside a selection flag and display labels and icon.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Quavatia.Util.FileExporter
{
    public interface IFileExporter
    {
        Func<Task<MemoryStream>> GetStream { get; }
        bool IsSelected { get; set; }
        string ExtensionShortLabel { get; }
        string ExtensionLongLabel { get; }
        string Icon { get; }
        string IconFontFamily { get; }
    }
}
