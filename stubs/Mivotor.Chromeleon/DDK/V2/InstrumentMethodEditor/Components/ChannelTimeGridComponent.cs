// Stand-in for the host kit's time table grid component (V2 editor components): the time table grid telling of its changed cells and removed rows.
using System;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class ChannelTimeGridComponent : ChannelTimeGridControl
    {
        public event EventHandler<GridCellValueChangedEventArgs> GridCellValueChanged;
        public event EventHandler GridRowsRemoved;

        protected override void OnCellValueChanged(int row, int column)
        {
            GridCellValueChanged?.Invoke(this, new GridCellValueChangedEventArgs(row, column));
        }

        protected override void OnRowsRemoved()
        {
            GridRowsRemoved?.Invoke(this, EventArgs.Empty);
        }
    }
}
