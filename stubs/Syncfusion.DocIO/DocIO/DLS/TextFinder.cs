// Stand-in for Syncfusion DocIO: finding text within the paragraphs of a document (body and text boxes; a match may
// span the runs of one paragraph) and replacing it with text or with body content.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Syncfusion.DocIO.DLS
{
    public class TextSelection
    {
        private readonly WParagraph paragraph;
        private readonly int start;

        internal TextSelection(WParagraph paragraph, int start, string selectedText)
        {
            this.paragraph = paragraph;
            this.start = start;
            SelectedText = selectedText;
        }

        public string SelectedText { get; }

        /// <summary>Joins the text ranges the selection spans into one range (of the paragraph) and returns it.</summary>
        public WTextRange GetAsOneRange() => TextFinder.IsolateRange(paragraph, start, start + SelectedText.Length);
    }

    internal static class TextFinder
    {
        /// <summary>The paragraphs of a body in order, those of a text box right after the paragraph holding it.</summary>
        public static IEnumerable<WParagraph> Paragraphs(TextBody body)
            => body.Items.List.OfType<WParagraph>().SelectMany(paragraph => new[] { paragraph }
                .Concat(paragraph.Items.List.OfType<WTextBox>().SelectMany(textBox => Paragraphs(textBox.Body))));

        /// <summary>
        /// Only paragraphs of section bodies and their text boxes are searched, by Find and Replace
        /// alike, so text in table cells is never matched; DocIO also searches tables.
        /// </summary>
        public static TextSelection Find(WordDocument document, string given, bool caseSensitive, bool wholeWord)
        {
            var pattern = Pattern(given, caseSensitive, wholeWord);
            return document.Sections.List.SelectMany(section => Paragraphs(section.Body))
                .Select(paragraph => (paragraph, match: pattern.Match(paragraph.Text)))
                .Where(found => found.match.Success)
                .Select(found => new TextSelection(found.paragraph, found.match.Index, found.match.Value))
                .FirstOrDefault();
        }

        public static int Replace(WordDocument document, string given, string replacement, bool caseSensitive, bool wholeWord)
            => ForEachMatch(document, given, caseSensitive, wholeWord, (paragraph, range, index) =>
            {
                range.Text = replacement;
                return (paragraph, index + replacement.Length);
            });

        /// <summary>
        /// Replaces each match by a copy of the part's items: the paragraph is split at the match, the text before stays,
        /// the copies follow, then a paragraph with the text after; a side left empty is dropped.
        /// </summary>
        public static int Replace(WordDocument document, string given, TextBodyPart part, bool caseSensitive, bool wholeWord)
            => ForEachMatch(document, given, caseSensitive, wholeWord, (paragraph, range, index) =>
            {
                var items = paragraph.Items.List;
                var body = (TextBody)paragraph.Owner;
                var after = new WParagraph(paragraph.Document);
                after.ParagraphFormat.HorizontalAlignment = paragraph.ParagraphFormat.HorizontalAlignment;
                int first = items.IndexOf(range);
                items.GetRange(first + 1, items.Count - first - 1).ForEach(after.Items.Add);
                items.RemoveRange(first, items.Count - first);

                int position = body.Items.List.IndexOf(paragraph) + 1;
                part.BodyItems.List.ForEach(item => body.Items.Insert(position++, item.Clone()));
                body.Items.Insert(position, after);
                body.Items.List.RemoveAll(item => (item == paragraph || item == after) && IsEmpty((WParagraph)item));
                return (after, 0);
            });

        private static bool IsEmpty(WParagraph paragraph)
            => paragraph.Items.List.TrueForAll(item => item is WTextRange range && range.Text.Length == 0);

        // Calls replace for each match, made one text range; it gives the paragraph and position to go on from.
        private static int ForEachMatch(WordDocument document, string given, bool caseSensitive, bool wholeWord,
            Func<WParagraph, WTextRange, int, (WParagraph, int)> replace)
        {
            var pattern = Pattern(given, caseSensitive, wholeWord);
            int count = 0;
            foreach (var start in document.Sections.List.SelectMany(section => Paragraphs(section.Body)).ToList())
            {
                var paragraph = start;
                for (var match = pattern.Match(paragraph.Text); match.Success; count++)
                {
                    int position;
                    var range = IsolateRange(paragraph, match.Index, match.Index + match.Length);
                    (paragraph, position) = replace(paragraph, range, match.Index);
                    match = pattern.Match(paragraph.Text, position);
                }
            }
            return count;
        }

        // A whole word match may not be joined by a word character on a side where its own edge is a word character.
        private static Regex Pattern(string given, bool caseSensitive, bool wholeWord)
        {
            if (string.IsNullOrEmpty(given))
            {
                throw new ArgumentException("The text to find is empty.", nameof(given));
            }
            string pattern = Regex.Escape(given);
            if (wholeWord)
            {
                pattern = (Regex.IsMatch(given, @"^\w") ? @"(?<!\w)" : "") + pattern;
                pattern += Regex.IsMatch(given, @"\w$") ? @"(?!\w)" : "";
            }
            return new Regex(pattern, caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
        }

        /// <summary>Makes the text between start and end one text range (formatted as its first) and returns it.</summary>
        public static WTextRange IsolateRange(WParagraph paragraph, int start, int end)
        {
            int first = SplitAt(paragraph, start);
            int last = SplitAt(paragraph, end);
            var items = paragraph.Items.List;
            var range = (WTextRange)items[first];
            range.Text = string.Concat(items.Skip(first).Take(last - first).Cast<WTextRange>().Select(r => r.Text));
            items.RemoveRange(first + 1, last - first - 1);
            return range;
        }

        // Ensures an item boundary at a text position (splitting a text range there); returns the index of the item
        // starting at it.
        private static int SplitAt(WParagraph paragraph, int position)
        {
            var items = paragraph.Items.List;
            for (int i = 0, offset = 0; i < items.Count; offset += items[i] is WTextRange range ? range.Text.Length : 1, i++)
            {
                if (offset == position)
                {
                    return i;
                }
                if (items[i] is WTextRange head && position < offset + head.Text.Length)
                {
                    paragraph.Items.Insert(i + 1, new WTextRange(head.Text.Substring(position - offset), head.CharacterFormat));
                    head.Text = head.Text.Substring(0, position - offset);
                    return i + 1;
                }
            }
            return items.Count;
        }
    }
}
