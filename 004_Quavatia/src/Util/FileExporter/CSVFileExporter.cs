/*
 * Describes a CSV export option whose stream comes from a caller-supplied factory, rewound so it
 * reads from the beginning.
 */
using Quavatia.ViewModels;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Quavatia.Util.FileExporter
{
    public class CSVFileExporter : IFileExporter
    {

        public CSVFileExporter(Func<Task<MemoryStream>> getStream)
        {
            // Each GetStream call runs the factory again and rewinds what it returns.
            GetStream = async () =>
            {
                var stream = await getStream();
                stream.Position = 0;
                return stream;
            };
        }

        public Func<Task<MemoryStream>> GetStream { get; }
        public bool IsSelected { get; set; }

        public string ExtensionShortLabel => "csv";

        public string ExtensionLongLabel => "Comma Separated Values";

        public string Icon => "\uF6DD";

        public string IconFontFamily => "FontAwesomeSolid";
    }
}
