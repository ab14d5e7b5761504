/*
 * Declares the four sides Left, Right, Top and Bottom as an enum.
 */
using Xamarin.Forms;

namespace Quavatia.Behaviors
{
    public enum SideExceptions { Left, Right, Top, Bottom };
}
