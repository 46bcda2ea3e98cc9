// Stand-in for Syncfusion's grid settings (Syncfusion.Windows.Forms.Grid) that the peak detection grid's Designer sets.
using System;

namespace Syncfusion.Windows.Forms.Grid
{
    [Flags]
    public enum GridSelectionFlags
    {
        None = 0,
        Row = 1,
        Column = 2,
        Cell = 4,
        AlphaBlend = 8,
    }

    public enum GridDirectionType
    {
        None,
        Down,
        Right,
    }

    public enum GridSerializeCellsBehavior
    {
        SerializeAll,
        SerializeExcludeEmptyRows,
    }
}
