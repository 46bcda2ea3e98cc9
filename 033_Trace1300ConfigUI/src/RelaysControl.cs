/*
 * Edits relay settings in a grid whose rows are RelayAdapter objects. Bind builds the adapters:
 * the configuration's installed relays first, then, when the valve oven is used, either its valve
 * configs or its plain relay configs. The adapters feed the grid through a BindingSource, and
 * every edit writes straight into the wrapped config. Each adapter raises Updated, which runs
 * ValidateControls; that fills m_NameError by row index, and CellErrorTextNeeded shows those
 * errors on the module name column. Rows are styled so their name, location and valve type cells
 * are read-only and greyed until Installed is ticked. m_ConfigUi and m_NameError are only set in
 * Bind, so Bind must precede validation and styling.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GcUtils.ConfigurationHelper;
using System.Collections.Generic;
using GcUtils;
using Defines = GcUtils.Defines;
using System.Drawing;
using System.Security.Permissions;
using Trace1300.ConfigUI.Properties;
using Trace1300Utils;

namespace Trace1300.ConfigUI
{
    public class RelaysControl : ControlBase
    {
        readonly BindingSource m_BindingSource = new BindingSource();
        /// <summary>
        /// Row i of the grid is adapter i, and m_NameError uses the same index.
        /// </summary>
        readonly List<RelayAdapter> m_RelayAdapters = new List<RelayAdapter>();
        
        /// <summary>
        /// Holds one error text per row, with null meaning no error; it is reallocated in Bind to
        /// match the adapter count.
        /// </summary>
        string[] m_NameError;
        private ConfigUi m_ConfigUi;

        public RelaysControl()
        {
            InitializeComponent();

            dataGridView1.CellErrorTextNeeded += OnDataGridView1CellErrorTextNeeded;
            dataGridView1.CellValueChanged += OnDataGridView1CellValueChanged;
            dataGridView1.CurrentCellDirtyStateChanged += OnDataGridView1CurrentCellDirtyStateChanged;
        }

        public void Bind(ConfigUi configUi)
        {
            m_ConfigUi = configUi;

            m_BindingSource.Clear();
            // The location combo shows each location's display name (Value) and stores the
            // location itself (Key).
            var locations = new List<KeyValuePair<Defines.Location, string>>();
            foreach (var location in m_ConfigUi.GetLocations(false))
            {
                locations.Add(new KeyValuePair<Defines.Location, string>(location, m_ConfigUi.GetLocationName(location)));
            }

            // Index 2 is the location column in the designer's column order; the as cast leaves
            // the column untouched if it is not a combo column.
            var dataGridComboBoxColumn = dataGridView1.Columns[2] as DataGridViewComboBoxColumn;
            if (dataGridComboBoxColumn != null)
            {
                dataGridComboBoxColumn.DisplayMember = "Value";
                dataGridComboBoxColumn.ValueMember = "Key";
                dataGridComboBoxColumn.DataSource = locations;
            }

            // Fill relay adapters
            m_RelayAdapters.Clear();
            // The main relays are added first, so their rows come before any valve oven rows.
            foreach (var relayConfig in m_ConfigUi.Config.InstalledRelayConfigs)
            {
                m_RelayAdapters.Add(new RelayAdapter(relayConfig));
            }

            // Sets whether the valve type column is present before the rows are bound; the
            // Columns[3] lookup below depends on it being there.
            ShowHideVavleTypeColumn();

            // Fill valve relay adapters if valves are installed
            if (m_ConfigUi.Config.ValveOvenConfig != null && m_ConfigUi.Config.ValveOvenConfig.IsUsed)
            {
                // Valve configs, when supported and present, give rows whose valve type can be
                // chosen; otherwise the valve oven's plain relay configs, if any, are listed like
                // ordinary relays.
                if (IsValveConfigSupported && m_ConfigUi.Config.ValveOvenConfig.InstalledValveConfigs != null && m_ConfigUi.Config.ValveOvenConfig.InstalledValveConfigs.Count > 0)
                {

                    // Fill the ValveTypeColumn values with the options valid
                    var valveTypes = new List<KeyValuePair<ValveType, string>>();
                    // Only these two valve types are offered in the combo.
                    valveTypes.Add(new KeyValuePair<ValveType, string>(ValveType.SwitchingValve, Resources.SwitchingValveType));
                    valveTypes.Add(new KeyValuePair<ValveType, string>(ValveType.SamplingValve, Resources.SamplingValveType));

                    var dataGridComboBoxValveTypeColumn = dataGridView1.Columns[3] as DataGridViewComboBoxColumn;
                    if (dataGridComboBoxValveTypeColumn != null)
                    {
                        dataGridComboBoxValveTypeColumn.DisplayMember = "Value";
                        dataGridComboBoxValveTypeColumn.ValueMember = "Key";
                        dataGridComboBoxValveTypeColumn.DataSource = valveTypes;
                    }

                    // Use the valve config class as opposed to the simple relay config.
                    foreach (var valveConfig in m_ConfigUi.Config.ValveOvenConfig.InstalledValveConfigs)
                    {
                        m_RelayAdapters.Add(new RelayAdapter(valveConfig));
                    }
                }
                else
                {
                    // Only fill with relay configs if a valve config does not exist
                    if (m_ConfigUi.Config.ValveOvenConfig.InstalledRelayConfigs != null)
                    {
                        foreach (var valveRelayConfig in m_ConfigUi.Config.ValveOvenConfig.InstalledRelayConfigs)
                        {
                            m_RelayAdapters.Add(new RelayAdapter(valveRelayConfig));
                        }
                    }
                }
            }
    
            // Every adapter's edits trigger validation of the whole grid.
            m_RelayAdapters.ForEach(adapter =>
            {
                adapter.Updated += OnAdapterUpdated;
            });

            m_NameError = new string[m_RelayAdapters.Count];
            m_BindingSource.DataSource = m_RelayAdapters;
            dataGridView1.DataSource = m_BindingSource;
            // The adapter list is the same instance that was cleared and refilled, so the grid is
            // told to reread it rather than relying on a change of DataSource.
            m_BindingSource.ResetBindings(false);

            // Rows exist only now, so each row's cell styles can be applied.
            EnableDisableControls();
        }

        /// <summary>
        /// A checkbox click is committed at once, so CellValueChanged fires immediately instead of
        /// when the cell loses focus.
        /// </summary>
        private void OnDataGridView1CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (dataGridView1.CurrentCell is DataGridViewCheckBoxCell)
            {
                dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Only a change to the Installed column restyles that row.
        /// </summary>
        private void OnDataGridView1CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if(e.ColumnIndex == installedDataGridViewTextBoxColumn.Index)
            {
                EnableDisableGridRowControls(e.RowIndex);
            }
        }

        /// <summary>
        /// Column 1 is the module name; the text is reset to null first, and the length check
        /// covers rows with no slot in m_NameError.
        /// </summary>
        private void OnDataGridView1CellErrorTextNeeded(object sender, DataGridViewCellErrorTextNeededEventArgs e)
        {
            if (e.ColumnIndex == 1)
            {
                e.ErrorText = null;
                if (m_NameError.Length > e.RowIndex && m_NameError[e.RowIndex] != null)
                {
                    e.ErrorText = m_NameError[e.RowIndex];
                }
            }
        }

        private void OnAdapterUpdated(object sender, EventArgs e)
        {
            ValidateControls();
        }

        // Remove the vavle type column should the valve not be installed or a valve config has not been defined.
        private void ShowHideVavleTypeColumn()
        {
            // The two branches use opposite conditions: the column is removed unless valve configs
            // are supported, the valve oven is used and it has at least one valve config.
            if (!IsValveConfigSupported || m_ConfigUi.Config.ValveOvenConfig == null || !m_ConfigUi.Config.ValveOvenConfig.IsUsed ||
                m_ConfigUi.Config.ValveOvenConfig.InstalledValveConfigs == null || m_ConfigUi.Config.ValveOvenConfig.InstalledValveConfigs.Count == 0)
            {
                if (dataGridView1.Columns.Contains(valveTypeDataGridComboBoxColumn))
                {
                    dataGridView1.Columns.Remove(valveTypeDataGridComboBoxColumn);
                }
            }

            else if (IsValveConfigSupported && m_ConfigUi.Config.ValveOvenConfig != null && m_ConfigUi.Config.ValveOvenConfig.IsUsed &&
                     m_ConfigUi.Config.ValveOvenConfig.InstalledValveConfigs != null && m_ConfigUi.Config.ValveOvenConfig.InstalledValveConfigs.Count > 0)
            {
                // Add the valve type combobox column should it not exist
                if (!dataGridView1.Columns.Contains(valveTypeDataGridComboBoxColumn))
                {
                    dataGridView1.Columns.Add(valveTypeDataGridComboBoxColumn);
                }
            }
        }

        private bool IsValveConfigSupported
        {
            get { return ConfigUi.IsValveConfigSupported(m_ConfigUi.Config); }
        }

        /// <summary>
        /// Turns on the composited extended style, which double-buffers painting of the control and
        /// its children, only on Win32NT with version 6.1 or later: 6.0 is excluded, while 6.1 and
        /// 10.0 qualify.
        /// </summary>
        protected override CreateParams CreateParams
        {
            [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
            get
            {
                var result = base.CreateParams;
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    if ((Environment.OSVersion.Version.Major > 6) ||
                        ((Environment.OSVersion.Version.Major == 6) && (Environment.OSVersion.Version.Minor >= 1)))
                    {
                        result.ExStyle |= 0x02000000;   // WS_EX_COMPOSITED
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Name and location cells are editable only when Installed is ticked; the valve type cell
        /// also needs the row's adapter to wrap a valve config. Example: an installed plain relay
        /// has editable name and location, but its valve type stays greyed.
        /// </summary>
        private void EnableDisableGridRowControls(int rowIndex)
        {
            var row = dataGridView1.Rows[rowIndex];
            var checkBoxCell = row.Cells[installedDataGridViewTextBoxColumn.Index] as DataGridViewCheckBoxCell;
            bool columnEnabled = false;
            bool vavleTypeSelectable = false;

            // Valve type is selecatble only when its a valve column, not a relay column.
            if (m_RelayAdapters.Count > rowIndex && rowIndex >= 0)
            {
                try
                {
                    var relayConfig = m_RelayAdapters[rowIndex];
                    if (relayConfig != null)
                    {
                        vavleTypeSelectable = relayConfig.IsValveTypeSelectable;
                    }
                }
                catch (Exception)
                {

                }
            }

            // A null or non-bool value counts as not installed.
            if (checkBoxCell != null && checkBoxCell.Value is bool)
            {
                columnEnabled = (bool)checkBoxCell.Value;
            }

            // Apply the changes to the columns
            DataGridViewColumn[] columns = null;
            // A removed column has an Index of -1, so the valve type column is styled only while
            // it is in the grid.
            if (dataGridView1.Columns.Contains(valveTypeDataGridComboBoxColumn))
            {
                columns = new DataGridViewColumn[] { moduleNameDataGridViewTextBoxColumn, locationDataGridViewTextBoxColumn, valveTypeDataGridComboBoxColumn };
            }
            else
            {
                columns = new DataGridViewColumn[] { moduleNameDataGridViewTextBoxColumn, locationDataGridViewTextBoxColumn };
            }

            foreach (DataGridViewColumn column in columns)
            {
                var cell = row.Cells[column.Index];

                if (column == valveTypeDataGridComboBoxColumn)
                {
                    ChangeCellStyle(cell, vavleTypeSelectable & columnEnabled);
                }
                else
                {
                    ChangeCellStyle(cell, columnEnabled);
                }
            }
        }

        /// <summary>
        /// Restyles every row, one call per adapter.
        /// </summary>
        protected override void EnableDisableControls()
        {
            base.EnableDisableControls();

            for (int i = 0; i < m_RelayAdapters.Count; i++)
            {
                EnableDisableGridRowControls(i);
            }
        }

        /// <summary>
        /// Each used row gets the error from the name validity check or, only if that check passes,
        /// from the uniqueness check; unused rows get none. Invalidating the name column makes the
        /// grid repaint it and ask CellErrorTextNeeded again.
        /// </summary>
        internal override void ValidateControls()
        {
            Array.Clear(m_NameError, 0, m_NameError.Length);
            for (int i = 0; i < m_RelayAdapters.Count; i++)
            {
                if (m_RelayAdapters[i].Config.IsUsed)
                {
                    string errorText;
                    if (!m_ConfigUi.CheckModuleNameIsValid(m_RelayAdapters[i].Config, out errorText) ||
                        !m_ConfigUi.CheckModuleNameUnique(m_RelayAdapters[i].Config, out errorText))
                    {
                        m_NameError[i] = errorText;
                    }
                }
            }
            dataGridView1.Invalidate(dataGridView1.GetColumnDisplayRectangle(1, true));
        }

        /// <summary>
        /// Keeps read-only state and colors together: editable cells use window colors, read-only
        /// ones control and gray text; a null cell is ignored.
        /// </summary>
        private void ChangeCellStyle(DataGridViewCell cell, bool enabled)
        {
            if (cell != null)
            {
                cell.ReadOnly = !enabled;
                cell.Style.BackColor = enabled ? SystemColors.Window : SystemColors.Control;
                cell.Style.ForeColor = enabled ? SystemColors.ControlText : SystemColors.GrayText;
            }
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.DataGridView dataGridView1;
        /// <summary>
        /// Bind replaces this designer-made source as the grid's DataSource with m_BindingSource.
        /// </summary>
        private System.Windows.Forms.BindingSource relayAdapterBindingSource;
        private System.Windows.Forms.GroupBox groupBoxRelays;
        private System.Windows.Forms.DataGridViewCheckBoxColumn installedDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn moduleNameDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn locationDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn valveTypeDataGridComboBoxColumn;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The columns are added in the order Installed, ModuleName, Location, ValveType; the code
        /// elsewhere relies on this order through indexes 1, 2 and 3. AutoGenerateColumns is off,
        /// so only these columns appear.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RelaysControl));
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.installedDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.moduleNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.locationDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.valveTypeDataGridComboBoxColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.relayAdapterBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.groupBoxRelays = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.relayAdapterBindingSource)).BeginInit();
            this.groupBoxRelays.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.installedDataGridViewTextBoxColumn,
            this.moduleNameDataGridViewTextBoxColumn,
            this.locationDataGridViewTextBoxColumn,
            this.valveTypeDataGridComboBoxColumn});
            this.dataGridView1.DataSource = this.relayAdapterBindingSource;
            this.dataGridView1.Name = "dataGridView1";
            // 
            // installedDataGridViewTextBoxColumn
            // 
            this.installedDataGridViewTextBoxColumn.DataPropertyName = "Installed";
            resources.ApplyResources(this.installedDataGridViewTextBoxColumn, "installedDataGridViewTextBoxColumn");
            this.installedDataGridViewTextBoxColumn.Name = "installedDataGridViewTextBoxColumn";
            // 
            // moduleNameDataGridViewTextBoxColumn
            // 
            this.moduleNameDataGridViewTextBoxColumn.DataPropertyName = "ModuleName";
            resources.ApplyResources(this.moduleNameDataGridViewTextBoxColumn, "moduleNameDataGridViewTextBoxColumn");
            this.moduleNameDataGridViewTextBoxColumn.Name = "moduleNameDataGridViewTextBoxColumn";
            // 
            // locationDataGridViewTextBoxColumn
            // 
            this.locationDataGridViewTextBoxColumn.DataPropertyName = "Location";
            resources.ApplyResources(this.locationDataGridViewTextBoxColumn, "locationDataGridViewTextBoxColumn");
            this.locationDataGridViewTextBoxColumn.Name = "locationDataGridViewTextBoxColumn";
            this.locationDataGridViewTextBoxColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.locationDataGridViewTextBoxColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // valveTypeDataGridComboBoxColumn
            // 
            this.valveTypeDataGridComboBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.valveTypeDataGridComboBoxColumn.DataPropertyName = "ValveType";
            resources.ApplyResources(this.valveTypeDataGridComboBoxColumn, "valveTypeDataGridComboBoxColumn");
            this.valveTypeDataGridComboBoxColumn.Name = "valveTypeDataGridComboBoxColumn";
            this.valveTypeDataGridComboBoxColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.valveTypeDataGridComboBoxColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // relayAdapterBindingSource
            // 
            this.relayAdapterBindingSource.DataSource = typeof(RelaysControl.RelayAdapter);
            // 
            // groupBoxRelays
            // 
            resources.ApplyResources(this.groupBoxRelays, "groupBoxRelays");
            this.groupBoxRelays.Controls.Add(this.dataGridView1);
            this.groupBoxRelays.Name = "groupBoxRelays";
            this.groupBoxRelays.TabStop = false;
            // 
            // RelaysControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxRelays);
            this.Name = "RelaysControl";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.relayAdapterBindingSource)).EndInit();
            this.groupBoxRelays.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Wraps either a plain RelayConfig or a Trace1300ValveConfig, with exactly one of them set
        /// by each constructor, and exposes the bindable properties the grid columns name.
        /// </summary>
        private class RelayAdapter
        {
            readonly RelayConfig m_Config;
            private readonly Trace1300ValveConfig m_ValveConfig;

            public RelayAdapter(RelayConfig config)
            {
                m_Config = config;
            }

            public RelayAdapter(Trace1300ValveConfig config)
            {
                m_ValveConfig = config;
            }

            /// <summary>
            /// Each setter writes through to the config and then raises Updated.
            /// </summary>
            public bool Installed
            {
                get { return Config.IsUsed; }
                set
                {
                    Config.IsUsed = value;
                    OnUpdated();
                }
            }

            public string ModuleName
            {
                get { return Config.ModuleName; }
                set
                {
                    Config.ModuleName = value;
                    OnUpdated();
                }
            }

            public Defines.Location Location
            {
                get { return Config.Location; }
                set
                {
                    Config.Location = value;
                    OnUpdated();
                }
            }

            /// <summary>
            /// Returns the valve config when there is one, as a RelayConfig, so the common
            /// properties serve both kinds of row.
            /// </summary>
            public RelayConfig Config
            {
                get
                {
                    return m_ValveConfig == null ? m_Config : m_ValveConfig;
                }
            }

            public bool IsValveTypeSelectable
            {
                get { return m_ValveConfig != null; }
            }

            /// <summary>
            /// Plain relays always report SwitchingValve, and setting the value on them does
            /// nothing.
            /// </summary>
            public ValveType ValveType
            {
                get
                {
                    return m_ValveConfig == null ? ValveType.SwitchingValve : m_ValveConfig.ValveType;
                }

                set
                {
                    if (m_ValveConfig != null)
                    {
                        m_ValveConfig.ValveType = value;
                        OnUpdated();
                    }
                }
            }

            public event EventHandler Updated;

            private void OnUpdated()
            {
                if (Updated != null)
                    Updated(this, EventArgs.Empty);
            }
        }
    }
}
