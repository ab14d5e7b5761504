// Stand-in for Xamarin.Forms: the controls the app uses (Label with FormattedString/Span, Image with ImageSource,
// Entry, Editor, Picker, CheckBox, BoxView, ProgressBar) and their enums. Text is measured by an estimate (no fonts are loaded).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms
{
    [Flags]
    public enum FontAttributes
    {
        None = 0,
        Bold = 1 << 0,
        Italic = 1 << 1,
    }

    public enum TextAlignment
    {
        Start,
        Center,
        End,
    }

    public enum LineBreakMode
    {
        NoWrap,
        WordWrap,
        CharacterWrap,
        HeadTruncation,
        TailTruncation,
        MiddleTruncation,
    }

    [Flags]
    public enum TextDecorations
    {
        None = 0,
        Underline = 1 << 0,
        Strikethrough = 1 << 1,
    }

    public enum TextTransform
    {
        None,
        Default,
        Lowercase,
        Uppercase,
    }

    public enum TextType
    {
        Text,
        Html,
    }

    public enum ReturnType
    {
        Default,
        Done,
        Go,
        Next,
        Search,
        Send,
    }

    public enum Aspect
    {
        AspectFit,
        AspectFill,
        Fill,
    }

    public enum EditorAutoSizeOption
    {
        Disabled = 0,
        TextChanges = 1,
    }

    /// <summary>The text size estimate used instead of a platform's text measuring.</summary>
    static class TextMetrics
    {
        public const double DefaultFontSize = 14;

        /// <summary>
        /// A character is taken as 0.55 of the font size wide, plus CharacterSpacing/16 of it, and
        /// a line as LineHeight times the font size (1.2 when unset). At size 14 and width 100 this
        /// gives 7.7 per character, 12 characters per wrapped line and 16.8 per line. Font family
        /// and attributes play no part.
        /// </summary>
        public static Size Measure(string text, double fontSize, double characterSpacing, double lineHeight, LineBreakMode lineBreakMode,
            int maxLines, double widthConstraint)
        {
            if (string.IsNullOrEmpty(text))
                return Size.Zero;
            if (fontSize <= 0)
                fontSize = DefaultFontSize;
            double charWidth = fontSize * 0.55 + characterSpacing / 16 * fontSize;
            double lineHeightPx = fontSize * (lineHeight > 0 ? lineHeight : 1.2);
            bool wraps = lineBreakMode == LineBreakMode.WordWrap || lineBreakMode == LineBreakMode.CharacterWrap;
            // Only the two wrap modes use the width to split paragraphs. NoWrap and the truncation
            // modes keep each paragraph on one line, and their width is clipped to the constraint
            // further down.
            int charsPerLine = wraps && widthConstraint > 0 && !double.IsInfinity(widthConstraint)
                ? Math.Max(1, (int)Math.Floor(widthConstraint / charWidth)) : int.MaxValue;

            int lines = 0;
            int longest = 0;
            foreach (var paragraph in text.Replace("\r\n", "\n").Split('\n'))
            {
                int length = paragraph.Length;
                if (length <= charsPerLine)
                {
                    lines++;
                    longest = Math.Max(longest, length);
                    continue;
                }
                lines += (int)Math.Ceiling(length / (double)charsPerLine);
                longest = Math.Max(longest, charsPerLine);
            }
            if (maxLines > 0)
                lines = Math.Min(lines, maxLines);
            else if (!wraps)
                lines = Math.Min(lines, text.Count(c => c == '\n') + 1);
            double width = longest * charWidth;
            if (!wraps && !double.IsInfinity(widthConstraint) && widthConstraint > 0)
                width = Math.Min(width, widthConstraint);
            return new Size(width, lines * lineHeightPx);
        }

        public static string Transform(string text, TextTransform transform)
        {
            if (text == null)
                return null;
            switch (transform)
            {
                case TextTransform.Lowercase:
                    return text.ToLowerInvariant();
                case TextTransform.Uppercase:
                    return text.ToUpperInvariant();
                default:
                    return text;
            }
        }
    }

    [ContentProperty(nameof(Text))]
    public class Span : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Span), "");

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }

    [ContentProperty(nameof(Spans))]
    public class FormattedString : Element
    {
        readonly ObservableCollection<Span> spans = new ObservableCollection<Span>();

        public FormattedString()
        {
            spans.CollectionChanged += OnSpansChanged;
        }

        public IList<Span> Spans => spans;

        public override string ToString()
        {
            return string.Concat(spans.Select(span => span.Text));
        }

        void OnSpansChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (Span span in e.OldItems)
                {
                    span.PropertyChanged -= OnSpanPropertyChanged;
                    RemoveLogicalChild(span);
                }
            }
            if (e.NewItems != null)
            {
                foreach (Span span in e.NewItems)
                {
                    span.PropertyChanged += OnSpanPropertyChanged;
                    AddLogicalChild(span);
                }
            }
            OnPropertyChanged(nameof(Spans));
        }

        void OnSpanPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Spans));
        }
    }

    [ContentProperty(nameof(Text))]
    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Label), null,
            propertyChanged: OnTextLayoutChanged);
        public static readonly BindableProperty FormattedTextProperty = BindableProperty.Create(nameof(FormattedText), typeof(FormattedString), typeof(Label),
            null, propertyChanging: (bindable, oldValue, newValue) =>
            {
                if (oldValue is FormattedString old)
                {
                    old.PropertyChanged -= ((Label)bindable).OnFormattedTextChanged;
                    ((Label)bindable).RemoveLogicalChild(old);
                }
            },
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var label = (Label)bindable;
                if (newValue is FormattedString formatted)
                {
                    formatted.PropertyChanged += label.OnFormattedTextChanged;
                    label.AddLogicalChild(formatted);
                }
                label.InvalidateMeasure();
            });
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(Label), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(Label),
            TextMetrics.DefaultFontSize, propertyChanged: OnTextLayoutChanged);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(Label), null,
            propertyChanged: OnTextLayoutChanged);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes),
            typeof(Label), FontAttributes.None, propertyChanged: OnTextLayoutChanged);
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(nameof(HorizontalTextAlignment),
            typeof(TextAlignment), typeof(Label), TextAlignment.Start);
        public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.Create(nameof(VerticalTextAlignment),
            typeof(TextAlignment), typeof(Label), TextAlignment.Start);
        public static readonly BindableProperty LineBreakModeProperty = BindableProperty.Create(nameof(LineBreakMode), typeof(LineBreakMode), typeof(Label),
            LineBreakMode.WordWrap, propertyChanged: OnTextLayoutChanged);
        public static readonly BindableProperty LineHeightProperty = BindableProperty.Create(nameof(LineHeight), typeof(double), typeof(Label), -1d,
            propertyChanged: OnTextLayoutChanged);
        public static readonly BindableProperty MaxLinesProperty = BindableProperty.Create(nameof(MaxLines), typeof(int), typeof(Label), -1,
            propertyChanged: OnTextLayoutChanged);
        public static readonly BindableProperty CharacterSpacingProperty = BindableProperty.Create(nameof(CharacterSpacing), typeof(double), typeof(Label),
            0d, propertyChanged: OnTextLayoutChanged);
        public static readonly BindableProperty TextDecorationsProperty = BindableProperty.Create(nameof(TextDecorations), typeof(TextDecorations),
            typeof(Label), TextDecorations.None);
        public static readonly BindableProperty TextTransformProperty = BindableProperty.Create(nameof(TextTransform), typeof(TextTransform),
            typeof(Label), TextTransform.Default, propertyChanged: OnTextLayoutChanged);
        public static readonly BindableProperty TextTypeProperty = BindableProperty.Create(nameof(TextType), typeof(TextType), typeof(Label),
            TextType.Text, propertyChanged: OnTextLayoutChanged);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Label),
            default(Thickness), propertyChanged: OnTextLayoutChanged);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public FormattedString FormattedText
        {
            get { return (FormattedString)GetValue(FormattedTextProperty); }
            set { SetValue(FormattedTextProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public string FontFamily
        {
            get { return (string)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        public FontAttributes FontAttributes
        {
            get { return (FontAttributes)GetValue(FontAttributesProperty); }
            set { SetValue(FontAttributesProperty, value); }
        }

        public TextAlignment HorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }

        public TextAlignment VerticalTextAlignment
        {
            get { return (TextAlignment)GetValue(VerticalTextAlignmentProperty); }
            set { SetValue(VerticalTextAlignmentProperty, value); }
        }

        public LineBreakMode LineBreakMode
        {
            get { return (LineBreakMode)GetValue(LineBreakModeProperty); }
            set { SetValue(LineBreakModeProperty, value); }
        }

        public double LineHeight
        {
            get { return (double)GetValue(LineHeightProperty); }
            set { SetValue(LineHeightProperty, value); }
        }

        public int MaxLines
        {
            get { return (int)GetValue(MaxLinesProperty); }
            set { SetValue(MaxLinesProperty, value); }
        }

        public double CharacterSpacing
        {
            get { return (double)GetValue(CharacterSpacingProperty); }
            set { SetValue(CharacterSpacingProperty, value); }
        }

        public TextDecorations TextDecorations
        {
            get { return (TextDecorations)GetValue(TextDecorationsProperty); }
            set { SetValue(TextDecorationsProperty, value); }
        }

        public TextTransform TextTransform
        {
            get { return (TextTransform)GetValue(TextTransformProperty); }
            set { SetValue(TextTransformProperty, value); }
        }

        public TextType TextType
        {
            get { return (TextType)GetValue(TextTypeProperty); }
            set { SetValue(TextTypeProperty, value); }
        }

        public Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        /// <summary>
        /// Html text is measured as plain text with its tags stripped, not rendered. The minimum
        /// size's width is capped at FontSize.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var padding = Padding;
            var text = FormattedText?.ToString() ?? Text;
            if (TextType == TextType.Html && text != null)
                text = System.Text.RegularExpressions.Regex.Replace(text, "<[^>]*>", string.Empty);
            text = TextMetrics.Transform(text, TextTransform);
            var size = TextMetrics.Measure(text, FontSize, CharacterSpacing, LineHeight, LineBreakMode, MaxLines,
                widthConstraint - padding.HorizontalThickness);
            var request = new Size(size.Width + padding.HorizontalThickness, size.Height + padding.VerticalThickness);
            return new SizeRequest(request, new Size(Math.Min(request.Width, FontSize), request.Height));
        }

        static void OnTextLayoutChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((Label)bindable).InvalidateMeasure();
        }

        void OnFormattedTextChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(FormattedText));
            InvalidateMeasure();
        }
    }

    [TypeConverter(typeof(ImageSourceConverter))]
    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file)
        {
            return new FileImageSource { File = file };
        }

        /// <summary>
        /// Every string becomes a FileImageSource here, while Xamarin.Forms turns an absolute URI
        /// with a scheme other than file into a UriImageSource.
        /// </summary>
        public static implicit operator ImageSource(string source)
        {
            return source == null ? null : FromFile(source);
        }
    }

    public sealed class FileImageSource : ImageSource
    {
        public static readonly BindableProperty FileProperty = BindableProperty.Create(nameof(File), typeof(string), typeof(FileImageSource), null);

        public string File
        {
            get { return (string)GetValue(FileProperty); }
            set { SetValue(FileProperty, value); }
        }

        public override string ToString()
        {
            return "File: " + File;
        }
    }

    public sealed class ImageSourceConverter : TypeConverter
    {
        /// <summary>
        /// Web addresses written in XAML also end up as file sources in this stub, as with the
        /// implicit conversion.
        /// </summary>
        public override object ConvertFromInvariantString(string value)
        {
            return value == null ? null : ImageSource.FromFile(value);
        }
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(Image), null,
            propertyChanged: (bindable, oldValue, newValue) => ((Image)bindable).InvalidateMeasure());
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(Image), Aspect.AspectFit);
        public static readonly BindableProperty IsAnimationPlayingProperty = BindableProperty.Create(nameof(IsAnimationPlaying), typeof(bool), typeof(Image),
            false);

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Aspect Aspect
        {
            get { return (Aspect)GetValue(AspectProperty); }
            set { SetValue(AspectProperty, value); }
        }

        public bool IsAnimationPlaying
        {
            get { return (bool)GetValue(IsAnimationPlayingProperty); }
            set { SetValue(IsAnimationPlayingProperty, value); }
        }
    }

    public class InputView : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(InputView), null,
            BindingMode.TwoWay);
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(InputView), null);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(InputView), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(InputView),
            TextMetrics.DefaultFontSize);
        public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(InputView), int.MaxValue);

        internal InputView()
        {
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        /// <summary>
        /// Measures one line of Text, or of Placeholder when Text is empty, with no wrapping. The
        /// height is never less than 2.5 times FontSize. Editor inherits this, so it stays one line
        /// tall whatever its text.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var size = TextMetrics.Measure(string.IsNullOrEmpty(Text) ? Placeholder ?? " " : Text, FontSize, 0, -1, LineBreakMode.NoWrap, 1,
                widthConstraint);
            return new SizeRequest(new Size(size.Width, Math.Max(size.Height, FontSize * 2.5)));
        }
    }

    public class Entry : InputView
    {
        public static readonly BindableProperty ReturnTypeProperty = BindableProperty.Create(nameof(ReturnType), typeof(ReturnType), typeof(Entry),
            ReturnType.Default);

        public event EventHandler Completed;

        public ReturnType ReturnType
        {
            get { return (ReturnType)GetValue(ReturnTypeProperty); }
            set { SetValue(ReturnTypeProperty, value); }
        }

        /// <summary>Reports that the user finished the entry (the return key).</summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void SendCompleted()
        {
            if (IsEnabled)
                Completed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Editor : InputView
    {
        public static readonly BindableProperty AutoSizeProperty = BindableProperty.Create(nameof(AutoSize), typeof(EditorAutoSizeOption), typeof(Editor),
            EditorAutoSizeOption.Disabled);

        /// <summary>
        /// AutoSize is stored but has no effect in this stub. In Xamarin.Forms, TextChanges makes
        /// the Editor remeasure as its text changes.
        /// </summary>
        public EditorAutoSizeOption AutoSize
        {
            get { return (EditorAutoSizeOption)GetValue(AutoSizeProperty); }
            set { SetValue(AutoSizeProperty, value); }
        }
    }

    /// <summary>
    /// Only TextColor is present; the items, selection and title of the real Picker are missing.
    /// </summary>
    public class Picker : View
    {
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(Picker), Color.Default);

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }
    }

    public class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(bool value)
        {
            Value = value;
        }

        public bool Value { get; }
    }

    public class CheckBox : View
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false,
            BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
                ((CheckBox)bindable).CheckedChanged?.Invoke(bindable, new CheckedChangedEventArgs((bool)newValue)));
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(CheckBox), Color.Default);

        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
    }

    public class BoxView : View
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(BoxView), Color.Default);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(BoxView),
            default(CornerRadius));

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(40, 40));
        }
    }

    /// <summary>
    /// Progress is clamped to 0..1 as in Xamarin.Forms, but this stub has no ProgressColor and no
    /// ProgressTo animation.
    /// </summary>
    public class ProgressBar : View
    {
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(double), typeof(ProgressBar), 0d,
            coerceValue: (bindable, value) => Math.Min(1, Math.Max(0, (double)value)));

        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }
    }
}
