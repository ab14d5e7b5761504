using System;
using System.Collections.Generic;
using System.Linq;

namespace Quavatia
{
    /// <summary>
    /// CSV reader.
    /// </summary>
    public class CsvReader
    {
        /// <summary>
        /// Detect parameters of csv file e.g. the main line feed separator and the delimiter
        /// by the given csv file content. If the line feed separator is not detectable
        /// method returns (null, null).
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static (string, string) DetectCSVParameters(string file)
        {
            // Environment.NewLine is tried first. Where it already is "\n", both entries match the
            // same text.
            var lineFeedSeparators = new string[] { Environment.NewLine, "\n" };
            var delimiters = new string[] { "\t", ",", ";" };

            string lineFeedSeparator;

            // detect line feed separator
            if (file.IndexOf(lineFeedSeparators[0]) < 0)
            {
                // Content without any line feed yields (null, null), even when it is a single
                // valid line.
                if (file.IndexOf(lineFeedSeparators[1]) < 0)
                {
                    return (null, null);
                }
                else
                {
                    // e.g. use "\n"
                    lineFeedSeparator = lineFeedSeparators[1];
                }
            }
            else
            {
                // e.g. use Environment.NewLine
                lineFeedSeparator = lineFeedSeparators[0];
            }

            // get the position of linefeed separator
            // Note: IndexOf returns the first position that is equal!
            var lineFeedSeparatorPosition = file.IndexOf(lineFeedSeparator);

            // save all characters up to linefeed separator
            var firstLine = new string(file.Take(lineFeedSeparatorPosition).ToArray());

            // Detect the delimiter by searching the first line for one of the known delimiters.
            var delimiter = "";
            // The loop body runs once: a found delimiter ends the condition and no delimiter
            // breaks out, so only the first line is searched.
            var iterator = 0;
            while (delimiter == "")
            {
                // Later entries overwrite earlier ones, so ";" beats "," and "," beats tab. For
                // example, "a\tb,c" gives ",".
                foreach (var item in delimiters)
                {
                    if (firstLine.Contains(item))
                        delimiter = item;
                }
                iterator++;
                if (delimiter == "")
                    break;
            }


            // An empty delimiter means none was found, and ParseData then keeps each line as a
            // single column.
            return (lineFeedSeparator, delimiter);


        }

        /// <summary>
        /// Parse the csv files content to an list of its row.
        /// </summary>
        /// <param name="file">The csv files content.</param>
        /// <param name="lineFeedSeparator">E.g. Environment.NewLine or '\n'</param>
        /// <param name="delimiter">The delimiter by that the rows are sepratarated.</param>
        /// <returns></returns>
        public static List<string[]> ParseData(string file, string lineFeedSeparator, string delimiter)
        {
            var parsedData = new List<string[]>();

            // Empty entries are kept, so a trailing line feed yields a last row of [""].
            var lines = file.Split(new string[] { lineFeedSeparator }, StringSplitOptions.None);

            foreach (var line in lines)
            {
                var row = delimiter == "" ? new string[] { line } : line.Split(new string[] { delimiter }, StringSplitOptions.None);
                parsedData.Add(row);
            }

            return DeleteParsingLeftovers(parsedData);
        }

        /// <summary>
        /// Parse the csv files content to an list of its row. 
        /// In this variant the lineFeedSeparator and the delimiter is 
        /// detected automatically. If it is already
        /// known the other ParseData method should be called.
        /// </summary>
        /// <param name="file">The csv files content.</param>
        /// <returns></returns>
        public static List<string[]> ParseData(string file)
        {
            var parsedData = new List<string[]>();

            // "\r\n" is listed first because Split prefers the earlier separator at the same
            // position, which keeps a stray "\r" off each line.
            var lineFeedSeparators = new string[] { "\r\n", "\n" };
            var delimiters = new string[] { "\t", ",", ";" };

            var lines = file.Split(lineFeedSeparators, StringSplitOptions.None);

            var delimiter = "";

            var iterator = 0;
            // The delimiter comes from the first line that holds any of them, with the same
            // precedence of ";" over "," over tab.
            while (delimiter == "" && iterator < lines.Length)
            {
                foreach (var item in delimiters)
                {
                    if (lines[iterator].Contains(item))
                        delimiter = item;
                }
                iterator++;
            }

            foreach (var line in lines)
            {
                var row = delimiter == "" ? new string[] { line } : line.Split(new string[] { delimiter }, StringSplitOptions.None);
                parsedData.Add(row);
            }

            return DeleteParsingLeftovers(parsedData);
        }

        /// <summary>
        /// Delete leftovers form the parsed csv file, if there are any.
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static List<string[]> DeleteParsingLeftovers(List<string[]> list)
        {
            // The last field is dropped from all rows only when every row ends in an empty field.
            // For example, "a;b;" becomes ["a","b"] and a [""] row becomes empty. An empty list is
            // returned as a new empty list.
            if (list.All(elements => elements.Last().Equals("")))
            {
                var output = new List<string[]>();
                foreach (var item in list)
                {
                    output.Add(item.Reverse().Skip(1).Reverse().ToArray());
                }
                return output;
            }
            else
            {
                return list;
            }
        }
    }
}
