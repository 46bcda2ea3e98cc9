/*
 * A user control that edits the standby temperatures and flows of the desorb heater and the trap,
 * plus the desorb flow mode. Check boxes and spin boxes are data-bound to a config object, and the
 * value handlers also write formatted strings into the setup's ConfigurationVariables under
 * standby keys. Bind rebuilds every binding with m_Binding set so the events raised by loading
 * values are ignored; after that the check handlers update the config and refresh which controls
 * are enabled, shown and coloured. The two radio buttons carry the FlowMode they stand for in
 * their Tag.
 */
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.DDK.HelpTopics;
using Norrato.TOFDS.Instrument.BonanzaTD;
using CmHelpers;

namespace Norrato.ThermalDesorber
{
    public partial class StandbySettings : UserControl
    {
        /// <summary>
        /// The help button and help requests open the same topic, owned by the form that hosts this
        /// control.
        /// </summary>
        private void OnButtonHelpClick(object sender, System.EventArgs e)
        {
            m_HelpManager.CallHelpSystem(ParentForm.Handle, TopicId.PrgmWiz);
        }

        private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            m_HelpManager.CallHelpSystem(ParentForm.Handle, TopicId.PrgmWiz);
        }

        /// <summary>
        /// True only while Bind runs; handlers return early so loaded values are not written back.
        /// </summary>
        private bool m_Binding;
        private NorratoTDConfig m_Config;
        private readonly NewInstrumentSetup m_TDSetup;
        private readonly BindingSource m_BindingSource = new BindingSource();
        private readonly HelpManager m_HelpManager = new HelpManager();

        public StandbySettings(NewInstrumentSetup tdsetup)
        {
            m_TDSetup = tdsetup;
            InitializeComponent();
            buttonHelp.Click += OnButtonHelpClick;
            numericUpDownDesorb.ValueChanged += onDesorbValueChanged;
            checkBoxDesorb.CheckedChanged += onDesorbCheckedChanged;
            checkBoxDesorbFlow.CheckedChanged += onDesorbFlowCheckedChanged;
            numericUpDownDesorbFlow.ValueChanged += onDesorbFlowValueChanged;
            // Leave is wired to the same handler, so the current value is written again when focus
            // leaves the box.
            numericUpDownDesorbFlow.Leave += onDesorbFlowValueChanged;
            radioButtonDesorbFlowGC.CheckedChanged += onDesorbFlowModeChanged;
            radioButtonDesorbFlowMultiport.CheckedChanged += onDesorbFlowModeChanged;

            numericUpDownTrap.ValueChanged += onTrapValueChanged;
            checkBoxTrap.CheckedChanged += onTrapCheckedChanged;
            numericUpDownTrapFlow.ValueChanged += onTrapFlowValueChanged;
            numericUpDownTrapFlow.Leave += onTrapFlowValueChanged;
            checkBoxTrapFlow.CheckedChanged += onTrapFlowCheckedChanged;
        }

