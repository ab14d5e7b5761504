// Stand-in for Xamarin.Forms: Page and ContentPage (padding, appearing/disappearing, content laid out
// on Layout(bounds)) and the platform-specific configuration entry point Page.On<T>().
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Xamarin.Forms
{
    public interface IConfigPlatform
    {
    }

    public interface IConfigElement<out T> where T : Element
    {
        T Element { get; }
    }

    public interface IPlatformElementConfiguration<out TPlatform, out TElement> : IConfigElement<TElement>
        where TPlatform : IConfigPlatform
        where TElement : Element
    {
    }

    public interface IElementConfiguration<out TElement> where TElement : Element
    {
        IPlatformElementConfiguration<T, TElement> On<T>() where T : IConfigPlatform;
    }

    sealed class PlatformElementConfiguration<TPlatform, TElement> : IPlatformElementConfiguration<TPlatform, TElement>
        where TPlatform : IConfigPlatform
        where TElement : Element
    {
        public PlatformElementConfiguration(TElement element)
        {
            Element = element;
        }

        public TElement Element { get; }
    }

    public class Page : VisualElement, IElementConfiguration<Page>
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page),
            default(Thickness), propertyChanged: (bindable, oldValue, newValue) => ((Page)bindable).UpdateChildrenLayout());

        readonly Dictionary<Type, object> platformConfigurations = new Dictionary<Type, object>();
        bool hasAppeared;

        public Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        public IPlatformElementConfiguration<T, Page> On<T>() where T : IConfigPlatform
        {
            if (!platformConfigurations.TryGetValue(typeof(T), out var configuration))
            {
                configuration = new PlatformElementConfiguration<T, Page>(this);
                platformConfigurations.Add(typeof(T), configuration);
            }
            return (IPlatformElementConfiguration<T, Page>)configuration;
        }

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        protected virtual void LayoutChildren(double x, double y, double width, double height)
        {
            foreach (var child in LogicalChildren.OfType<View>().Where(v => v.IsVisible))
                Xamarin.Forms.Layout.LayoutChildIntoBoundingRegion(child, new Rectangle(x, y, width, height));
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            UpdateChildrenLayout();
        }

        protected void UpdateChildrenLayout()
        {
            if (Width < 0 || Height < 0)
                return;
            var padding = Padding;
            LayoutChildren(padding.Left, padding.Top, Math.Max(0, Width - padding.HorizontalThickness), Math.Max(0, Height - padding.VerticalThickness));
        }

        /// <summary>
        /// Unlike Xamarin.Forms, this stub calls only OnAppearing here, and OnDisappearing in
        /// SendDisappearing. Xamarin.Forms also raises the Appearing and Disappearing events, which
        /// this Page does not have, and passes the call on to the current child page of a page
        /// container.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendAppearing()
        {
            if (hasAppeared)
                return;
            hasAppeared = true;
            OnAppearing();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendDisappearing()
        {
            if (!hasAppeared)
                return;
            hasAppeared = false;
            OnDisappearing();
        }
    }

    [ContentProperty(nameof(Content))]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var page = (ContentPage)bindable;
                if (oldValue is View oldView)
                    page.RemoveLogicalChild(oldView);
                if (newValue is View newView)
                    page.AddLogicalChild(newView);
                page.UpdateChildrenLayout();
            });

        public View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class iOS : IConfigPlatform
    {
    }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    using FormsElement = Xamarin.Forms.Page;

    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.Create("UseSafeArea", typeof(bool), typeof(Page), false);
        public static readonly BindableProperty SafeAreaInsetsProperty = BindableProperty.Create("SafeAreaInsets", typeof(Thickness), typeof(Page),
            default(Thickness));

        public static bool GetUseSafeArea(BindableObject element)
        {
            return (bool)element.GetValue(UseSafeAreaProperty);
        }

        public static void SetUseSafeArea(BindableObject element, bool value)
        {
            element.SetValue(UseSafeAreaProperty, value);
        }

        /// <summary>The insets an iOS renderer would store; on other platforms nothing sets them, so they stay 0.</summary>
        public static Thickness SafeAreaInsets(this IPlatformElementConfiguration<iOS, FormsElement> config)
        {
            return (Thickness)config.Element.GetValue(SafeAreaInsetsProperty);
        }
    }
}
