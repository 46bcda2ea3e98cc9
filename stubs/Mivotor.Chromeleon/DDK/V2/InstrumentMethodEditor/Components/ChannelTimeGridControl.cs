// Stand-in for the host kit's time table grid (V2 editor components): a row per time and channel, its properties as steps of the method's TimeProgram; an empty last row takes new ones.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Interfaces;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class ChannelTimeGridControl : UserControl
    {
        private readonly DataGridView m_Grid = new DataGridView();
        private readonly List<Row> m_Rows = new List<Row>();
        private readonly HashSet<DataGridViewCell> m_Errors = new HashSet<DataGridViewCell>();
        private EditMethod m_Method;
        private IList<IChannelDescription> m_Channels;
        private IList<ChannelGridColumnInfo> m_Columns;
        private bool m_Filling;
        private bool m_Editing;
        private bool m_ShowChannelColumn = true;

        public ChannelTimeGridControl()
        {
            m_Grid.Dock = DockStyle.Fill;
            m_Grid.AllowUserToAddRows = false; // the grid keeps an empty row of its own (Fill)
            m_Grid.AllowUserToDeleteRows = false;
            m_Grid.RowHeadersVisible = false;
            m_Grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            m_Grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            m_Grid.SelectionChanged += (s, e) => { if (!m_Filling) SelectionChanged?.Invoke(this, EventArgs.Empty); };
            m_Grid.CellValueChanged += Grid_CellValueChanged;
            Controls.Add(m_Grid);
        }

        public event EventHandler SelectionChanged;
        /// <summary>Raised after a cell's text was taken into the method.</summary>
        public event EventHandler CellValueChanged;
        public event EventHandler HasErrorChanged;

        public bool IsGridInitialized { get { return m_Method != null; } }
        public int RowCount { get { Sync(); return m_Rows.Count; } }
        /// <summary>A cell holds text that is no value of its column.</summary>
        public bool HasError { get { return m_Errors.Count > 0; } }
        public bool CanRemoveSelectedRows { get { return SelectedIndexes().Any(); } }
        public bool CanInsertRowAtSelection { get { return SelectedIndexes().Any(); } }

        /// <summary>Shows the column of each row's channel (shown unless set false).</summary>
        public bool ShowChannelColumn
        {
            get { return m_Grid.Columns.Count < 2 || m_Grid.Columns[1].Visible; }
            set { m_ShowChannelColumn = value; if (m_Grid.Columns.Count > 1) m_Grid.Columns[1].Visible = value; }
        }

        /// <summary>Each row's channel and the values of its columns (null where the channel lacks the property).</summary>
        public ChannelTimeGridRowValues[] GetRowValues()
        {
            Sync();
            return m_Rows.Select(r => new ChannelTimeGridRowValues(new ChannelEditor(m_Method, r.Channel),
                r.Steps.Select(s => s == null ? null : s.SymbolValue).ToList())).ToArray();
        }

        /// <summary>Takes the rows of the channel of that name out of the method.</summary>
        public void RemoveScriptStepsForDeactivatedChannel(string channelName)
        {
            Sync();
            Edit(() =>
            {
                foreach (var row in m_Rows.Where(r => ((Symbol)r.Channel.Symbol).Name == channelName).ToList())
                    foreach (var step in row.Steps.Where(s => s != null))
                        step.Remove();
            });
        }

        public void Init(IEditorComponent component, IList<IChannelDescription> channels, IList<ChannelGridColumnInfo> columns)
        {
            m_Method = ((Page)component).Method;
            m_Channels = channels;
            m_Columns = columns;
            m_Grid.Columns.Clear();
            m_Grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Time [min]" });
            m_Grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Channel", Visible = m_ShowChannelColumn });
            foreach (var column in columns)
                m_Grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = column.DisplayName, ReadOnly = !column.Editable });
            m_Method.Changed += (s, e) => { if (!m_Editing) Fill(); };
            Fill();
        }

        /// <summary>A row after the last, at its time, for the first activated channel, with the channel's current values.</summary>
        public void AddRow()
        {
            Insert(m_Rows.Count, m_Rows.Count > 0 ? m_Rows[m_Rows.Count - 1].Time : 0);
        }

        /// <summary>A row before the first selected one, at its time.</summary>
        public void InsertRowAtSelection()
        {
            var index = SelectedIndexes().DefaultIfEmpty(-1).First();
            if (index >= 0)
                Insert(index, m_Rows[index].Time);
        }

        public void RemoveSelectedRows()
        {
            Edit(() =>
            {
                foreach (int index in SelectedIndexes().ToList())
                    foreach (var step in m_Rows[index].Steps.Where(s => s != null))
                        step.Remove();
            });
            OnRowsRemoved();
        }

        /// <summary>Called after a typed cell's value is in the method.</summary>
        protected virtual void OnCellValueChanged(int row, int column)
        {
        }

        /// <summary>Called after the selected rows left the method.</summary>
        protected virtual void OnRowsRemoved()
        {
        }

        /// <summary>Puts the rows in time order; rows of one time keep their order.</summary>
        public void Sort()
        {
            var sorted = m_Rows.OrderBy(r => r.Time).ToList();
            m_Rows.Clear();
            m_Rows.AddRange(sorted);
            Fill();
        }

        private void Insert(int index, double time)
        {
            var channel = m_Channels.FirstOrDefault(c => m_Method.IsChannelActivated(c));
            if (channel == null)
                return;
            var row = new Row { Time = time, Channel = channel, Steps = new SymbolStep[m_Columns.Count] };
            Edit(() =>
            {
                m_Rows.Insert(index, row);
                PutSteps(row);
            });
            m_Grid.ClearSelection();
            m_Grid.Rows[index].Selected = true;
        }

        /// <summary>Changes the method with the rows left alone until all is done, then shows the result.</summary>
        private void Edit(Action change)
        {
            m_Editing = true;
            try
            {
                change();
            }
            finally
            {
                m_Editing = false;
            }
            Fill();
        }

        private void PutSteps(Row row)
        {
            for (int c = 0; c < m_Columns.Count; c++)
            {
                var symbol = row.Channel.Symbol.Child(m_Columns[c].PropertyName);
                if (symbol == null)
                    continue;
                var initial = m_Method.FindStep(SeparationMethodStage.DeviceCommands, symbol);
                row.Steps[c] = new SymbolStep(symbol) { Value = initial?.Value };
                m_Method.PutStep(row.Steps[c], SeparationMethodStage.TimeProgram, row.Time);
            }
        }

        private IEnumerable<int> SelectedIndexes()
        {
            return m_Grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).Where(i => i < m_Rows.Count).OrderBy(i => i);
        }

        /// <summary>Drops rows whose steps left the method and adds rows for steps of the columns it gained.</summary>
        private void Sync()
        {
            if (m_Method == null)
                return;
            foreach (var row in m_Rows)
                for (int c = 0; c < row.Steps.Length; c++)
                    if (row.Steps[c] != null && row.Steps[c].Owner == null)
                        row.Steps[c] = null;
            m_Rows.RemoveAll(r => r.Steps.All(s => s == null));
            var known = new HashSet<SymbolStep>(m_Rows.SelectMany(r => r.Steps).Where(s => s != null));
            foreach (TimeStep time in m_Method.Stage(SeparationMethodStage.TimeProgram).TimeSteps)
                foreach (var channel in m_Channels)
                {
                    Row row = null;
                    for (int c = 0; c < m_Columns.Count; c++)
                    {
                        var symbol = channel.Symbol.Child(m_Columns[c].PropertyName);
                        var step = time.SymbolSteps.OfType<SymbolStep>().FirstOrDefault(s => s.Symbol == symbol && symbol != null && !known.Contains(s));
                        if (step == null)
                            continue;
                        if (row == null)
                            m_Rows.Add(row = new Row { Time = time.Time, Channel = channel, Steps = new SymbolStep[m_Columns.Count] });
                        row.Steps[c] = step;
                    }
                }
        }

        private void Fill()
        {
            if (m_Filling || m_Method == null)
                return;
            m_Filling = true;
            Sync();
            var selected = new HashSet<int>(SelectedIndexes());
            bool hadError = HasError;
            m_Errors.Clear();
            // One empty row below the rows: typing into it adds a row.
            while (m_Grid.Rows.Count > m_Rows.Count + 1)
                m_Grid.Rows.RemoveAt(m_Grid.Rows.Count - 1);
            if (m_Grid.Rows.Count < m_Rows.Count + 1)
                m_Grid.Rows.Add(m_Rows.Count + 1 - m_Grid.Rows.Count);
            foreach (DataGridViewCell cell in m_Grid.Rows[m_Rows.Count].Cells)
            {
                cell.Value = string.Empty;
                cell.ErrorText = string.Empty;
                cell.ReadOnly = cell.ColumnIndex >= 2 && !m_Columns[cell.ColumnIndex - 2].Editable;
            }
            m_Grid.Rows[m_Rows.Count].Selected = false;
            for (int i = 0; i < m_Rows.Count; i++)
            {
                var row = m_Rows[i];
                var cells = m_Grid.Rows[i].Cells;
                cells[0].Value = row.Time.ToString("F3", CultureInfo.InvariantCulture);
                cells[1].Value = ((Symbol)row.Channel.Symbol).Name;
                for (int c = 0; c < m_Columns.Count; c++)
                {
                    var step = row.Steps[c];
                    var property = step == null ? null : step.Symbol as NumericProperty;
                    cells[2 + c].Value = property == null || !step.Value.HasValue ? string.Empty : property.DataType.ToString(step.Value.Value, null);
                    cells[2 + c].ReadOnly = step == null || !m_Columns[c].Editable;
                }
                foreach (DataGridViewCell cell in cells)
                    cell.ErrorText = string.Empty;
                m_Grid.Rows[i].Selected = selected.Contains(i);
            }
            m_Filling = false;
            if (hadError)
                HasErrorChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (m_Filling || e.RowIndex < 0 || e.RowIndex > m_Rows.Count)
                return;
            var cell = m_Grid.Rows[e.RowIndex].Cells[e.ColumnIndex];
            string text = Convert.ToString(cell.Value, CultureInfo.InvariantCulture).Trim();
            Row added = null;
            try
            {
                if (e.RowIndex == m_Rows.Count)
                {
                    // Typed into the empty row: a row as AddRow makes it, which then takes the text (or goes again).
                    AddRow();
                    if (e.RowIndex == m_Rows.Count)
                        throw new FormatException("No channel is activated.");
                    added = m_Rows[e.RowIndex];
                }
                var row = m_Rows[e.RowIndex];
                Edit(() =>
                {
                    if (e.ColumnIndex == 0)
                    {
                        double time;
                        if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out time) || time < 0)
                            throw new FormatException("'" + text + "' is no time.");
                        row.Time = time;
                        foreach (var step in row.Steps.Where(s => s != null))
                            m_Method.PutStep(step, SeparationMethodStage.TimeProgram, time);
                    }
                    else if (e.ColumnIndex == 1)
                    {
                        var channel = m_Channels.FirstOrDefault(c => ((Symbol)c.Symbol).Name == text && m_Method.IsChannelActivated(c));
                        if (channel == null)
                            throw new FormatException("'" + text + "' is no activated channel.");
                        foreach (var step in row.Steps.Where(s => s != null))
                            step.Remove();
                        row.Channel = channel;
                        PutSteps(row);
                    }
                    else
                    {
                        var step = row.Steps[e.ColumnIndex - 2];
                        if (step == null)
                            throw new FormatException(((Symbol)row.Channel.Symbol).Name + " has no " + m_Columns[e.ColumnIndex - 2].PropertyName + ".");
                        step.Value = text.Length == 0 ? (double?)null : ((NumericProperty)step.Symbol).DataType.Parse(text);
                    }
                });
                OnCellValueChanged(e.RowIndex, e.ColumnIndex);
            }
            catch (FormatException ex)
            {
                if (added != null)
                    Edit(() => { foreach (var step in added.Steps.Where(s => s != null)) step.Remove(); });
                Fill();
                cell.ErrorText = ex.Message;
                m_Errors.Add(cell);
                HasErrorChanged?.Invoke(this, EventArgs.Empty);
            }
            CellValueChanged?.Invoke(this, EventArgs.Empty);
        }

        private class Row
        {
            public double Time;
            public IChannelDescription Channel;
            public SymbolStep[] Steps;
        }
    }
}
