// Stand-in for the host kit's peak detection grid (V2 editor internal components): a row per detection property, a column per detection channel; a typed cell writes the channel's property step before the run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Syncfusion.Windows.Forms.Grid;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.InternalComponents.Grid.PeakDetectionGrid
{
    /// <summary>
    /// Shows a grid with a read-only caption column, then one column per detection channel, and one
    /// row per RowInfos entry; advanced rows appear only while ShowAdvancedSettings is on. Nothing
    /// is drawn until Init supplies the editor component, and setting ShowAdvancedSettings or
    /// OffsetMode, or calling Refresh, rebuilds every row. Each cell shows the property's step in
    /// the DeviceCommands stage at the initial time. The offset that OffsetMode does not select is
    /// worked out by the logic and kept read-only. A typed cell is checked and written, and empty
    /// text removes the step. When the text is refused, a warning is shown, yet
    /// PeakDetectionPropertyChanged is still raised. m_Filling stops rebuilds from raising edit or
    /// selection events. The grid-style properties are only stored.
    /// </summary>
    public class PeakDetectionGrid : UserControl, System.ComponentModel.ISupportInitialize
    {
        private const string OffsetTime = "OffsetTime", OffsetVolume = "OffsetVolume";
        private readonly DataGridView m_Grid = new DataGridView();
        private IEditorComponent m_Component;
        private IList<ISymbol> m_Channels = new List<ISymbol>();
        private IFractionCollectionLogic m_Logic;
        private List<PeakDetectionGridRowInfo> m_Shown = new List<PeakDetectionGridRowInfo>();
        private bool m_Filling;
        private bool m_ShowAdvancedSettings;
        private OffsetMode m_OffsetMode;

        public PeakDetectionGrid()
        {
            m_Grid.Dock = DockStyle.Fill;
            m_Grid.AllowUserToAddRows = false;
            m_Grid.AllowUserToDeleteRows = false;
            m_Grid.RowHeadersVisible = false;
            m_Grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            m_Grid.CellValueChanged += Grid_CellValueChanged;
            m_Grid.CurrentCellChanged += (s, e) =>
            {
                if (!m_Filling && m_Grid.CurrentCell != null)
                    CellSelectionChanged?.Invoke(this, new PeakDetectionGridCellEventArgs(m_Grid.CurrentCell.ColumnIndex - 1, m_Shown[m_Grid.CurrentCell.RowIndex].PropertyName));
            };
            Controls.Add(m_Grid);
        }

        /// <summary>The rows, in order; the advanced ones show only with ShowAdvancedSettings.</summary>
        public IList<PeakDetectionGridRowInfo> RowInfos { get; set; } = new List<PeakDetectionGridRowInfo>();
        public GridSelectionFlags AllowSelection { get; set; }
        public GridDirectionType EnterKeyBehavior { get; set; }
        public GridSerializeCellsBehavior SerializeCellsBehavior { get; set; }
        public bool NumberedColHeaders { get; set; }
        public bool SmartSizeBox { get; set; }
        public bool ThemesEnabled { get; set; }
        public bool UseRightToLeftCompatibleTextBox { get; set; }
        /// <summary>Raised after a typed value is in the method.</summary>
        public event EventHandler<PeakDetectionGridCellEventArgs> PeakDetectionPropertyChanged;
        /// <summary>Raised when another cell is selected.</summary>
        public event EventHandler<PeakDetectionGridCellEventArgs> CellSelectionChanged;

        public bool ShowAdvancedSettings
        {
            get { return m_ShowAdvancedSettings; }
            set { m_ShowAdvancedSettings = value; Fill(); }
        }

        /// <summary>Which of the offsets is typed; the other is worked out from the pump flow and shown read-only.</summary>
        public OffsetMode OffsetMode
        {
            get { return m_OffsetMode; }
            set { m_OffsetMode = value; Fill(); }
        }

        public void Init(IEditorComponent component, IList<ISymbol> detectionChannels, IFractionCollectionLogic logic)
        {
            m_Component = component;
            m_Channels = detectionChannels;
            m_Logic = logic;
            Fill();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public override void Refresh()
        {
            Fill();
            base.Refresh();
        }

        /// <summary>Gives the detection channel its name and every property its default value.</summary>
        public void SetDetectionChannelDefaultValues(int index, string channelName)
        {
            var channel = m_Channels[index];
            Write(channel.Child("Name"), channelName);
            foreach (var row in RowInfos.Where(r => r.PropertyName != null && r.PropertyName != "Name" && r.DefaultValue != null))
                Write(channel.Child(row.PropertyName), row.DefaultValue);
            Fill();
        }

        private void Fill()
        {
            if (m_Component == null)
                return;
            m_Filling = true;
            m_Shown = RowInfos.Where(r => m_ShowAdvancedSettings || !r.Advanced).ToList();
            m_Grid.Rows.Clear();
            m_Grid.Columns.Clear();
            m_Grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "", ReadOnly = true });
            foreach (var channel in m_Channels)
                m_Grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = channel.Name });
            foreach (var row in m_Shown)
            {
                var cells = new List<object> { row.Caption };
                cells.AddRange(m_Channels.Select(c => (object)Text(c, row.PropertyName)));
                int i = m_Grid.Rows.Add(cells.ToArray());
                bool computed = row.PropertyName == (m_OffsetMode == OffsetMode.Time ? OffsetVolume : OffsetTime);
                m_Grid.Rows[i].ReadOnly = row.PropertyName == null || computed;
            }
            m_Filling = false;
        }

        private string Text(ISymbol channel, string propertyName)
        {
            if (propertyName == null)
                return "";
            if (propertyName == OffsetVolume && m_OffsetMode == OffsetMode.Time)
                return Format(m_Logic.CalculateOffsetVolume(channel));
            if (propertyName == OffsetTime && m_OffsetMode == OffsetMode.Volume)
                return Format(m_Logic.CalculateOffsetTime(channel));
            if (propertyName == "Name")
                return m_Logic.ChannelName(channel);
            var step = Step(channel.Child(propertyName), false);
            return step == null ? "" : step.SymbolValue.BindingValue;
        }

        private static string Format(double? value)
        {
            return value.HasValue ? value.Value.ToString("0.###") : "";
        }

        /// <summary>The property's step in the settings before the run.</summary>
        private IPropertyStep Step(ISymbol property, bool create)
        {
            if (property == null)
                return null;
            var method = ((Hosting.Page)m_Component).Method;
            var time = method.Stages.GetStage(SeparationMethodStage.DeviceCommands, true).TimeSteps.GetOrCreateTimeStep(MethodTime.Initial);
            var step = time.SymbolSteps.FirstOrDefault(s => s.Symbol == property);
            if (step == null && create)
            {
                step = method.CreateStep(property, m_Component);
                time.SymbolSteps.Add(step);
            }
            return step as IPropertyStep;
        }

        /// <summary>Empty text removes the step; FormatException when the text is no value of the property.</summary>
        private void Write(ISymbol property, string text)
        {
            if (property == null)
                return;
            if (string.IsNullOrWhiteSpace(text))
            {
                (Step(property, false) as Hosting.SymbolStep)?.Remove();
                return;
            }
            var check = property is IStringProperty ? new ParseResult(true, "") : NumericTypeCheck(property, text);
            if (!check.Success)
                throw new FormatException(check.ErrorMessage);
            Step(property, true).SymbolValue.BindingValue = text.Trim();
        }

        private static ParseResult NumericTypeCheck(ISymbol property, string text)
        {
            var numeric = property as Hosting.NumericProperty;
            return numeric == null ? new ParseResult(false, property.Path + " takes no value.") : Hosting.NumericType.Check(numeric.DataType, text.Trim());
        }

        private void Grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (m_Filling || e.RowIndex < 0 || e.ColumnIndex < 1)
                return;
            var row = m_Shown[e.RowIndex];
            var channel = m_Channels[e.ColumnIndex - 1];
            try
            {
                Write(channel.Child(row.PropertyName), Convert.ToString(m_Grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value));
            }
            catch (FormatException ex)
            {
                MessageBox.Show(this, ex.Message, row.Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            if (IsHandleCreated)
                BeginInvoke((Action)Fill);
            else
                Fill();
            PeakDetectionPropertyChanged?.Invoke(this, new PeakDetectionGridCellEventArgs(e.ColumnIndex - 1, row.PropertyName));
        }
    }
}
