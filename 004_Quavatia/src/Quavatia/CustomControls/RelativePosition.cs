/*
 * Names where a view is placed relative to an anchor, with NonDefined as the zero default.
 */
namespace Quavatia.Views
{
    public enum RelativePosition
    {
        NonDefined,
        RightOfAnchor,
        LeftOfAnchor,
        AlignTop,
        AlignBottom,
        AlignToRightOf,
        AlignToLeftOf,
        AlignCenter,
        AlignTopLeft,
        AlignTopRight,
        AlignBottomLeft,
        AlignBottomRight
    }
}
