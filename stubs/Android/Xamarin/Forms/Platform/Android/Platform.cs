// Stand-in for Xamarin.Forms.Platform.Android: Platform, the renderers of the shown elements. Showing a page gives each
// element of it a renderer, set as the attached "Renderer" property (so the element's PropertyChanged("Renderer") fires as
// on a phone); elements that join a shown element later (a property or the measure of a shown element changes) get
// theirs then. The renderer's native view is the one the element's platform effects work on.
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }

        global::Android.Views.View View { get; }
    }

    public static class Platform
    {
        internal static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer",
            typeof(IVisualElementRenderer), typeof(Platform), null);

        private static readonly ConditionalWeakTable<Element, global::Android.Views.ViewGroup> nativeViews =
            new ConditionalWeakTable<Element, global::Android.Views.ViewGroup>();

        public static IVisualElementRenderer GetRenderer(VisualElement bindable)
        {
            return (IVisualElementRenderer)bindable?.GetValue(RendererProperty);
        }

        /// <summary>The native view of an element: made when first asked for, by its renderer or by an effect.</summary>
        internal static global::Android.Views.ViewGroup NativeViewOf(Element element)
        {
            return nativeViews.GetValue(element, _ => new global::Android.Views.ViewGroup());
        }

        /// <summary>Gives the element and all its logical descendants a renderer, where they have none yet.</summary>
        internal static void Show(Element element)
        {
            if (element is VisualElement visual && GetRenderer(visual) == null)
            {
                visual.PropertyChanged += OnShownElementPropertyChanged;
                visual.MeasureInvalidated += OnShownElementMeasureInvalidated;
                visual.SetValue(RendererProperty, new ElementRenderer(visual));
            }
            foreach (var child in element.LogicalChildren.ToArray())
                Show(child);
        }

        private static void OnShownElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != RendererProperty.PropertyName)
                Show((Element)sender);
        }

        private static void OnShownElementMeasureInvalidated(object sender, EventArgs e)
        {
            Show((Element)sender);
        }

        private sealed class ElementRenderer : IVisualElementRenderer
        {
            public ElementRenderer(VisualElement element)
            {
                Element = element;
            }

            public VisualElement Element { get; }

            public global::Android.Views.View View => NativeViewOf(Element);
        }
    }
}
