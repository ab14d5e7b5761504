// Stand-in for Xamarin.CommunityToolkit.UI.Views: Expander.
// The expander hosts its Header above its Content, both in its element tree (so they inherit the binding context
// and find the expander as an ancestor). A tap on the header toggles IsExpanded; collapsed, the expander measures
// as its header alone. Animations end at once here, so AnimationEasing is kept for the platform only.
using System;
using Xamarin.Forms;

[assembly: Xamarin.Forms.XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]

namespace Xamarin.CommunityToolkit.UI.Views
{
    [ContentProperty(nameof(Content))]
    public class Expander : ContentView
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View),
            typeof(Expander), null, propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).OnHeaderChanged((View)oldValue, (View)newValue));

        public static new readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View),
            typeof(Expander), null, propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).OnContentChanged((View)oldValue, (View)newValue));

        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool),
            typeof(Expander), false, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).ForceUpdateSize());

        public static readonly BindableProperty AnimationEasingProperty = BindableProperty.Create(nameof(AnimationEasing), typeof(Easing),
            typeof(Expander), null);

        readonly StackLayout parts = new StackLayout { Spacing = 0 };
        readonly TapGestureRecognizer headerTap = new TapGestureRecognizer();

        public Expander()
        {
            // Each tap on the header only flips IsExpanded in this stub, while the toolkit's
            // Expander also raises its Tapped event and runs its Command.
            headerTap.Tapped += (sender, e) => IsExpanded = !IsExpanded;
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

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public Easing AnimationEasing
        {
            get { return (Easing)GetValue(AnimationEasingProperty); }
            set { SetValue(AnimationEasingProperty, value); }
        }

        /// <summary>Measures the expander again, after its content changed size.</summary>
        public void ForceUpdateSize()
        {
            InvalidateMeasure();
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            Size header = Header != null && Header.IsVisible ? Header.Measure(widthConstraint, heightConstraint).Request : Size.Zero;
            if (!IsExpanded || Content == null || !Content.IsVisible)
                return new SizeRequest(header);

            Size content = Content.Measure(widthConstraint, Math.Max(0, heightConstraint - header.Height)).Request;
            return new SizeRequest(new Size(Math.Max(header.Width, content.Width), header.Height + content.Height));
        }

        void OnHeaderChanged(View oldHeader, View newHeader)
        {
            if (oldHeader != null)
            {
                oldHeader.GestureRecognizers.Remove(headerTap);
                parts.Children.Remove(oldHeader);
            }
            if (newHeader != null)
            {
                newHeader.GestureRecognizers.Add(headerTap);
                parts.Children.Insert(0, newHeader);
            }
            ForceUpdateSize();
        }

        void OnContentChanged(View oldContent, View newContent)
        {
            if (oldContent != null)
                parts.Children.Remove(oldContent);
            if (newContent != null)
                parts.Children.Add(newContent);
            ForceUpdateSize();
        }
    }
}
