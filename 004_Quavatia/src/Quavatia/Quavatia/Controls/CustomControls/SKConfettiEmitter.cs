/*
 * Lists emitter placements with explicit values zero to five: four edges, center and bounds.
 */
using SkiaSharp;

namespace Quavatia.CustomControls
{
    public enum SKConfettiEmitterSide
    {
        Top = 0,
        Left = 1,
        Right = 2,
        Bottom = 3,
        Center = 4,
        Bounds = 5,

    }
}
