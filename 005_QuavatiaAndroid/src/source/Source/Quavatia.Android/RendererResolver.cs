using Quavatia.Util;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Dependency(typeof(Quavatia.Droid.RendererResolver))]

namespace Quavatia.Droid
{
    /// <summary>Tells whether Android has made a renderer for a view yet.</summary>
    public class RendererResolver : IRendererResolver
    {
        public bool HasRenderer(VisualElement element)
        {
            return Platform.GetRenderer(element) != null;
        }
    }
}
