/*
 * Edits one detector entry of a configuration object in a WinForms panel: Bind picks the entry by
 * index from the shared ConfigUi, adapts control ranges to the detector type's template, and ties
 * each control to the entry's properties through a one-item BindingSource. Event handlers then
 * keep the entry and the screen in step. Changing the detector type replaces the entry with a
 * clone of that type's template and re-binds the control to it. The m_Binding flag marks the
 * re-binding window, so handlers that fire as a side effect of binding do nothing. Bind must run
 * before any handler, since every handler reads m_Config and m_ConfigUi.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GcUtils;
using GcUtils.ConfigurationHelper;
using GcUtils.Defines;
using Trace1300Utils;

namespace Trace1300.ConfigUI
{
    /// <summary>
    /// Panel for one detector slot; the slot is chosen by the index passed to Bind, and the same
    /// control can be re-bound to another slot or to a replaced entry.
    /// </summary>
    public class DetectorControl : ControlBase
    {
        #region Constructors
        /// <summary>
        /// Only wires handlers here; no data is shown until Bind is called.
        /// </summary>
        public DetectorControl()
        {
            InitializeComponent();

            // Both temperature boxes share one handler, which tells them apart by sender and keeps
            // the lower limit at or below the upper limit.
            numericUpDownMinimumTemperature.ValueChanged += OnTemperatureValueChanged;
            numericUpDownMaximumTemperature.ValueChanged += OnTemperatureValueChanged;

            comboBoxType.SelectedIndexChanged += OnComboBoxTypeSelectedIndexChanged;

            checkBoxInstalled.CheckedChanged += OnCheckBoxInstalledCheckedChanged;

            textBoxName.Leave += OnTextBoxNameLeave;

            // These five numeric boxes share one Leave handler; the name box instead writes its
            // text back and re-validates on Leave.
            numericUpDownMinimumTemperature.Leave += OnNumericUpDownLeavePreventEmpty;
            numericUpDownMaximumTemperature.Leave += OnNumericUpDownLeavePreventEmpty;
            numericUpDownMaximumMakeupFlow.Leave += OnNumericUpDownLeavePreventEmpty;
            numericUpDownMaximumFuelFlow.Leave += OnNumericUpDownLeavePreventEmpty;
            numericUpDownMaximumUtilFlow.Leave += OnNumericUpDownLeavePreventEmpty;
        }
        #endregion

        #region Methods Public
        /// <summary>
        /// Binds the control to InstalledDetectorConfigs[detectorIndex] of configUi.Config. Steps
        /// run in this order: drop old bindings, load the entry, set control ranges from the
        /// template, add bindings, then clamp the entry's stored limits to the template range. Any
        /// exception propagates, but m_Binding is still reset by the finally block.
        /// </summary>
        public void Bind(ConfigUi configUi, int detectorIndex)
        {
            try
            {
                // Set first so that selection and check events raised while bindings are added are
                // ignored by the handlers.
                m_Binding = true;

                // WinForms throws if a second binding targets the same control property, so every
                // binding is removed before re-binding; ApplyDefaultsFromTemplate relies on this
                // when it calls Bind again.
                checkBoxInstalled.DataBindings.Clear();
                textBoxName.DataBindings.Clear();
                comboBoxType.DataBindings.Clear();
                numericUpDownMaximumTemperature.DataBindings.Clear();
                numericUpDownMinimumTemperature.DataBindings.Clear();
                numericUpDownMaximumMakeupFlow.DataBindings.Clear();
                numericUpDownMaximumFuelFlow.DataBindings.Clear();
                numericUpDownMaximumUtilFlow.DataBindings.Clear();
                comboBoxMakeupGasType.DataBindings.Clear();
                comboBoxFuelGasType.DataBindings.Clear();
                comboBoxUtilGasType.DataBindings.Clear();
                comboBoxAdcFullScale.DataBindings.Clear();

                // The binding source holds exactly one item, the current entry, so every binding
                // path below resolves against it.
                m_BindingSource.Clear();

                m_ConfigUi = configUi;
                m_DetectorIndex = detectorIndex;
                m_Config = m_ConfigUi.Config.InstalledDetectorConfigs[m_DetectorIndex];

                // Ranges and decimal places are set before values are bound, so the numeric boxes
                // already carry the template's limits when the entry's values are first pushed in.
                SetControlLimits();

                m_BindingSource.Add(m_Config);

                // The installed flag and the numeric limits write back on every change. The name
                // box uses the default update mode, so OnTextBoxNameLeave also copies the text
                // explicitly.
                checkBoxInstalled.DataBindings.Add("Checked", m_BindingSource, "IsUsed", true, DataSourceUpdateMode.OnPropertyChanged);
                textBoxName.DataBindings.Add("Text", m_BindingSource, "ModuleName");
                BindComboBox(comboBoxType, m_BindingSource, "Type", m_ConfigUi.SupportedDetectorTypes, type => type.ToString());

                // Each numeric group is bound only when the entry has that property object;
                // otherwise the box keeps no binding and EnableDisableControls hides it if the
                // template lacks it too.
                if (m_Config.TemperatureConfig != null)
                {
                    numericUpDownMaximumTemperature.DataBindings.Add("Value", m_BindingSource, "TemperatureConfig.UpperLimit", true, DataSourceUpdateMode.OnPropertyChanged);
                    numericUpDownMinimumTemperature.DataBindings.Add("Value", m_BindingSource, "TemperatureConfig.LowerLimit", true, DataSourceUpdateMode.OnPropertyChanged);
                }

                if (m_Config.MakeUpFlowConfig != null)
                {
                    numericUpDownMaximumMakeupFlow.DataBindings.Add("Value", m_BindingSource, "MakeUpFlowConfig.UpperLimit", true, DataSourceUpdateMode.OnPropertyChanged);
                }

                if (m_Config.FuelFlowConfig != null)
                {
                    numericUpDownMaximumFuelFlow.DataBindings.Add("Value", m_BindingSource, "FuelFlowConfig.UpperLimit", true, DataSourceUpdateMode.OnPropertyChanged);
                }

                if (m_Config.UtilFlowConfig != null)
                {
                    numericUpDownMaximumUtilFlow.DataBindings.Add("Value", m_BindingSource, "UtilFlowConfig.UpperLimit", true, DataSourceUpdateMode.OnPropertyChanged);
                }

                // Gas choices come from the type's template, not from the entry, so an entry whose
                // type has no template gets no gas combo bindings.
                var template = m_ConfigUi.GetDeviceTemplate(m_Config.Type);
                if (template != null)
                {
                    BindComboBox(comboBoxMakeupGasType, m_BindingSource, "SelectedMakeUpFlowGasType", template.SupportedMakeUpFlowGasTypes, gas => gas.ToString());
                    BindComboBox(comboBoxFuelGasType, m_BindingSource, "SelectedFuelFlowGasType", template.SupportedFuelFlowGasTypes, gas => gas.ToString());
                    BindComboBox(comboBoxUtilGasType, m_BindingSource, "SelectedUtilFlowGasType", template.SupportedUtilFlowGasTypes, gas => gas.ToString());
                }

                // ADC full-scale choices exist only for GDIConfig templates.
                var gdiTemplate = template as GDIConfig;
                if (gdiTemplate != null)
                {
                    BindComboBox(comboBoxAdcFullScale, m_BindingSource, "SelectedAdcFullScale", gdiTemplate.SupportedAdcFullScales, fullScale =>
                    {
                        // Display text for each full scale: FivePointZeroV shows "5V",
                        // OnePointZeroV shows "1V", and any other value shows "10V".
                        switch (fullScale)
                        {
                            case AdcFullScale.FivePointZeroV:
                                return "5V";
                            case AdcFullScale.OnePointZeroV:
                                return "1V";
                            default:
                                return "10V";
                        }
                    });
                }
                // Records the bound type so OnComboBoxTypeSelectedIndexChanged can tell a real
                // type change from a repeat of the same type.
                m_PreviousDetectorType = m_Config.Type;

                // Runs after the bindings are in place and adjusts stored limits that lie outside
                // the template range; see EnsurePropertyConfigIsInRange.
                FixErrorsInExistingConfig();
            }
            finally
            {
                m_Binding = false;
            }
        }
        #endregion
        #region Methods EventProcessing

        /// <summary>
        /// Couples the two boxes' bounds: if the minimum is set to 50, the maximum box's Minimum
        /// becomes 50, so it can no longer go below 50, and the reverse holds for the maximum.
        /// SetControlLimits later resets both bounds to the template range.
        /// </summary>
        void OnTemperatureValueChanged(object sender, EventArgs e)
        {
            if (sender == numericUpDownMinimumTemperature)
                numericUpDownMaximumTemperature.Minimum = numericUpDownMinimumTemperature.Value;

            else if (sender == numericUpDownMaximumTemperature)
                numericUpDownMinimumTemperature.Maximum = numericUpDownMaximumTemperature.Value;
        }

        /// <summary>
        /// Acts only when the entry's Type differs from the type recorded at the last bind or
        /// change; choosing the same type again leaves the entry untouched.
        /// </summary>
        void OnComboBoxTypeSelectedIndexChanged(object sender, EventArgs e)
        {
            // ignore changes made while binding
            if (m_Binding) return;

            // The limits are reset before the defaults are applied. ApplyDefaultsFromTemplate
            // replaces m_Config and re-binds, so EnableDisableControls then works on the new
            // entry.
            if (m_Config.Type != m_PreviousDetectorType)
            {
                // recalculate limits - decimal places, maximum, minimum
                SetControlLimits();
                // load the device type's defaults from its template
                ApplyDefaultsFromTemplate();
                EnableDisableControls();
            }

            // remember this detector type
            m_PreviousDetectorType = m_Config.Type;
        }

        /// <summary>
        /// Copies the checkbox state into IsUsed directly so the limit, enable and validation steps
        /// that follow see the new state at once. This is skipped while binding.
        /// </summary>
        void OnCheckBoxInstalledCheckedChanged(object sender, EventArgs e)
        {
            if (!m_Binding)
            {
                m_Config.IsUsed = checkBoxInstalled.Checked;
                SetControlLimits();
                EnableDisableControls();
                ValidateControls();
            }
        }

        /// <summary>
        /// The dialog edits a clone of the signal settings; only on OK is the clone stored through
        /// MySignalConfig, so Cancel leaves the entry unchanged. If Clone does not yield a
        /// SignalConfig, no dialog is shown.
        /// </summary>
        void OnButtonSignalClick(object sender, EventArgs e)
        {
            var signalForm = new SignalForm(m_Config.Type);
            var configClone = MySignalConfig.Clone() as SignalConfig;
            if (configClone != null)
            {
                signalForm.Bind(configClone, m_ConfigUi);
                var dialogResult = signalForm.ShowDialog(this);
                if (dialogResult == DialogResult.OK)
                    MySignalConfig = configClone;
            }
        }

        /// <summary>
        /// Writes the name back before validation so the validity and uniqueness checks see the
        /// typed text rather than the last bound value.
        /// </summary>
        void OnTextBoxNameLeave(object sender, EventArgs e)
        {
            m_Config.ModuleName = textBoxName.Text;
            ValidateControls();
        }
        #endregion
        #region Methods Private
        /// <summary>
        /// Sets decimal places, Minimum, Maximum and range label text for each numeric group the
        /// type's template defines. Groups the template lacks keep their previous settings and are
        /// hidden by EnableDisableControls. Both temperature boxes share one range.
        /// </summary>
        protected override void SetControlLimits()
        {
            base.SetControlLimits();

            var configTemplate = m_ConfigUi.GetDeviceTemplate(m_Config.Type);

            // Setting Minimum or Maximum constrains the box's current Value to the new range,
            // which can raise ValueChanged and so reach OnTemperatureValueChanged.
            if (configTemplate != null && configTemplate.TemperatureConfig != null)
            {
                numericUpDownMaximumTemperature.DecimalPlaces = numericUpDownMinimumTemperature.DecimalPlaces = configTemplate.TemperatureConfig.Digits;
                numericUpDownMaximumTemperature.Maximum = numericUpDownMinimumTemperature.Maximum = (decimal)configTemplate.TemperatureConfig.RangeLabelUpperLimitUser;
                numericUpDownMaximumTemperature.Minimum = numericUpDownMinimumTemperature.Minimum = (decimal)configTemplate.TemperatureConfig.RangeLabelLowerLimitUser;
                labelRangeMaximumTemperature.Text = labelRangeMinimumTemperature.Text = GetRangeLabel(configTemplate.TemperatureConfig);
            }
            if (configTemplate != null && configTemplate.MakeUpFlowConfig != null)
            {
                numericUpDownMaximumMakeupFlow.DecimalPlaces = configTemplate.MakeUpFlowConfig.Digits;
                numericUpDownMaximumMakeupFlow.Maximum = (decimal)configTemplate.MakeUpFlowConfig.RangeLabelUpperLimitUser;
                numericUpDownMaximumMakeupFlow.Minimum = (decimal)configTemplate.MakeUpFlowConfig.RangeLabelLowerLimitUser;
                labelRangeMaximumMakeupFlow.Text = GetRangeLabel(configTemplate.MakeUpFlowConfig);
            }
            if (configTemplate != null && configTemplate.UtilFlowConfig != null)
            {
                numericUpDownMaximumUtilFlow.DecimalPlaces = configTemplate.UtilFlowConfig.Digits;
                numericUpDownMaximumUtilFlow.Maximum = (decimal)configTemplate.UtilFlowConfig.RangeLabelUpperLimitUser;
                numericUpDownMaximumUtilFlow.Minimum = (decimal)configTemplate.UtilFlowConfig.RangeLabelLowerLimitUser;
                labelRangeMaximumUtilFlow.Text = GetRangeLabel(configTemplate.UtilFlowConfig);
            }
            if (configTemplate != null && configTemplate.FuelFlowConfig != null)
            {
                numericUpDownMaximumFuelFlow.DecimalPlaces = configTemplate.FuelFlowConfig.Digits;
                numericUpDownMaximumFuelFlow.Maximum = (decimal)configTemplate.FuelFlowConfig.RangeLabelUpperLimitUser;
                numericUpDownMaximumFuelFlow.Minimum = (decimal)configTemplate.FuelFlowConfig.RangeLabelLowerLimitUser;
                labelRangeMaximumFuelFlow.Text = GetRangeLabel(configTemplate.FuelFlowConfig);
            }
        }

        /// <summary>
        /// Visibility follows what the type's template defines; Enabled follows the Installed
        /// checkbox. For example, a template without FuelFlowConfig hides the fuel row even when
        /// the detector is installed.
        /// </summary>
        protected override void EnableDisableControls()
        {
            base.EnableDisableControls();

            var configTemplate = m_ConfigUi.GetDeviceTemplate(m_Config.Type);
            var gdiConfigTemplate = configTemplate as GDIConfig;

            bool isUsed = checkBoxInstalled.Checked;
            // Name and signal editing are available only for an installed detector.
            labelName.Enabled = textBoxName.Enabled = buttonSignal.Enabled = isUsed;
            // The type selector also needs the ConfigUi-wide switch EnableDeviceTypeControls.
            labelType.Enabled = comboBoxType.Enabled = m_ConfigUi.EnableDeviceTypeControls && isUsed;

            // Fix for temperature ranges
            bool enable = (configTemplate != null) && (configTemplate.TemperatureConfig != null);
            numericUpDownMaximumTemperature.Visible = numericUpDownMinimumTemperature.Visible = labelRangeMinimumTemperature.Visible = labelRangeMaximumTemperature.Visible = labelMinimumTemperature.Visible = labelMaximumTemperature.Visible = enable;
            labelMaximumTemperature.Enabled = labelRangeMaximumTemperature.Enabled = labelMinimumTemperature.Enabled = labelRangeMinimumTemperature.Enabled = numericUpDownMaximumTemperature.Enabled = numericUpDownMinimumTemperature.Enabled = isUsed;

            // GDI labels differ from non-GDI labels
            labelMaximumFuelFlow.Text = (gdiConfigTemplate != null) ? Properties.Resources.GDIMaxFuelLabel : Properties.Resources.MaxFuelLabel;
            // Each label takes its GDI resource text when the template is a GDIConfig and its
            // regular text otherwise.
            labelMaximumUtilFlow.Text = (gdiConfigTemplate != null) ? Properties.Resources.GDIMaxUtilFlowLabel : Properties.Resources.MaxUtilFlowLabel;
            labelMaximumMakeupFlow.Text = (gdiConfigTemplate != null) ? Properties.Resources.GDIMaxMakeupFlowLabel : Properties.Resources.MaxMakeupFlowLabel;
            labelFuelGas.Text = (gdiConfigTemplate != null) ? Properties.Resources.GDIFuelTypeLabel : Properties.Resources.FuelTypeLabel;
            labelUtilGas.Text = (gdiConfigTemplate != null) ? Properties.Resources.GDIUtilTypeLabel : Properties.Resources.UtilTypeLabel;
            labelMakeupGas.Text = (gdiConfigTemplate != null) ? Properties.Resources.GDIMakeupTypeLabel : Properties.Resources.MakeupTypeLabel;

            // whichever flows this detector type has (if it's null, we don't have them)
            bool enableMakeupFlow = (configTemplate != null) && (configTemplate.MakeUpFlowConfig != null);
            labelRangeMaximumMakeupFlow.Visible = numericUpDownMaximumMakeupFlow.Visible = labelMaximumMakeupFlow.Visible = enableMakeupFlow;
            labelMaximumMakeupFlow.Enabled = labelRangeMaximumMakeupFlow.Enabled = numericUpDownMaximumMakeupFlow.Enabled = isUsed;
            bool enableUtilFlow = (configTemplate != null) && (configTemplate.UtilFlowConfig != null);
            labelRangeMaximumUtilFlow.Visible = numericUpDownMaximumUtilFlow.Visible = labelMaximumUtilFlow.Visible = enableUtilFlow;
            labelMaximumUtilFlow.Enabled = labelRangeMaximumUtilFlow.Enabled = numericUpDownMaximumUtilFlow.Enabled = isUsed;
            bool enableFuelFlow = (configTemplate != null) && (configTemplate.FuelFlowConfig != null);
            labelRangeMaximumFuelFlow.Visible = numericUpDownMaximumFuelFlow.Visible = labelMaximumFuelFlow.Visible = enableFuelFlow;
            labelMaximumFuelFlow.Enabled = labelRangeMaximumFuelFlow.Enabled = numericUpDownMaximumFuelFlow.Enabled = isUsed;

            // Can select gas used for makeup, fuel, util
            labelMakeupGas.Visible = comboBoxMakeupGasType.Visible = enableMakeupFlow &&
                (configTemplate.SupportedMakeUpFlowGasTypes != null) && (configTemplate.SupportedMakeUpFlowGasTypes.Length > 1);
            // A gas combo is shown only when the template lists more than one gas: with one
            // supported gas there is nothing to choose. The preceding flag ensures configTemplate
            // is non-null before its gas lists are read.
            labelMakeupGas.Enabled = comboBoxMakeupGasType.Enabled = isUsed;
            labelUtilGas.Visible = comboBoxUtilGasType.Visible = enableUtilFlow &&
                (configTemplate.SupportedUtilFlowGasTypes != null) && (configTemplate.SupportedUtilFlowGasTypes.Length > 1);
            labelUtilGas.Enabled = comboBoxUtilGasType.Enabled = isUsed;
            labelFuelGas.Visible = comboBoxFuelGasType.Visible = enableFuelFlow &&
                (configTemplate.SupportedFuelFlowGasTypes != null) && (configTemplate.SupportedFuelFlowGasTypes.Length > 1);
            labelFuelGas.Enabled = comboBoxFuelGasType.Enabled = isUsed;

            // Support multiple ADC full scales
            labelAdcFullScale.Visible = comboBoxAdcFullScale.Visible = (gdiConfigTemplate != null) &&
                (gdiConfigTemplate.SupportedAdcFullScales != null) && (gdiConfigTemplate.SupportedAdcFullScales.Length > 1);
            // The ADC combo follows the same rule, requiring a GDIConfig template with more than
            // one full scale.
            labelAdcFullScale.Enabled = comboBoxAdcFullScale.Enabled = isUsed;
        }

        /// <summary>
        /// Replaces the entry with a fresh clone of the new type's template, keeping the name,
        /// installed flag, location and the signal Offset and Factor from the old entry. The
        /// Trace1300DetectorConfig template is tried first; otherwise the generic template is used.
        /// If neither exists or the clone is of the wrong type, the entry stays as it is.
        /// </summary>
        void ApplyDefaultsFromTemplate()
        {
            var template = m_ConfigUi.GetDeviceTemplateEx<Trace1300DetectorConfig>(m_Config.Type);
            if (template != null)
            {
                var config = template.Clone() as Trace1300DetectorConfig;
                if (config != null)
                {
                    config.ModuleName = m_Config.ModuleName;
                    config.IsUsed = m_Config.IsUsed;
                    config.Location = m_Config.Location;
                    // MySignalConfig is read from the old m_Config here, because the entry is not
                    // swapped until after these copies. The values go into the clone's
                    // SignalConfig.
                    if (MySignalConfig != null)
                    {
                        config.SignalConfig.Offset = MySignalConfig.Offset;
                        config.SignalConfig.Factor = MySignalConfig.Factor;
                    }
                    // The new object takes the slot in the shared configuration, and Bind then
                    // points the control, its bindings and m_PreviousDetectorType at it.
                    m_ConfigUi.Config.InstalledDetectorConfigs[m_DetectorIndex] = config;
                    Bind(m_ConfigUi, m_DetectorIndex);
                }
            }
            else
            {
                // Fallback when no Trace1300DetectorConfig template exists for the type; the same
                // fields are carried over.
                var configTemplate = m_ConfigUi.GetDeviceTemplate(m_Config.Type);
                if (configTemplate != null)
                {
                    var config = configTemplate.Clone() as DetectorConfig;
                    if (config != null)
                    {
                        config.ModuleName = m_Config.ModuleName;
                        config.IsUsed = m_Config.IsUsed;
                        config.Location = m_Config.Location;
                        if (MySignalConfig != null)
                        {
                            config.SignalConfig.Offset = MySignalConfig.Offset;
                            config.SignalConfig.Factor = MySignalConfig.Factor;
                        }
                        m_ConfigUi.Config.InstalledDetectorConfigs[m_DetectorIndex] = config;
                        Bind(m_ConfigUi, m_DetectorIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Clears earlier errors and checks only installed detectors. The uniqueness check runs
        /// only when the name is valid, so textBoxName shows at most one message.
        /// </summary>
        internal override void ValidateControls()
        {
            ClearErrors();

            if (m_Config.IsUsed)
            {
                string msg;
                if (!m_ConfigUi.CheckModuleNameIsValid(m_Config, out msg))
                {
                    SetError(textBoxName, msg);
                }
                else if (!m_ConfigUi.CheckModuleNameUnique(m_Config, out msg))
                {
                    SetError(textBoxName, msg);
                }
            }
        }
        /// <summary>
        /// Clamps a stored limit pair to the template's user range, and does nothing if either
        /// object is null. With a range of 30 to 400: an upper limit of 420 becomes 400, and an
        /// upper limit of 10 also becomes 400. A lower limit of 5 becomes 30, and a lower limit of
        /// 410 also becomes 30.
        /// </summary>
        void EnsurePropertyConfigIsInRange(PropertyConfig config, PropertyConfig template)
        {
            if (config != null && template != null) 
            {
                if ((config.UpperLimit > template.RangeLabelUpperLimitUser) ||
                    (config.UpperLimit < template.RangeLabelLowerLimitUser)) 
                {
                    // User selected max chamber temperature appears as 450 degC upon 
                    // continuing to machine configuration page 2
                    config.UpperLimit = template.RangeLabelUpperLimitUser;            
                }                  
                // An out-of-range lower limit is always reset to the range's lower bound,
                // whichever side it fell out on.
                if ((config.LowerLimit > template.RangeLabelUpperLimitUser) ||
                    (config.LowerLimit < template.RangeLabelLowerLimitUser))
                {
                    config.LowerLimit = template.RangeLabelLowerLimitUser;
                }
            }
        }

        /// <summary>
        /// Applies the range clamp to all four property groups. Without a template the entry serves
        /// as its own template, so its limits are checked against its own range fields.
        /// </summary>
        void FixErrorsInExistingConfig()
        {
            var configTemplate = m_ConfigUi.GetDeviceTemplate(m_Config.Type);
            if (configTemplate == null)
            {
                configTemplate = m_Config;
            }

            EnsurePropertyConfigIsInRange(m_Config.TemperatureConfig, configTemplate.TemperatureConfig);
            EnsurePropertyConfigIsInRange(m_Config.MakeUpFlowConfig, configTemplate.MakeUpFlowConfig);
            EnsurePropertyConfigIsInRange(m_Config.FuelFlowConfig, configTemplate.FuelFlowConfig);
            EnsurePropertyConfigIsInRange(m_Config.UtilFlowConfig, configTemplate.UtilFlowConfig);
        }
        #endregion
        #region Properties Private

        /// <summary>
        /// The getter returns Int64SignalConfig only when the configuration uses the Int64 data
        /// interface and the entry is a Trace1300DetectorConfig; otherwise it returns SignalConfig.
        /// The setter assigns the same object to Int64SignalConfig when the entry is a
        /// Trace1300DetectorConfig, and always to SignalConfig.
        /// </summary>
        SignalConfig MySignalConfig
        {
            get
            {
                if (m_ConfigUi.Config.UseInt64DataInterface)
                {
                    var trace1300DetectorConfig = m_Config as Trace1300DetectorConfig;
                    if (trace1300DetectorConfig != null)
                    {
                        return trace1300DetectorConfig.Int64SignalConfig;
                    }
                }
                return m_Config.SignalConfig;
            }
            set
            {
                var trace1300DetectorConfig = m_Config as Trace1300DetectorConfig;
                if (trace1300DetectorConfig != null)
                {
                    trace1300DetectorConfig.Int64SignalConfig = value;
                }
                m_Config.SignalConfig = value;
            }
        }
        #endregion

        #region Fields Private
        /// <summary>
        /// The shared configuration and slot index set by Bind; ApplyDefaultsFromTemplate writes
        /// the replacement entry back through them.
        /// </summary>
        private ConfigUi m_ConfigUi;
        private int m_DetectorIndex;
        /// <summary>
        /// The entry currently bound. Bind reloads it from the slot, so it changes whenever
        /// ApplyDefaultsFromTemplate replaces the slot.
        /// </summary>
        private DetectorConfig m_Config;

        /// <summary>
        /// True only during Bind; handlers check it to ignore events caused by adding bindings.
        /// </summary>
        private bool m_Binding;
        /// <summary>
        /// Holds only the current entry; Bind clears it and adds the entry again on every bind.
        /// </summary>
        private readonly BindingSource m_BindingSource = new BindingSource();
        /// <summary>
        /// Overwritten by Bind with the bound type, then updated after each handled type change.
        /// </summary>
        private DetectorType m_PreviousDetectorType = (DetectorType)(-1);

        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Designer-held components and child controls, created by InitializeComponent.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelMinimumTemperature;
        private System.Windows.Forms.NumericUpDown numericUpDownMinimumTemperature;
        private System.Windows.Forms.Label labelMaximumTemperature;
        private System.Windows.Forms.NumericUpDown numericUpDownMaximumTemperature;
        private System.Windows.Forms.Label labelType;
        private System.Windows.Forms.ComboBox comboBoxType;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.CheckBox checkBoxInstalled;
        private System.Windows.Forms.Label labelMaximumMakeupFlow;
        private System.Windows.Forms.NumericUpDown numericUpDownMaximumMakeupFlow;
        private System.Windows.Forms.Label labelMaximumFuelFlow;
        private System.Windows.Forms.NumericUpDown numericUpDownMaximumFuelFlow;
        private System.Windows.Forms.Label labelMaximumUtilFlow;
        private System.Windows.Forms.NumericUpDown numericUpDownMaximumUtilFlow;
        private System.Windows.Forms.Label labelMakeupGas;
        private System.Windows.Forms.ComboBox comboBoxMakeupGasType;
        private System.Windows.Forms.Button buttonSignal;
        private System.Windows.Forms.Label labelRangeMaximumTemperature;
        private System.Windows.Forms.Label labelRangeMinimumTemperature;
        private System.Windows.Forms.Label labelRangeMaximumMakeupFlow;
        private System.Windows.Forms.Label labelRangeMaximumFuelFlow;
        private System.Windows.Forms.Label labelRangeMaximumUtilFlow;
        private System.Windows.Forms.Label labelFuelGas;
        private System.Windows.Forms.Label labelUtilGas;
        private System.Windows.Forms.ComboBox comboBoxFuelGasType;
        private System.Windows.Forms.ComboBox comboBoxUtilGasType;
        private System.Windows.Forms.Label labelAdcFullScale;
        private System.Windows.Forms.ComboBox comboBoxAdcFullScale;

        /// <summary>
        /// Disposes the designer component container when disposing from code, then lets the base
        /// release the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Each numeric box starts with a Maximum of 500 until SetControlLimits
        /// applies the template range. Text and positions come from the control's resources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DetectorControl));
            this.labelMinimumTemperature = new System.Windows.Forms.Label();
            this.numericUpDownMinimumTemperature = new System.Windows.Forms.NumericUpDown();
            this.labelMaximumTemperature = new System.Windows.Forms.Label();
            this.numericUpDownMaximumTemperature = new System.Windows.Forms.NumericUpDown();
            this.labelType = new System.Windows.Forms.Label();
            this.comboBoxType = new System.Windows.Forms.ComboBox();
            this.labelName = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.checkBoxInstalled = new System.Windows.Forms.CheckBox();
            this.labelMaximumMakeupFlow = new System.Windows.Forms.Label();
            this.numericUpDownMaximumMakeupFlow = new System.Windows.Forms.NumericUpDown();
            this.labelMaximumFuelFlow = new System.Windows.Forms.Label();
            this.numericUpDownMaximumFuelFlow = new System.Windows.Forms.NumericUpDown();
            this.labelMaximumUtilFlow = new System.Windows.Forms.Label();
            this.numericUpDownMaximumUtilFlow = new System.Windows.Forms.NumericUpDown();
            this.labelMakeupGas = new System.Windows.Forms.Label();
            this.comboBoxMakeupGasType = new System.Windows.Forms.ComboBox();
            this.buttonSignal = new System.Windows.Forms.Button();
            this.labelRangeMaximumTemperature = new System.Windows.Forms.Label();
            this.labelRangeMinimumTemperature = new System.Windows.Forms.Label();
            this.labelRangeMaximumMakeupFlow = new System.Windows.Forms.Label();
            this.labelRangeMaximumFuelFlow = new System.Windows.Forms.Label();
            this.labelRangeMaximumUtilFlow = new System.Windows.Forms.Label();
            this.labelFuelGas = new System.Windows.Forms.Label();
            this.labelUtilGas = new System.Windows.Forms.Label();
            this.comboBoxFuelGasType = new System.Windows.Forms.ComboBox();
            this.comboBoxUtilGasType = new System.Windows.Forms.ComboBox();
            this.labelAdcFullScale = new System.Windows.Forms.Label();
            this.comboBoxAdcFullScale = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinimumTemperature)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumTemperature)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumMakeupFlow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumFuelFlow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumUtilFlow)).BeginInit();
            this.SuspendLayout();
            // 
            // labelMinimumTemperature
            // 
            resources.ApplyResources(this.labelMinimumTemperature, "labelMinimumTemperature");
            this.labelMinimumTemperature.Name = "labelMinimumTemperature";
            // 
            // numericUpDownMinimumTemperature
            // 
            resources.ApplyResources(this.numericUpDownMinimumTemperature, "numericUpDownMinimumTemperature");
            this.numericUpDownMinimumTemperature.Maximum = new decimal(new int[] { 500, 0, 0, 0 });
            this.numericUpDownMinimumTemperature.Name = "numericUpDownMinimumTemperature";
            // 
            // labelMaximumTemperature
            // 
            resources.ApplyResources(this.labelMaximumTemperature, "labelMaximumTemperature");
            this.labelMaximumTemperature.Name = "labelMaximumTemperature";
            // 
            // numericUpDownMaximumTemperature
            // 
            resources.ApplyResources(this.numericUpDownMaximumTemperature, "numericUpDownMaximumTemperature");
            this.numericUpDownMaximumTemperature.Maximum = new decimal(new int[] { 500, 0, 0, 0 });
            this.numericUpDownMaximumTemperature.Name = "numericUpDownMaximumTemperature";
            // 
            // labelType
            // 
            resources.ApplyResources(this.labelType, "labelType");
            this.labelType.Name = "labelType";
            // 
            // comboBoxType
            // 
            this.comboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxType.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxType, "comboBoxType");
            this.comboBoxType.Name = "comboBoxType";
            // 
            // labelName
            // 
            resources.ApplyResources(this.labelName, "labelName");
            this.labelName.Name = "labelName";
            // 
            // textBoxName
            // 
            resources.ApplyResources(this.textBoxName, "textBoxName");
            this.textBoxName.Name = "textBoxName";
            // 
            // checkBoxInstalled
            // 
            resources.ApplyResources(this.checkBoxInstalled, "checkBoxInstalled");
            this.checkBoxInstalled.Name = "checkBoxInstalled";
            this.checkBoxInstalled.UseVisualStyleBackColor = true;
            // 
            // labelMaximumMakeupFlow
            // 
            resources.ApplyResources(this.labelMaximumMakeupFlow, "labelMaximumMakeupFlow");
            this.labelMaximumMakeupFlow.Name = "labelMaximumMakeupFlow";
            // 
            // numericUpDownMaximumMakeupFlow
            // 
            resources.ApplyResources(this.numericUpDownMaximumMakeupFlow, "numericUpDownMaximumMakeupFlow");
            this.numericUpDownMaximumMakeupFlow.Maximum = new decimal(new int[] { 500, 0, 0, 0 });
            this.numericUpDownMaximumMakeupFlow.Name = "numericUpDownMaximumMakeupFlow";
            // 
            // labelMaximumFuelFlow
            // 
            resources.ApplyResources(this.labelMaximumFuelFlow, "labelMaximumFuelFlow");
            this.labelMaximumFuelFlow.Name = "labelMaximumFuelFlow";
            // 
            // numericUpDownMaximumFuelFlow
            // 
            resources.ApplyResources(this.numericUpDownMaximumFuelFlow, "numericUpDownMaximumFuelFlow");
            this.numericUpDownMaximumFuelFlow.Maximum = new decimal(new int[] { 500, 0, 0, 0 });
            this.numericUpDownMaximumFuelFlow.Name = "numericUpDownMaximumFuelFlow";
            // 
            // labelMaximumUtilFlow
            // 
            resources.ApplyResources(this.labelMaximumUtilFlow, "labelMaximumUtilFlow");
            this.labelMaximumUtilFlow.Name = "labelMaximumUtilFlow";
            // 
            // numericUpDownMaximumUtilFlow
            // 
            resources.ApplyResources(this.numericUpDownMaximumUtilFlow, "numericUpDownMaximumUtilFlow");
            this.numericUpDownMaximumUtilFlow.Maximum = new decimal(new int[] { 500, 0, 0, 0 });
            this.numericUpDownMaximumUtilFlow.Name = "numericUpDownMaximumUtilFlow";
            // 
            // labelMakeupGas
            // 
            resources.ApplyResources(this.labelMakeupGas, "labelMakeupGas");
            this.labelMakeupGas.Name = "labelMakeupGas";
            // 
            // comboBoxMakeupGasType
            // 
            this.comboBoxMakeupGasType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMakeupGasType.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxMakeupGasType, "comboBoxMakeupGasType");
            this.comboBoxMakeupGasType.Name = "comboBoxMakeupGasType";
            // 
            // buttonSignal
            // 
            resources.ApplyResources(this.buttonSignal, "buttonSignal");
            this.buttonSignal.Name = "buttonSignal";
            this.buttonSignal.UseVisualStyleBackColor = true;
            this.buttonSignal.Click += new System.EventHandler(this.OnButtonSignalClick);
            // 
            // labelRangeMaximumTemperature
            // 
            resources.ApplyResources(this.labelRangeMaximumTemperature, "labelRangeMaximumTemperature");
            this.labelRangeMaximumTemperature.Name = "labelRangeMaximumTemperature";
            // 
            // labelRangeMinimumTemperature
            // 
            resources.ApplyResources(this.labelRangeMinimumTemperature, "labelRangeMinimumTemperature");
            this.labelRangeMinimumTemperature.Name = "labelRangeMinimumTemperature";
            // 
            // labelRangeMaximumMakeupFlow
            // 
            resources.ApplyResources(this.labelRangeMaximumMakeupFlow, "labelRangeMaximumMakeupFlow");
            this.labelRangeMaximumMakeupFlow.Name = "labelRangeMaximumMakeupFlow";
            // 
            // labelRangeMaximumFuelFlow
            // 
            resources.ApplyResources(this.labelRangeMaximumFuelFlow, "labelRangeMaximumFuelFlow");
            this.labelRangeMaximumFuelFlow.Name = "labelRangeMaximumFuelFlow";
            // 
            // labelRangeMaximumUtilFlow
            // 
            resources.ApplyResources(this.labelRangeMaximumUtilFlow, "labelRangeMaximumUtilFlow");
            this.labelRangeMaximumUtilFlow.Name = "labelRangeMaximumUtilFlow";
            // 
            // labelFuelGas
            // 
            resources.ApplyResources(this.labelFuelGas, "labelFuelGas");
            this.labelFuelGas.Name = "labelFuelGas";
            // 
            // labelUtilGas
            // 
            resources.ApplyResources(this.labelUtilGas, "labelUtilGas");
            this.labelUtilGas.Name = "labelUtilGas";
            // 
            // comboBoxFuelGasType
            // 
            this.comboBoxFuelGasType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFuelGasType.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxFuelGasType, "comboBoxFuelGasType");
            this.comboBoxFuelGasType.Name = "comboBoxFuelGasType";
            // 
            // comboBoxUtilGasType
            // 
            this.comboBoxUtilGasType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxUtilGasType.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxUtilGasType, "comboBoxUtilGasType");
            this.comboBoxUtilGasType.Name = "comboBoxUtilGasType";
            // 
            // labelAdcFullScale
            // 
            resources.ApplyResources(this.labelAdcFullScale, "labelAdcFullScale");
            this.labelAdcFullScale.Name = "labelAdcFullScale";
            // 
            // comboBoxAdcFullScale
            // 
            this.comboBoxAdcFullScale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAdcFullScale.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxAdcFullScale, "comboBoxAdcFullScale");
            this.comboBoxAdcFullScale.Name = "comboBoxAdcFullScale";
            // 
            // DetectorControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.comboBoxAdcFullScale);
            this.Controls.Add(this.labelAdcFullScale);
            this.Controls.Add(this.comboBoxUtilGasType);
            this.Controls.Add(this.comboBoxFuelGasType);
            this.Controls.Add(this.labelUtilGas);
            this.Controls.Add(this.labelFuelGas);
            this.Controls.Add(this.labelRangeMaximumUtilFlow);
            this.Controls.Add(this.labelRangeMaximumFuelFlow);
            this.Controls.Add(this.labelRangeMaximumMakeupFlow);
            this.Controls.Add(this.labelRangeMinimumTemperature);
            this.Controls.Add(this.labelRangeMaximumTemperature);
            this.Controls.Add(this.buttonSignal);
            this.Controls.Add(this.labelMakeupGas);
            this.Controls.Add(this.comboBoxMakeupGasType);
            this.Controls.Add(this.labelMaximumUtilFlow);
            this.Controls.Add(this.numericUpDownMaximumUtilFlow);
            this.Controls.Add(this.labelMaximumFuelFlow);
            this.Controls.Add(this.numericUpDownMaximumFuelFlow);
            this.Controls.Add(this.labelMaximumMakeupFlow);
            this.Controls.Add(this.numericUpDownMaximumMakeupFlow);
            this.Controls.Add(this.labelMinimumTemperature);
            this.Controls.Add(this.numericUpDownMinimumTemperature);
            this.Controls.Add(this.labelMaximumTemperature);
            this.Controls.Add(this.numericUpDownMaximumTemperature);
            this.Controls.Add(this.labelType);
            this.Controls.Add(this.comboBoxType);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.checkBoxInstalled);
            this.Name = "DetectorControl";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinimumTemperature)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumTemperature)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumMakeupFlow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumFuelFlow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumUtilFlow)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