        /// <summary>
        /// Bind runs on each entry of the tab, so old bindings are cleared before new ones are
        /// added; a control cannot hold two bindings for one property.
        /// </summary>
        public void Bind(NorratoTDConfig config)
        {
            m_Binding = true;

            m_Config = config;
            ClearBinding();
            m_BindingSource.Clear();
            m_BindingSource.Add(config);

            // The check boxes use the default update mode, so their handlers also write the flag
            // into the config directly.
            checkBoxDesorb.DataBindings.Add("Checked", m_BindingSource, "DesorbEnabled", true);
            numericUpDownDesorb.DataBindings.Add("Value", m_BindingSource, "DesorbTemp", true, DataSourceUpdateMode.OnPropertyChanged);

            checkBoxTrap.DataBindings.Add("Checked", m_BindingSource, "TrapEnabled", true);
            numericUpDownTrap.DataBindings.Add("Value", m_BindingSource, "TrapTemp", true, DataSourceUpdateMode.OnPropertyChanged);

            checkBoxDesorbFlow.DataBindings.Add("Checked", m_BindingSource, "DesorbFlowEnabled", true);
            numericUpDownDesorbFlow.DataBindings.Add("Value", m_BindingSource, "DesorbFlow", true, DataSourceUpdateMode.OnPropertyChanged);

            checkBoxTrapFlow.DataBindings.Add("Checked", m_BindingSource, "TrapFlowEnabled", true);
            numericUpDownTrapFlow.DataBindings.Add("Value", m_BindingSource, "TrapFlow", true, DataSourceUpdateMode.OnPropertyChanged);

            // The property name comes from an expression, so both buttons bind to the same
            // DesorbFlowMode member under its current name.
            bindRadioButton(radioButtonDesorbFlowGC, "AccessibleName", PropertiesHelper.GetPropertyName(() => m_Config.DesorbFlowMode), NorratoTDConfig.FlowMode.GC);
            bindRadioButton(radioButtonDesorbFlowMultiport, "AccessibleName", PropertiesHelper.GetPropertyName(() => m_Config.DesorbFlowMode), NorratoTDConfig.FlowMode.Multiport);

            // The mode group is refreshed last, after binding has set the radio buttons it reads.
            EnableDisableDesorbControls();
            EnableDisableTrapControls();
            EnableDisableControls();
            m_Binding = false;
        }

        /// <summary>
        /// Binds the button's AccessibleName to the flow mode and, after each successful transfer,
        /// checks the button only if that name equals its own mode. With DesorbFlowMode =
        /// Multiport, both buttons' AccessibleName become "Multiport"; the GC button compares it
        /// with "GC" and is unchecked, the Multiport button matches and is checked.
        /// </summary>
        private void bindRadioButton([NotNull] RadioButton radioButton, [NotNull] String property, [NotNull] String dataMember, object value)
        {
            radioButton.DataBindings.Add(property, m_BindingSource, dataMember, true, DataSourceUpdateMode.OnPropertyChanged).BindingComplete +=
            (sender, args) =>
            {
                if (args.BindingCompleteState == BindingCompleteState.Success)
                {
                    ((RadioButton) ((Binding) sender).Control).Checked = Equals(((Binding) sender).Control.AccessibleName, value.ToString());
                }
            };
        }

        /// <summary>
        /// Disabled only when Multiport is checked and desorb flow is off; enabled when GC is
        /// selected or when Multiport is selected with desorb flow on.
        /// </summary>
        private void EnableDisableControls()
        {
            desorbFlowModeGroupBox.Enabled = ((m_Config.DesorbFlowEnabled && radioButtonDesorbFlowMultiport.Checked) || !radioButtonDesorbFlowMultiport.Checked);
        }

        private void EnableDisableDesorbControls()
        {
            numericUpDownDesorb.Enabled = m_Config.DesorbEnabled;
            // Desorb flow controls are hidden when desorb flow is off, while the trap flow box
            // below is only disabled.
            textBoxDesorbFlow.Visible = numericUpDownDesorbFlow.Visible = m_Config.DesorbFlowEnabled;
            // Window colour marks an editable box, Control colour a disabled one.
            numericUpDownDesorb.BackColor = m_Config.DesorbEnabled ? System.Drawing.SystemColors.Window : System.Drawing.SystemColors.Control;
            numericUpDownDesorbFlow.BackColor = m_Config.DesorbFlowEnabled ? System.Drawing.SystemColors.Window : System.Drawing.SystemColors.Control;
        }

        private void EnableDisableTrapControls()
        {
            numericUpDownTrap.Enabled = m_Config.TrapEnabled;
            numericUpDownTrapFlow.Enabled = m_Config.TrapFlowEnabled;
            numericUpDownTrap.BackColor = m_Config.TrapEnabled ? System.Drawing.SystemColors.Window : System.Drawing.SystemColors.Control;
            numericUpDownTrapFlow.BackColor = m_Config.TrapFlowEnabled ? System.Drawing.SystemColors.Window : System.Drawing.SystemColors.Control;
        }

