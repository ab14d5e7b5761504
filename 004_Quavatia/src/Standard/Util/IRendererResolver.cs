using Xamarin.Forms;

namespace Quavatia.Util
{
    /// <summary>Tells whether the platform has made a renderer for a view yet (implemented by the platform head).</summary>
    public interface IRendererResolver
    {
        bool HasRenderer(VisualElement element);
    }
}
