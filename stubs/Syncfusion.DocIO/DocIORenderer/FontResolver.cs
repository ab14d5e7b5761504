// Stand-in for Syncfusion DocIORenderer: the fonts behind the PDF. Installed fonts are found with SixLabors.Fonts
// (which PdfSharpCore brings); fonts handed over by a SubstituteFont handler are kept in memory. PdfSharpCore asks for
// them by face key: "file:" and a path, or "data:" and a hash of the font data.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using PdfSharpCore.Fonts;
using SixLabors.Fonts;

namespace Syncfusion.DocIORenderer
{
    internal sealed class FontResolver : IFontResolver
    {
        private static readonly ConcurrentDictionary<string, byte[]> Faces = new ConcurrentDictionary<string, byte[]>();

        // Families taken, in this order, when a document's font is neither installed nor handed over.
        private static readonly string[] FallbackFamilies = { "DejaVu Sans", "Liberation Sans", "Noto Sans", "Arial" };

        private static readonly FontResolver Instance = new FontResolver();

        /// <summary>Makes this PdfSharpCore's font resolver (setting the same one again changes nothing).</summary>
        public static void Install() => GlobalFontSettings.FontResolver = Instance;

        /// <summary>The key of the installed face of the family nearest the style; null if none is installed.</summary>
        public static string FindInstalled(string family, bool bold, bool italic)
        {
            if (!SystemFonts.TryGet(family, out var found))
            {
                return null;
            }
            var wanted = (bold ? FontStyle.Bold : FontStyle.Regular) | (italic ? FontStyle.Italic : FontStyle.Regular);
            var styles = found.GetAvailableStyles().ToList();
            var style = styles.Contains(wanted) ? wanted : styles.Contains(FontStyle.Regular) ? FontStyle.Regular : styles[0];
            return found.CreateFont(12, style).TryGetPath(out string path) ? "file:" + path : null;
        }

        /// <summary>The key of an installed face (else a handed-over one) for a font that cannot be had.</summary>
        public static string Fallback(bool bold, bool italic)
            => FallbackFamilies.Concat(SystemFonts.Families.Select(f => f.Name))
                .Select(family => FindInstalled(family, bold, italic)).FirstOrDefault(key => key != null)
                ?? Faces.Keys.FirstOrDefault(key => key.StartsWith("data:", StringComparison.Ordinal))
                ?? throw new InvalidOperationException("No font is installed to write the PDF with.");

        /// <summary>Keeps font data handed over by a SubstituteFont handler and returns its key.</summary>
        public static string Register(Stream stream)
        {
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            byte[] data = buffer.ToArray();
            string key = "data:" + Convert.ToHexString(SHA256.HashData(data));
            Faces[key] = data;
            return key;
        }

        /// <summary>Forgets the font data loaded so far.</summary>
        public static void Clear() => Faces.Clear();

        public string DefaultFontName => Fallback(false, false);

        /// <summary>The family names PdfSharpCore asks for are face keys already (fonts are made with them).</summary>
        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            => new FontResolverInfo(familyName);

        public byte[] GetFont(string faceName)
            => Faces.GetOrAdd(faceName, key => File.ReadAllBytes(key.Substring("file:".Length)));
    }
}
