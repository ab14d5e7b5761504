/*
 * Lists four tooltip placements; Bottom comes first, so it is the enum's default value zero.
 */
using Xamarin.Forms;

namespace Quavatia.Effects
{
    public enum TooltipPosition
    {
        Bottom,
        Right,
        Left,
        Top
    }
}
