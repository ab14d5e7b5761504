// Stand-in for Syncfusion.Drawing: the style of a font asked for in a font substitution.
using System;

namespace Syncfusion.Drawing
{
    [Flags]
    public enum FontStyle { Regular = 0, Bold = 1, Italic = 2 }
}