        private void onDesorbValueChanged(object sender, System.EventArgs e)
        {
            if (m_Binding)
            {
                return;
            }
            // "f0" writes a whole number in invariant form, e.g. 120.6 becomes "121".
            m_TDSetup.ConfigurationVariables["StandbyHeaterTemp"] = numericUpDownDesorb.Value.ToString("f0", System.Globalization.CultureInfo.InvariantCulture);
        }

        private void onTrapValueChanged(object sender, System.EventArgs e)
        {
            if (m_Binding)
            {
                return;
            }
            m_TDSetup.ConfigurationVariables["StandbyTrapTemp"] = numericUpDownTrap.Value.ToString("f0", System.Globalization.CultureInfo.InvariantCulture);
        }

        private void onDesorbFlowModeChanged(object sender, System.EventArgs e)
        {
            // Events from anything other than a radio button are ignored.
            var radioButton = sender as RadioButton;
            if (radioButton == null)
            {
                return;
            }

            // Ignore the initial unchecking event.
            if (!radioButton.Checked || ((NorratoTDConfig.FlowMode)(radioButton.Tag)) == m_Config.DesorbFlowMode)
            {
                // Also skips a button that becomes checked with the mode the config already holds,
                // such as when binding re-checks the current mode, so nothing is written.
                return;
            }

            EnableDisableControls();
            if (!m_Binding)
            {
                // Written as the literal "GC" or "Multiport", whichever button is now checked.
                m_TDSetup.ConfigurationVariables["StandbyHeaterFlowMode"] = radioButtonDesorbFlowGC.Checked ? "GC" : "Multiport";
            }
        }

        private void onDesorbFlowValueChanged(object sender, System.EventArgs e)
        {
            if (m_Binding)
            {
                return;
            }
            // "f1" keeps one decimal in invariant form, e.g. 4.04 becomes "4.0".
            m_TDSetup.ConfigurationVariables["StandbyHeaterFlow"] = numericUpDownDesorbFlow.Value.ToString("f1", System.Globalization.CultureInfo.InvariantCulture);
        }

        private void onTrapFlowValueChanged(object sender, System.EventArgs e)
        {
            if (m_Binding)
            {
                return;
            }
            m_TDSetup.ConfigurationVariables["StandbyTrapFlow"] = numericUpDownTrapFlow.Value.ToString("f1", System.Globalization.CultureInfo.InvariantCulture);
        }

        private void onDesorbCheckedChanged(object sender, System.EventArgs e)
        {
            if (!m_Binding)
            {
                // Updates the config, then both the flow mode group, which depends on the desorb
                // state, and the desorb controls.
                m_Config.DesorbEnabled = checkBoxDesorb.Checked;
                EnableDisableControls();
                EnableDisableDesorbControls();
            }
        }

        private void onTrapCheckedChanged(object sender, System.EventArgs e)
        {
            if (!m_Binding)
            {
                m_Config.TrapEnabled = checkBoxTrap.Checked;
                EnableDisableTrapControls();
            }
        }

        private void onDesorbFlowCheckedChanged(object sender, System.EventArgs e)
        {
            if (!m_Binding)
            {
                // A change here can enable or disable the flow mode group when Multiport is
                // selected, so both refreshes run.
                m_Config.DesorbFlowEnabled = checkBoxDesorbFlow.Checked;
                EnableDisableControls();
                EnableDisableDesorbControls();
            }
        }
        private void onTrapFlowCheckedChanged(object sender, System.EventArgs e)
        {
            if (!m_Binding)
            {
                // Trap changes affect only the trap controls, so the mode group is not refreshed.
                m_Config.TrapFlowEnabled = checkBoxTrapFlow.Checked;
                EnableDisableTrapControls();
            }
        }
    }
}
