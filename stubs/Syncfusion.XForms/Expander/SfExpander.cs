// Stand-in for Syncfusion.XForms.Expander (Syncfusion.Expander.XForms): SfExpander, IconPosition, DynamicSizeMode.
// The expander hosts its Header above its Content, both in its element tree (so they inherit the binding
// context), and keeps the header's icon position and colour. Expanding and collapsing follow the user's taps,
// which no view receives here, so the content stays shown.
using Xamarin.Forms;

namespace Syncfusion.XForms.Expander
{
    public enum IconPosition
    {
        Right,
        None,
    }

    public enum DynamicSizeMode
    {
        Content,
        Both,
    }

    public class SfExpander : ContentView
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View),
            typeof(SfExpander), null, propertyChanged: (bindable, oldValue, newValue) => ((SfExpander)bindable).Place((View)oldValue, (View)newValue, 0));

        public static new readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View),
            typeof(SfExpander), null, propertyChanged: (bindable, oldValue, newValue) => ((SfExpander)bindable).Place((View)oldValue, (View)newValue, 1));

        public static readonly BindableProperty HeaderIconPositionProperty = BindableProperty.Create(nameof(HeaderIconPosition),
            typeof(IconPosition), typeof(SfExpander), IconPosition.Right);

        /// <summary>
        /// Only stored here; the Syncfusion expander paints its header background with this colour.
        /// </summary>
        public static readonly BindableProperty HeaderBackgroundColorProperty = BindableProperty.Create(nameof(HeaderBackgroundColor),
            typeof(Color), typeof(SfExpander), Color.Default);

        public static readonly BindableProperty DynamicSizeModeProperty = BindableProperty.Create(nameof(DynamicSizeMode),
            typeof(DynamicSizeMode), typeof(SfExpander), DynamicSizeMode.Content);

        readonly StackLayout parts = new StackLayout { Spacing = 0 };

        public SfExpander()
        {
            LicenseCheck.OnControlCreated(this);
            base.Content = parts;
        }

        public View Header
        {
            get { return (View)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public new View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public IconPosition HeaderIconPosition
        {
            get { return (IconPosition)GetValue(HeaderIconPositionProperty); }
            set { SetValue(HeaderIconPositionProperty, value); }
        }

        public Color HeaderBackgroundColor
        {
            get { return (Color)GetValue(HeaderBackgroundColorProperty); }
            set { SetValue(HeaderBackgroundColorProperty, value); }
        }

        public DynamicSizeMode DynamicSizeMode
        {
            get { return (DynamicSizeMode)GetValue(DynamicSizeModeProperty); }
            set { SetValue(DynamicSizeModeProperty, value); }
        }

        void Place(View oldView, View newView, int slot)
        {
            if (oldView != null)
                parts.Children.Remove(oldView);
            if (newView == null)
                return;
            // The header goes first, the content after it.
            int index = slot == 0 ? 0 : parts.Children.Count;
            parts.Children.Insert(index, newView);
        }
    }
}
