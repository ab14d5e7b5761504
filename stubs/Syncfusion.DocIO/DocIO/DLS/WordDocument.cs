// Stand-in for Syncfusion DocIO: a Word document read from a .docx (one section of paragraphs, text boxes and
// pictures), with finding and replacing text, the Normal style's font and the font substitution the renderer raises
// SubstituteFont for (each font and style the document uses that this machine does not have); the items of a document
// (each knowing the item that holds it), the bodies that hold paragraphs and the loose content that replaces text.
using System;
using System.Collections.Generic;
using System.IO;
using Syncfusion.Drawing;

namespace Syncfusion.DocIO.DLS
{
    public class WordDocument : IDisposable
    {
        public WordDocument(Stream stream, FormatType formatType)
        {
            // The package reader needs a seekable stream.
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            buffer.Position = 0;
            DocxReader.Read(this, buffer);
        }

        public WSectionCollection Sections { get; } = new WSectionCollection();

        public StyleCollection Styles { get; } = new StyleCollection();

        public FontSettings FontSettings { get; } = new FontSettings();

        /// <summary>The first occurrence of the text, or null when the document does not hold it.</summary>
        public TextSelection Find(string given, bool caseSensitive, bool wholeWord)
            => TextFinder.Find(this, given, caseSensitive, wholeWord);

        /// <summary>Replaces every occurrence of the text and returns how many there were.</summary>
        public int Replace(string given, string replace, bool caseSensitive, bool wholeWord)
            => TextFinder.Replace(this, given, replace ?? string.Empty, caseSensitive, wholeWord);

        /// <summary>Replaces every occurrence of the text by a copy of the part's paragraphs; returns how many.</summary>
        public int Replace(string given, TextBodyPart textBodyPart, bool caseSensitive, bool wholeWord)
            => TextFinder.Replace(this, given, textBodyPart, caseSensitive, wholeWord);

        public void Dispose() => Sections.List.Clear();
    }

    public interface IWSection
    {
        IWParagraph AddParagraph();
    }

    internal sealed class WSection : Entity, IWSection
    {
        public WSection(WordDocument document)
        {
            Document = document;
            Body = new TextBody(this);
        }

        public WordDocument Document { get; }

        public TextBody Body { get; }

        // Page set-up in points: A4 with 1 inch margins unless the document gives its own.
        public float PageWidth { get; set; } = 595.3f;
        public float PageHeight { get; set; } = 841.9f;
        public float TopMargin { get; set; } = 72f;
        public float BottomMargin { get; set; } = 72f;
        public float LeftMargin { get; set; } = 72f;
        public float RightMargin { get; set; } = 72f;

        public IWParagraph AddParagraph()
        {
            var paragraph = new WParagraph(Document);
            Body.Items.Add(paragraph);
            return paragraph;
        }
    }

    public class WSectionCollection
    {
        internal List<WSection> List { get; } = new List<WSection>();

        public IWSection this[int index] => List[index];
    }

    public class WParagraphStyle
    {
        internal WParagraphStyle(string name) => Name = name;

        internal string Name { get; }

        public WCharacterFormat CharacterFormat { get; } = new WCharacterFormat();
    }

    public class StyleCollection
    {
        internal List<WParagraphStyle> List { get; } = new List<WParagraphStyle>();

        public WParagraphStyle FindByName(string name)
            => List.Find(style => string.Equals(style.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public delegate void SubstituteFontEventHandler(object sender, SubstituteFontEventArgs args);

    public class SubstituteFontEventArgs : EventArgs
    {
        public string OriginalFontName { get; internal set; }

        public FontStyle FontStyle { get; internal set; }

        /// <summary>The data of a TrueType font to use instead, or null to let the renderer take an installed one.</summary>
        public Stream AlternateFontStream { get; set; }
    }

    public class FontSettings
    {
        public event SubstituteFontEventHandler SubstituteFont;

        /// <summary>Asks the handlers for a font in place of a missing one; null when none hands one over.</summary>
        internal Stream RaiseSubstituteFont(object sender, string originalFontName, FontStyle fontStyle)
        {
            var args = new SubstituteFontEventArgs { OriginalFontName = originalFontName, FontStyle = fontStyle };
            SubstituteFont?.Invoke(sender, args);
            return args.AlternateFontStream;
        }
    }

    public abstract class Entity
    {
        public Entity Owner { get; internal set; }

        /// <summary>A copy for another place (replacement content is copied for each match).</summary>
        internal virtual Entity Clone() => (Entity)MemberwiseClone();
    }

    internal sealed class TextBody : Entity
    {
        public TextBody(Entity owner)
        {
            Owner = owner;
            Items = new BodyItemCollection(this);
        }

        public BodyItemCollection Items { get; }
    }

    public class BodyItemCollection
    {
        private readonly Entity owner;

        internal BodyItemCollection(Entity owner) => this.owner = owner;

        internal List<Entity> List { get; } = new List<Entity>();

        public void Add(Entity item) => Insert(List.Count, item);

        internal void Insert(int index, Entity item)
        {
            item.Owner = owner;
            List.Insert(index, item);
        }
    }

    public class TextBodyPart
    {
        public TextBodyPart(WordDocument document) { }

        public BodyItemCollection BodyItems { get; } = new BodyItemCollection(null);
    }
}
