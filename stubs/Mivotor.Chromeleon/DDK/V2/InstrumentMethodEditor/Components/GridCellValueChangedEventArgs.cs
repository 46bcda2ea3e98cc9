// Stand-in for the host kit's arguments of a grid's changed cell (V2 editor components).
using System;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class GridCellValueChangedEventArgs : EventArgs
    {
        public GridCellValueChangedEventArgs(int rowIndex, int columnIndex)
        {
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public int RowIndex { get; private set; }
        public int ColumnIndex { get; private set; }
    }
}
