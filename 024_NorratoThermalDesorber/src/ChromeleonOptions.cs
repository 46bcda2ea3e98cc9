/*
 * A user control that edits the device name, pressure unit and logging flag of a config object
 * through WinForms data binding, and the load and unload temperatures directly in the instrument
 * setup's configuration variables. Bind attaches a config and rebuilds every binding. While it
 * runs it sets m_Binding, so the change handlers, which fire as the controls receive their values,
 * do not write those values back. Temperature controls are shown only when the setup has the
 * matching variable, and the logging option only in debug mode. ValidateDeviceName runs on every
 * edit of the name and reports through the error provider.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CmHelpers;
using JetBrains.Annotations;
using Norrato.TOFDS.Instrument.BonanzaTD;
using Norrato.ThermalDesorber.Properties;

#endregion

namespace Norrato.ThermalDesorber
{
    public partial class ChromeleonOptions : UserControl
    {
        /// <summary>
        /// Turns a list item into the text the combo box shows for it; BindComboBox pairs each item
        /// with this text.
        /// </summary>
        public delegate String KeyToValue<in T>(T obj);

        /// <summary>
        /// True only while Bind runs; the handlers test it to ignore events raised by loading
        /// values into the controls.
        /// </summary>
        private bool m_Binding;
        private NorratoTDConfig m_Config;
        private bool m_DebugMode;
        /// <summary>
        /// Setup whose ConfigurationVariables hold the temperatures; the temperature controls read
        /// from it and write to it, not to the config object.
        /// </summary>
        private readonly NewInstrumentSetup m_TDSetup;
        /// <summary>
        /// Holds exactly one item, the current config, which every data binding of this control
        /// refers to.
        /// </summary>
        readonly BindingSource m_BindingSource = new BindingSource();
        /// <summary>
        /// Variable names in the setup; whether each key is present decides if its temperature
        /// control is shown at all.
        /// </summary>
        private const string LoadTemp = "LoadTemp";
        private const string UltrAUnloadTemp = "UltrAUnloadTemp";

        public ChromeleonOptions(NewInstrumentSetup tdsetup, Boolean debugMode)
        {
            m_TDSetup = tdsetup;
            m_DebugMode = debugMode;
            InitializeComponent();
            textBoxDeviceName.TextChanged += OnDeviceNameTextChanged;
            checkBoxEnableLogging.CheckedChanged += OnCheckBoxEnableLoggingCheckedChanged;
            numericUpDownLoadTemperature.ValueChanged += OnNumericUpDownLoadTemperatureValueChanged;
            numericUpDownUnloadTemperature.ValueChanged += OnNumericUpDownUnloadTemperatureValueChanged;
        }

        /// <summary>
        /// Bind is called again each time the tab is entered, so old bindings are cleared first;
        /// adding a second binding for the same control property would throw.
        /// </summary>
        public void Bind([NotNull] NorratoTDConfig config)
        {
            m_Binding = true;
            m_Config = config;
            textBoxDeviceName.DataBindings.Clear();
            comboBoxPressureUnit.DataBindings.Clear();
            checkBoxEnableLogging.DataBindings.Clear();
            m_BindingSource.Clear();
            m_BindingSource.Add(config);
            textBoxDeviceName.DataBindings.Add("Text", m_BindingSource, "DeviceName");
            BindComboBox(comboBoxPressureUnit, "SelectedValue", m_BindingSource, "SelectedPressureUnit", config.SupportPressureUnits, UnitConversionEx.PhysUnitName);
            // OnPropertyChanged pushes the check state into the config as soon as it changes, not
            // when the control is validated.
            checkBoxEnableLogging.DataBindings.Add("Checked", m_BindingSource, "EnableLogging", true, DataSourceUpdateMode.OnPropertyChanged);
            EnableDisableControls();
            // Runs while m_Binding is still true, so the ValueChanged events raised by setting
            // Minimum, Maximum and Value do not write back into the setup.
            BindLoadUnloadProperties(numericUpDownLoadTemperature, LoadTemp, labelLoadTemperature, labelRangeLoadTemp);
            BindLoadUnloadProperties(numericUpDownUnloadTemperature, UltrAUnloadTemp, labelUnloadTemperature, labelRangeUnloadTemp);
            m_Binding = false;
        }

        /// <summary>
        /// Shows or hides the control with its label and range label depending on whether the setup
        /// has the parameter; if it does, reads the limits and units from the setup's variable
        /// description, then loads the current value.
        /// </summary>
        private void BindLoadUnloadProperties(NumericUpDown control, String parameter, Label label, Label range)
        {
            label.Visible = range.Visible = control.Visible = control.Enabled = m_TDSetup.ConfigurationVariables.ContainsKey(parameter);
            if (control.Enabled)
            {
                var description = String.Empty;
                var units = String.Empty;
                Type type = null;
                // The description call must replace these defaults, because the decimal casts
                // below throw OverflowException for Double.MinValue and Double.MaxValue.
                var minimum = Double.MinValue;
                var maximum = Double.MaxValue;
                var values = new List<string>();
                m_TDSetup.ConfigurationVariableDescription(parameter, ref description, ref units, ref type, ref minimum, ref maximum, ref values);
                control.Maximum = (decimal) maximum;
                control.Minimum = (decimal) minimum;
                int result;
                // Parsed as an integer with the invariant culture; "120" or "120.0" parse, "120.5"
                // fails and leaves the control's value as it was. A parsed value outside
                // Minimum..Maximum is rejected by the Value setter.
                if (Int32.TryParse(m_TDSetup.ConfigurationVariables[parameter], NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    control.Value = result;
                }
                // For example a minimum of 20, maximum of 300 and units "C" give "[20...300 C]";
                // the doubles are formatted with the current culture.
                range.Text = string.Format("[{0}...{1} {2}]", minimum, maximum, units);
            }
        }

        /// <summary>
        /// Builds key/text pairs so the combo shows the text (Value) while SelectedValue carries
        /// the item itself (Key), then binds SelectedValue to the data member. A null data source
        /// gives an empty list.
        /// </summary>
        public static void BindComboBox<T>([NotNull] ComboBox combo, String propertyName, [NotNull] BindingSource bindingSource, String dataMember, IEnumerable<T> dataSource, KeyToValue<T> keyToValue)
        {
            combo.DataBindings.Clear();
            var list = new List<KeyValuePair<T, String>>();
            if (dataSource != null)
            {
                foreach (var value in dataSource)
                {
                    list.Add(new KeyValuePair<T, String>(value, keyToValue(value)));
                }
            }
            combo.DataSource = new BindingSource(list, null);
            combo.DisplayMember = "Value";
            combo.ValueMember = "Key";
            combo.DataBindings.Add(propertyName, bindingSource, dataMember, true, DataSourceUpdateMode.OnPropertyChanged);
        }

        private void OnNumericUpDownLoadTemperatureValueChanged(object sender, EventArgs e)
        {
            if (!m_Binding)
            {
                // Passes a one-entry dictionary to the ConfigurationVariables setter; the value is
                // written in invariant form, e.g. 150 becomes "150".
                m_TDSetup.ConfigurationVariables = new Dictionary<string, string>{{LoadTemp, numericUpDownLoadTemperature.Value.ToString(CultureInfo.InvariantCulture)}};
            }
        }

        private void OnNumericUpDownUnloadTemperatureValueChanged(object sender, EventArgs e)
        {
            if (!m_Binding)
            {
                m_TDSetup.ConfigurationVariables = new Dictionary<string, string>{{UltrAUnloadTemp, numericUpDownUnloadTemperature.Value.ToString(CultureInfo.InvariantCulture)}};
            }
        }

        /// <summary>
        /// Validation runs on every text change, including changes made by the data binding.
        /// </summary>
        private void OnDeviceNameTextChanged(object sender, EventArgs e)
        {
            ValidateDeviceName();
        }

        private void OnCheckBoxEnableLoggingCheckedChanged(object sender, EventArgs e)
        {
            if (!m_Binding)
            {
                // Writes the flag into the config directly and then refreshes which controls are
                // shown.
                m_Config.EnableLogging = checkBoxEnableLogging.Checked;
                EnableDisableControls();
            }
        }

        /// <summary>
        /// The temperature group appears if either temperature key exists, each spin box only for
        /// its own key, and the debug group and logging box only in debug mode.
        /// </summary>
        private void EnableDisableControls()
        {
            Boolean hasLoadTemp = m_TDSetup.ConfigurationVariables.ContainsKey(LoadTemp), hasUnloadTemp = m_TDSetup.ConfigurationVariables.ContainsKey(UltrAUnloadTemp);
            groupBoxLoadTemperature.Visible = groupBoxLoadTemperature.Enabled = hasLoadTemp || hasUnloadTemp;
            numericUpDownLoadTemperature.Visible = numericUpDownLoadTemperature.Enabled = hasLoadTemp;
            numericUpDownUnloadTemperature.Visible = numericUpDownUnloadTemperature.Enabled = hasUnloadTemp;
            groupBoxDebugOptions.Visible = groupBoxDebugOptions.Enabled = m_DebugMode;
            checkBoxEnableLogging.Visible = checkBoxEnableLogging.Enabled = m_DebugMode;
        }

        /// <summary>
        /// Returns an empty string when the name is valid, otherwise the message. The pattern needs
        /// the whole text to be one or more word characters: "TD_1" passes, "TD 1" fails on the
        /// space, and an empty text gets the must-have-name message instead.
        /// </summary>
        internal String ValidateDeviceName()
        {
            var error = String.Empty;
            var regex = new Regex(@"^[\w]{1,}$");
            if (string.IsNullOrEmpty(textBoxDeviceName.Text))
            {
                error = Resources.ERR_ModuleMustHaveName;
            }
            else if (!regex.IsMatch(textBoxDeviceName.Text))
            {
                error = Resources.ERR_NameInvalid;
            }
            // Cleared before setting so only the current error stays on the text box.
            errorProvider1.Clear();
            if (!string.IsNullOrEmpty(error))
            {
                errorProvider1.SetError(textBoxDeviceName, error);
            }
            return error;
        }
    }
}
