// Stand-in for the host kit's channel grid (V2 editor components): a row per channel with its activation, acquisition times and properties, written to the method.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class ChannelGridControl : UserControl
    {
        private const int FirstPropertyColumn = 4;
        private readonly DataGridView m_Grid = new DataGridView();
        private EditMethod m_Method;
        private IList<ChannelGridColumnInfo> m_Columns = new List<ChannelGridColumnInfo>();
        private SymbolValue[,] m_Values = new SymbolValue[0, 0];
        private bool m_Filling;

        public ChannelGridControl()
        {
            ChannelsEditors = new List<IChannelEditor>();
            m_Grid.Dock = DockStyle.Fill;
            m_Grid.AllowUserToAddRows = false;
            m_Grid.AllowUserToDeleteRows = false;
            m_Grid.RowHeadersVisible = false;
            m_Grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            m_Grid.CurrentCellDirtyStateChanged += (s, e) => { if (m_Grid.CurrentCell is DataGridViewCheckBoxCell) m_Grid.CommitEdit(DataGridViewDataErrorContexts.Commit); };
            m_Grid.CellValueChanged += Grid_CellValueChanged;
            Controls.Add(m_Grid);
        }

        /// <summary>Shows the AcqOn and AcqOff times of each channel.</summary>
        public bool AcquisitionTimesVisible { get; set; }
        /// <summary>Lets the user switch a channel's acquisition on and off.</summary>
        public bool AcquisitionOnEnabled { get; set; }
        public IList<IChannelEditor> ChannelsEditors { get; private set; }
        /// <summary>The channels given to Init, a row each.</summary>
        public IList<IChannelDescription> Channels { get; private set; } = new List<IChannelDescription>();
        /// <summary>Raised after a cell's new value (activation, time or property) is in the method.</summary>
        public event EventHandler<GridCellValueChangedEventArgs> CellValueChanged;
        /// <summary>Raised for a channel's property whose value object is new or whose value was typed.</summary>
        public event EventHandler<ChannelGridPropertyChangedArgs> PropertyValueChanged;

        public void Init(IEditorComponent component, IList<IChannelDescription> channels, IList<ChannelGridColumnInfo> columns)
        {
            m_Method = ((Page)component).Method;
            Channels = channels;
            m_Columns = columns;
            m_Values = new SymbolValue[channels.Count, columns.Count];
            ChannelsEditors = channels.Select(c => (IChannelEditor)new ChannelEditor(m_Method, c)).ToList();
            for (int i = 0; i < ChannelsEditors.Count; i++)
            {
                int index = i;
                ((ChannelEditor)ChannelsEditors[i]).Switched += (s, e) => Renew(index);
            }
            m_Grid.Columns.Clear();
            m_Grid.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "Active", ReadOnly = !AcquisitionOnEnabled, FillWeight = 50 });
            m_Grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Channel", ReadOnly = true });
            m_Grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Acq On [min]", Visible = AcquisitionTimesVisible });
            m_Grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Acq Off [min]", Visible = AcquisitionTimesVisible });
            foreach (var column in columns)
                m_Grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = column.DisplayName, ReadOnly = !column.Editable });
            m_Grid.Rows.Clear();
            if (channels.Count > 0)
                m_Grid.Rows.Add(channels.Count);
            m_Method.Changed += (s, e) => Fill();
            Fill();
        }

        /// <summary>The value of a property of an activated channel, or null.</summary>
        public ISymbolValue GetSymbolValue(string propertyName, int channelIndex)
        {
            int column = m_Columns.ToList().FindIndex(c => c.PropertyName == propertyName);
            if (column < 0 || channelIndex < 0 || channelIndex >= ChannelsEditors.Count || !ChannelsEditors[channelIndex].Activated)
                return null;
            if (m_Values[channelIndex, column] == null)
            {
                var symbol = ChannelsEditors[channelIndex].ChannelDescription.Symbol.Child(propertyName);
                if (symbol == null)
                    return null;
                var value = m_Method.NewValue(symbol);
                value.ConstraintError.Changed += (s, e) => Fill();
                m_Values[channelIndex, column] = value;
            }
            return m_Values[channelIndex, column];
        }

        /// <summary>A column for each property name, headed by the name.</summary>
        public void Init(IEditorComponent component, IList<IChannelDescription> channels, IList<string> propertyNames)
        {
            Init(component, channels, propertyNames.Select(n => new ChannelGridColumnInfo(n, n, true)).ToList());
        }

        /// <summary>Shows or hides the channel's row.</summary>
        public void SetChannelRowVisible(IChannelDescription channel, bool visible)
        {
            int index = Channels.IndexOf(channel);
            if (index >= 0 && index < m_Grid.Rows.Count)
            {
                m_Grid.CurrentCell = null;
                m_Grid.Rows[index].Visible = visible;
            }
        }

        /// <summary>The number a property of an activated channel holds in the method, or null.</summary>
        public double? GetValue(string propertyName, int channelIndex)
        {
            var value = GetSymbolValue(propertyName, channelIndex) as INumericSymbolValue;
            return value == null ? null : value.Value;
        }

        /// <summary>After a switch the channel's values are new objects; the grid says so for each property.</summary>
        private void Renew(int index)
        {
            for (int c = 0; c < m_Columns.Count; c++)
                m_Values[index, c] = null;
            Fill();
            if (ChannelsEditors[index].Activated)
                foreach (var column in m_Columns)
                    PropertyValueChanged?.Invoke(this, new ChannelGridPropertyChangedArgs(index, column.PropertyName));
            CellValueChanged?.Invoke(this, new GridCellValueChangedEventArgs(index, 0));
        }

        private void Fill()
        {
            if (m_Filling || m_Grid.Rows.Count != ChannelsEditors.Count)
                return;
            m_Filling = true;
            for (int i = 0; i < ChannelsEditors.Count; i++)
            {
                var editor = ChannelsEditors[i];
                var cells = m_Grid.Rows[i].Cells;
                bool active = editor.Activated;
                cells[0].Value = active;
                cells[1].Value = editor.Name;
                cells[2].Value = Time(editor, "AcqOn");
                cells[3].Value = Time(editor, "AcqOff");
                cells[2].ReadOnly = cells[3].ReadOnly = !active;
                for (int c = 0; c < m_Columns.Count; c++)
                {
                    var value = (SymbolValue)GetSymbolValue(m_Columns[c].PropertyName, i);
                    var cell = cells[FirstPropertyColumn + c];
                    cell.Value = value == null ? string.Empty : value.BindingValue;
                    cell.ReadOnly = value == null || !m_Columns[c].Editable;
                    cell.ErrorText = value != null && value.ConstraintError.HasError ? value.ConstraintError.Message : string.Empty;
                }
            }
            m_Filling = false;
        }

        private string Time(IChannelEditor editor, string command)
        {
            var step = m_Method.FindStep(SeparationMethodStage.TimeProgram, editor.ChannelDescription.Symbol.Child(command));
            return step == null ? string.Empty : step.Owner.Time.ToString("F3", CultureInfo.InvariantCulture);
        }

        private void Grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (m_Filling || e.RowIndex < 0)
                return;
            var editor = (ChannelEditor)ChannelsEditors[e.RowIndex];
            var cell = m_Grid.Rows[e.RowIndex].Cells[e.ColumnIndex];
            string text = Convert.ToString(cell.Value, CultureInfo.InvariantCulture);
            try
            {
                if (e.ColumnIndex == 0)
                    editor.Activated = true.Equals(cell.Value);
                else if (e.ColumnIndex == 2 || e.ColumnIndex == 3)
                    MoveTime(editor, e.ColumnIndex == 2 ? "AcqOn" : "AcqOff", text);
                else if (e.ColumnIndex >= FirstPropertyColumn)
                {
                    var column = m_Columns[e.ColumnIndex - FirstPropertyColumn];
                    GetSymbolValue(column.PropertyName, e.RowIndex).BindingValue = text;
                    PropertyValueChanged?.Invoke(this, new ChannelGridPropertyChangedArgs(e.RowIndex, column.PropertyName));
                }
                Fill();
                CellValueChanged?.Invoke(this, new GridCellValueChangedEventArgs(e.RowIndex, e.ColumnIndex));
            }
            catch (FormatException ex)
            {
                Fill();
                cell.ErrorText = ex.Message;
            }
        }

        private void MoveTime(IChannelEditor editor, string command, string text)
        {
            double time;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out time) || time < 0)
                throw new FormatException("'" + text + "' is no time.");
            var step = m_Method.FindStep(SeparationMethodStage.TimeProgram, editor.ChannelDescription.Symbol.Child(command));
            if (step != null)
                m_Method.PutStep(step, SeparationMethodStage.TimeProgram, time);
        }
    }
}
