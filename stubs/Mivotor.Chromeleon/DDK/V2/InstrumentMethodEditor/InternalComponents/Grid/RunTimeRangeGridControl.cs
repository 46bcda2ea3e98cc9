// Stand-in for the host kit's run time range grid (V2 editor internal components): a row per range (start, end, flush) and an empty row to add one; "Start"/"Stop" stand for the run's start and stop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.InternalComponents.Grid
{
    /// <summary>
    /// Edits a list of RunTimeRange objects in a grid with one row per range, plus a trailing empty
    /// row for adding a range. Each edit parses both time cells, which accept "Start" or "Stop" in
    /// any case, non-negative minutes in the current culture, or empty text. If either cell cannot
    /// be parsed, a warning is shown and the rows are restored. Clearing both times removes the
    /// range, and filling the empty row appends one. The rows are rebuilt after the edit, then
    /// PropertyChanged is raised. The setter keeps the list it is given and turns null into an
    /// empty list.
    /// </summary>
    public class RunTimeRangeGridControl : UserControl
    {
        private const string RunStart = "Start", RunStop = "Stop";
        private readonly DataGridView m_Grid = new DataGridView();
        private List<RunTimeRange> m_Ranges = new List<RunTimeRange>();
        private bool m_Filling;

        public RunTimeRangeGridControl()
        {
            m_Grid.Dock = DockStyle.Fill;
            m_Grid.AllowUserToAddRows = false;
            m_Grid.RowHeadersVisible = false;
            m_Grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            m_Grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Start time [min]" });
            m_Grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "End time [min]" });
            m_Grid.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "Flush" });
            m_Grid.CurrentCellDirtyStateChanged += (s, e) => { if (m_Grid.CurrentCell is DataGridViewCheckBoxCell) m_Grid.CommitEdit(DataGridViewDataErrorContexts.Commit); };
            m_Grid.CellValueChanged += Grid_CellValueChanged;
            Controls.Add(m_Grid);
            Fill();
        }

        public string StartTimeCellTipText { get; set; }
        public string EndTimeCellTipText { get; set; }
        /// <summary>Raised after a range is added, changed or removed.</summary>
        public event EventHandler PropertyChanged;

        public List<RunTimeRange> RunTimeRanges
        {
            get { return m_Ranges; }
            set
            {
                m_Ranges = value ?? new List<RunTimeRange>();
                Fill();
            }
        }

        private void Fill()
        {
            m_Filling = true;
            m_Grid.Rows.Clear();
            foreach (var range in m_Ranges)
                m_Grid.Rows.Add(range.StartTimeIsStartRun ? RunStart : Text(range.StartTime), range.EndTimeIsStopRun ? RunStop : Text(range.EndTime), range.FlushEnabled);
            m_Grid.Rows.Add("", "", false);
            foreach (DataGridViewRow row in m_Grid.Rows)
            {
                row.Cells[0].ToolTipText = StartTimeCellTipText;
                row.Cells[1].ToolTipText = EndTimeCellTipText;
            }
            m_Filling = false;
        }

        private static string Text(double? minutes)
        {
            return minutes.HasValue ? minutes.Value.ToString("0.000", CultureInfo.CurrentCulture) : "";
        }

        /// <summary>A time typed: "Start"/"Stop" (any case), minutes, or empty; anything else is refused.</summary>
        private static bool Parse(object cell, string keyword, out double? minutes, out bool isKeyword)
        {
            string text = Convert.ToString(cell, CultureInfo.CurrentCulture)?.Trim() ?? "";
            minutes = null;
            isKeyword = string.Equals(text, keyword, StringComparison.OrdinalIgnoreCase);
            if (isKeyword || text.Length == 0)
                return true;
            double value;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) || value < 0)
                return false;
            minutes = value;
            return true;
        }

        private void Grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (m_Filling || e.RowIndex < 0)
                return;
            var row = m_Grid.Rows[e.RowIndex];
            double? start, end;
            bool isStart, isStop;
            if (!Parse(row.Cells[0].Value, RunStart, out start, out isStart) || !Parse(row.Cells[1].Value, RunStop, out end, out isStop))
            {
                MessageBox.Show(this, "A time is a number of minutes, \"" + RunStart + "\" or \"" + RunStop + "\".", "Fraction collection", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Fill();
                return;
            }
            bool empty = !isStart && !start.HasValue && !isStop && !end.HasValue;
            if (e.RowIndex == m_Ranges.Count)
            {
                if (empty)
                    return;
                m_Ranges.Add(new RunTimeRange());
            }
            else if (empty)
            {
                m_Ranges.RemoveAt(e.RowIndex);
                BeginInvokeFill();
                PropertyChanged?.Invoke(this, EventArgs.Empty);
                return;
            }
            var range = m_Ranges[e.RowIndex];
            range.StartTimeIsStartRun = isStart;
            range.StartTime = isStart ? 0 : start;
            range.EndTimeIsStopRun = isStop;
            range.EndTime = end;
            range.FlushEnabled = row.Cells[2].Value is bool && (bool)row.Cells[2].Value;
            BeginInvokeFill();
            PropertyChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The rows are rebuilt once the grid has finished with the cell.</summary>
        private void BeginInvokeFill()
        {
            if (IsHandleCreated)
                BeginInvoke((Action)Fill);
            else
                Fill();
        }
    }
}
