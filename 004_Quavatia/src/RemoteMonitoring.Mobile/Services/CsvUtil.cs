/*
 * Builds delimited text from rows of cells and writes strings into an in-memory UTF-8 stream. The
 * delimiter is the current culture's list separator, so the same data uses ',' in en-US and ';' in
 * de-DE. SaveStringToStream leaves the stream open for the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Quavatia
{
    public static class CsvUtil
    {
        public static MemoryStream SaveStringToStream(string dataString)
        {
            MemoryStream stream = new MemoryStream();

            // leaveOpen true keeps the MemoryStream usable after the writer is disposed. Disposing
            // the writer flushes the text, leaving the stream positioned at its end, so a caller
            // must rewind before reading.
            using (var writer = new StreamWriter(stream, Encoding.UTF8, Encoding.UTF8.GetByteCount(dataString), true))
            {
                writer.Write(dataString);
            }

            return stream;
        }
    }

    public class CsvWriter
    {
        List<List<string>> Lines { get; } = new List<List<string>>();
        string Delimiter { get; set; } = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

        /// <summary>
        /// Starting with one empty row gives Put a row to append to.
        /// </summary>
        public CsvWriter()
        {
            LineFeed();
        }

        public void Put(string str)
        {
            Lines[Lines.Count - 1].Add(str);
        }

        /// <summary>
        /// The added rows are kept by reference, and a following Put goes into the last row of the
        /// chunk.
        /// </summary>
        public void PutChunk(List<List<string>> list)
        {
            Lines.AddRange(list);
        }
        public void LineFeed()
        {
            Lines.Add(new List<string>());
        }

        /// <summary>
        /// Every cell, including the last, is followed by the delimiter, so the row ["a","b"] with
        /// ";" becomes "a;b;" and then a newline.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            foreach (var line in Lines)
            {
                foreach (var element in line)
                {
                    sb.Append(element);
                    sb.Append(Delimiter);
                }
                sb.Append(Environment.NewLine);
            }
            return sb.ToString();
        }
    }
}
