/*
 * Only when DEBUG is defined do calls compile in; each attaches a PropertyChanged handler that
 * finds the changed property by name through reflection and reads its value.
 */
using System.Diagnostics;
using Xamarin.Forms;

namespace Quavatia.CustomControls
{
    internal static class DebugUtils
    {
        [Conditional("DEBUG")]
        public static void LogPropertyChanged(BindableObject bindable)
        {
            bindable.PropertyChanged += (sender, e) =>
            {
                var property = sender.GetType().GetProperty(e.PropertyName);
                var value = property?.GetValue(sender);
            };
        }
    }
}
