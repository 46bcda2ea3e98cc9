/*
 * A WinForms user control that edits the standby values of one NorratoTDConfig and shows extra
 * panels only for modules listed in the instrument setup. Bind attaches the config through a
 * one-item BindingSource, works out which module panels apply, and then sets each control's
 * enabled and visible state. Bind must run before the check boxes are used, because their
 * CheckedChanged handlers write to the bound config. The m_Binding flag is shared between Bind and
 * those handlers, so events raised while bindings are rebuilt are ignored. The module flags are
 * read from the setup once per Bind and stay fixed until the next Bind.
 */
namespace Norrato.ThermalDesorber
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Norrato.TOFDS.Instrument.BonanzaTD;

    /// <summary>
    /// Edits the standby values of one NorratoTDConfig; module-dependent panels are shown
    /// according to the setup's "Remove from configured" list.
    /// </summary>
    public class StandbySettings : UserControl
    {
        /// <summary>
        /// Bool variable indicates if binding in progress
        /// </summary>
        bool m_Binding;
        /// <summary>
        /// norrato td config object
        /// </summary>
        NorratoTDConfig m_Config;
        /// <summary>
        /// The Td setup
        /// </summary>
        private readonly NewInstrumentSetup m_TDSetup;
        /// <summary>
        /// Condition variable to check if kori local icc is configured
        /// </summary>
        private bool m_KoriConfigured;
        /// <summary>
        /// Condition variable to check if ULTRA PRO local icc is configured
        /// </summary>
        private bool m_UltraProConfigured;
        /// <summary>
        /// Condition variable to check if CIA Advantage with UseCanisterLines configured
        /// </summary>
        private bool m_CIAAdvantageCanisterLineConfigured;

        #region SetMethod BindingSource
        /// <summary>
        /// Holds exactly one item, the config passed to the latest Bind, and every control binding
        /// uses it as its data source.
        /// </summary>
        readonly BindingSource m_BindingSource = new BindingSource();
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="StandbySettings"/> class by its TD setup
        /// </summary>
        /// <param name="tdsetup"></param>
        public StandbySettings(NewInstrumentSetup tdsetup)
        {
            // Stored here but read only by CheckIfCertainModulesConfigured during Bind.
            m_TDSetup = tdsetup;
            InitializeComponent();

            // Subscribed after InitializeComponent because the check boxes exist only from then
            // on; both handlers depend on m_Binding and m_Config, which Bind sets.
            checkBoxStandbySplitOn.CheckedChanged += OnCheckBoxStandbySplitOnCheckedChanged;
            checkBoxPelteirTimout.CheckedChanged += OnCheckBoxPeltierTimeoutOnCheckedChanged;
        }

        /// <summary>
        /// Method binding with configuration
        /// </summary>
        /// <param name="config">
        /// norrato td config object
        /// </param>
        public void Bind(NorratoTDConfig config)
        {
            // Raised first so the handlers ignore any CheckedChanged events fired while bindings
            // are removed and added.
            m_Binding = true;
            m_Config = config;
            // Every Bind adds a binding for the same property again, and WinForms throws when a
            // control gets a second binding for one property, so the old bindings are cleared
            // first.
            numericUpDownStandbyTimeout.DataBindings.Clear();
            checkBoxStandbySplitOn.DataBindings.Clear();
            numericUpDownStandbyFlow.DataBindings.Clear();
            numericUpDownFlowPathTemp.DataBindings.Clear();
            numericUpDownTrapLowTemp.DataBindings.Clear();
            checkBoxPelteirTimout.DataBindings.Clear();
            numericUpDownPeltierTimeout.DataBindings.Clear();
            numericUpDownKoriTrapLowTemp.DataBindings.Clear();
            numericUpDownCanisterLinesTemp.DataBindings.Clear();
            numericUpDownUltraEmptyTube.DataBindings.Clear();

            // Dropping the previous config means the bindings below resolve only against the new
            // one.
            m_BindingSource.Clear();
            m_BindingSource.Add(config);

            // Text bindings use the default mode and write back on validation. The check boxes
            // write back as soon as they change; they bind Checked, a bool like the properties
            // (Mono formats no bool into CheckState).
            numericUpDownStandbyTimeout.DataBindings.Add("Text", m_BindingSource, "StandbyTimeout");
            checkBoxStandbySplitOn.DataBindings.Add("Checked", m_BindingSource, "StandbySplitOn", true, DataSourceUpdateMode.OnPropertyChanged);
            numericUpDownStandbyFlow.DataBindings.Add("Text", m_BindingSource, "StandbySplitFlow");
            numericUpDownFlowPathTemp.DataBindings.Add("Text", m_BindingSource, "StandbyFlowPathTemp");
            numericUpDownTrapLowTemp.DataBindings.Add("Text", m_BindingSource, "StandbyTrapLowTemp");
            checkBoxPelteirTimout.DataBindings.Add("Checked", m_BindingSource, "EnablePeltierTimeout", true, DataSourceUpdateMode.OnPropertyChanged);
            numericUpDownPeltierTimeout.DataBindings.Add("text", m_BindingSource, "PeltierTimeout");
            numericUpDownKoriTrapLowTemp.DataBindings.Add("Text", m_BindingSource, "StandbyKoriTrapLowTemp");
            // These two are bound whatever the module flags say; only the visibility of their
            // panels depends on those flags.
            numericUpDownCanisterLinesTemp.DataBindings.Add("Text", m_BindingSource, "CanisterLinesTemp");
            numericUpDownUltraEmptyTube.DataBindings.Add("Text", m_BindingSource, "StandbyTube");  

            // Must run before EnableDisableControls, which copies the module flags into panel
            // visibility.
            CheckIfCertainModulesConfigured();
            EnableDisableControls();

            // Lowered only once all state is in place, so from here on check box changes reach the
            // handlers.
            m_Binding = false;
        }

        /// <summary> 
        /// To Check if the particular modules with certain configuration are enabled or not
        /// </summary>
        private void CheckIfCertainModulesConfigured()
        {
            // Each starts false, so every Bind resets the flags; if the setup has no "Remove from
            // configured" key, all three module panels end up hidden.
            bool kori = false;
            bool ultraPro = false;
            bool ciaAdvCannLines = false;

            if (m_TDSetup.ConfigurationVariables.ContainsKey("Remove from configured"))
            {
                // Only availableValues is used; the other ref arguments are there to satisfy
                // ConfigurationVariableDescription's signature.
                string variableCaption = string.Empty;
                string variableUnit = string.Empty;
                Type variableType = null;
                double minValue = double.MinValue;
                double maxValue = double.MaxValue;
                List<string> availableValues = new List<string>();
                m_TDSetup.ConfigurationVariableDescription("Remove from configured", ref variableCaption, ref variableUnit, ref variableType, ref minValue, ref maxValue, ref availableValues);
                // Check if certain modules are exist
                if (availableValues.Contains("Kori-xr"))
                {
                    kori = true;
                }

                // Either CIA Advantage name qualifies, but UseCanisterLines must also hold exactly
                // "True"; a value of "true" or a missing key leaves the flag false.
                if (availableValues.Contains("CIA Advantage HL") ||
                    availableValues.Contains("CIA Advantage T"))
                {
                    if (m_TDSetup.ConfigurationVariables.ContainsKey("UseCanisterLines") &&
                        m_TDSetup.ConfigurationVariables["UseCanisterLines"] == "True")
                    {
                        ciaAdvCannLines = true;
                    }
                }

                if (availableValues.Contains("ULTRA-xr Pro"))
                {
                    ultraPro = true;
                }
            }

            // The fields are assigned only here, once per Bind, from the locals computed above.
            m_KoriConfigured = kori;
            m_UltraProConfigured = ultraPro;
            m_CIAAdvantageCanisterLineConfigured = ciaAdvCannLines;
        }

        /// <summary>
        /// On Check BoxStandbySplit On CheckedChanged
        /// </summary>
        /// <param name="sender">
        /// The sender object.
        /// </param>
        /// <param name="e">
        /// EventArgs object
        /// </param>
        void OnCheckBoxStandbySplitOnCheckedChanged(object sender, EventArgs e)
        {
            // Skips events raised by binding itself, which would otherwise write back the value
            // that binding has just loaded.
            if (!m_Binding)
            {
                // Written directly because EnableDisableControls reads m_Config, not the check
                // box, so the new state is seen at once.
                m_Config.StandbySplitOn = checkBoxStandbySplitOn.Checked;
                EnableDisableControls();
            }
        }

        /// <summary>
        /// On check box peltier timeout on
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">Event args</param>
        void OnCheckBoxPeltierTimeoutOnCheckedChanged(object sender, EventArgs e)
        {
            // when binding in process return from method 
            if (!m_Binding)
            {
                // Same pattern as the split handler: unchecking sets EnablePeltierTimeout to
                // false, and the call below then disables numericUpDownPeltierTimeout.
                m_Config.EnablePeltierTimeout = checkBoxPelteirTimout.Checked;
                EnableDisableControls();
            }
        }

        /// <summary>
        /// Method to enable or disable controls
        /// </summary>        
        void EnableDisableControls()
        {
            // if control checked then enable numericup down else disable numericup down
            numericUpDownStandbyFlow.Enabled = m_Config.StandbySplitOn;

            // if control checked then enable numericup down else disable numericup down
            numericUpDownPeltierTimeout.Enabled = m_Config.EnablePeltierTimeout;

            //Check if kori 
            panelKoriTrapLowTemperature.Visible = m_KoriConfigured;

            // Visibility follows the flags set in Bind; the handlers call this method but don't
            // recompute those flags.
            panelUltraEmptyTube.Visible = m_UltraProConfigured;

            // Shown only when a CIA Advantage module is listed and UseCanisterLines is "True".
            panelCanisterLinesTemp.Visible = m_CIAAdvantageCanisterLineConfigured;
        }

        /// <summary>
        /// Dispose Managed Resource
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null and only base.Dispose
            // does work; the null check keeps this from throwing.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private IContainer components;
        private GroupBox groupBoxStandbySettings;
        private CheckBox checkBoxPelteirTimout;
        private Label labelKoriTrapLowTemp;
        /// <summary>
        /// The designer gives it a range of -30 to 50: in the decimal constructor, the sign bit set
        /// in the last int makes 30 negative.
        /// </summary>
        private NumericUpDown numericUpDownKoriTrapLowTemp;
        private Label labelRangeKoriTrapLowTemp;
        private Label labelPeltierTimeout;
        private NumericUpDown numericUpDownPeltierTimeout;
        private Label labelRangePeltierTimeout;
        private Label labelTrapLowTemp;
        /// <summary>
        /// Same range as the Kori control, -30 to 50, set in InitializeComponent.
        /// </summary>
        private NumericUpDown numericUpDownTrapLowTemp;
        private Label labelRangeTrapLowTemp;
        private Label labelFlowPathTemp;
        private NumericUpDown numericUpDownFlowPathTemp;
        private Label labelRangeFlowPathTemp;
        private Label labelFlow;
        /// <summary>
        /// Range 2 to 500, starting at 2; enabled only while StandbySplitOn is true.
        /// </summary>
        private NumericUpDown numericUpDownStandbyFlow;
        private Label labelRangeFlow;
        private CheckBox checkBoxStandbySplitOn;
        private Label labelStandbyTimout;
        private NumericUpDown numericUpDownStandbyTimeout;
        private Label labelRangeStandbyTimeout;
        private FlowLayoutPanel flowLayoutPanel1;
        /// <summary>
        /// Never hidden by code; holds the timeout, split, flow and temperature controls that every
        /// configuration shows.
        /// </summary>
        private Panel panelStandardSettings;
        /// <summary>
        /// Visible only when "Kori-xr" is in the module list.
        /// </summary>
        private Panel panelKoriTrapLowTemperature;
        /// <summary>
        /// Always visible; only the numeric control inside it is enabled or disabled by
        /// EnablePeltierTimeout.
        /// </summary>
        private Panel panelPeltierTimeout;
        /// <summary>
        /// Visible only when "ULTRA-xr Pro" is in the module list.
        /// </summary>
        private Panel panelUltraEmptyTube;
        private Label labelRangeUltraEmptyTube;
        /// <summary>
        /// Minimum 1 and starting value 1; no maximum is set in InitializeComponent.
        /// </summary>
        private NumericUpDown numericUpDownUltraEmptyTube;
        private Label labelUltraEmptyTube;
        /// <summary>
        /// Visible only under the CIA Advantage and UseCanisterLines condition.
        /// </summary>
        private Panel panelCanisterLinesTemp;
        private Label labelRangeCanisterLinesTemp;
        /// <summary>
        /// Range 30 to 120, starting at 30.
        /// </summary>
        private NumericUpDown numericUpDownCanisterLinesTemp;
        private Label labelCannisterLinesTemp;

        /// <summary>
        /// Required method for Designer support
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(StandbySettings));
            this.groupBoxStandbySettings = new GroupBox();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.panelStandardSettings = new Panel();
            this.numericUpDownTrapLowTemp = new NumericUpDown();
            this.labelRangeStandbyTimeout = new Label();
            this.numericUpDownStandbyTimeout = new NumericUpDown();
            this.labelStandbyTimout = new Label();
            this.checkBoxStandbySplitOn = new CheckBox();
            this.labelRangeFlow = new Label();
            this.numericUpDownStandbyFlow = new NumericUpDown();
            this.labelTrapLowTemp = new Label();
            this.labelFlow = new Label();
            this.labelRangeFlowPathTemp = new Label();
            this.labelRangeTrapLowTemp = new Label();
            this.numericUpDownFlowPathTemp = new NumericUpDown();
            this.labelFlowPathTemp = new Label();
            this.panelKoriTrapLowTemperature = new Panel();
            this.numericUpDownKoriTrapLowTemp = new NumericUpDown();
            this.labelKoriTrapLowTemp = new Label();
            this.labelRangeKoriTrapLowTemp = new Label();
            this.panelUltraEmptyTube = new Panel();
            this.labelRangeUltraEmptyTube = new Label();
            this.numericUpDownUltraEmptyTube = new NumericUpDown();
            this.labelUltraEmptyTube = new Label();
            this.panelCanisterLinesTemp = new Panel();
            this.labelRangeCanisterLinesTemp = new Label();
            this.numericUpDownCanisterLinesTemp = new NumericUpDown();
            this.labelCannisterLinesTemp = new Label();
            this.panelPeltierTimeout = new Panel();
            this.checkBoxPelteirTimout = new CheckBox();
            this.labelPeltierTimeout = new Label();
            this.labelRangePeltierTimeout = new Label();
            this.numericUpDownPeltierTimeout = new NumericUpDown();
            this.groupBoxStandbySettings.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.panelStandardSettings.SuspendLayout();
            ((ISupportInitialize)(this.numericUpDownTrapLowTemp)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownStandbyTimeout)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownStandbyFlow)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownFlowPathTemp)).BeginInit();
            this.panelKoriTrapLowTemperature.SuspendLayout();
            ((ISupportInitialize)(this.numericUpDownKoriTrapLowTemp)).BeginInit();
            this.panelUltraEmptyTube.SuspendLayout();
            ((ISupportInitialize)(this.numericUpDownUltraEmptyTube)).BeginInit();
            this.panelCanisterLinesTemp.SuspendLayout();
            ((ISupportInitialize)(this.numericUpDownCanisterLinesTemp)).BeginInit();
            this.panelPeltierTimeout.SuspendLayout();
            ((ISupportInitialize)(this.numericUpDownPeltierTimeout)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBoxStandbySettings
            // 
            resources.ApplyResources(this.groupBoxStandbySettings, "groupBoxStandbySettings");
            this.groupBoxStandbySettings.Controls.Add(this.flowLayoutPanel1);
            this.groupBoxStandbySettings.Name = "groupBoxStandbySettings";
            this.groupBoxStandbySettings.TabStop = false;
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this.panelStandardSettings);
            this.flowLayoutPanel1.Controls.Add(this.panelKoriTrapLowTemperature);
            this.flowLayoutPanel1.Controls.Add(this.panelUltraEmptyTube);
            this.flowLayoutPanel1.Controls.Add(this.panelCanisterLinesTemp);
            this.flowLayoutPanel1.Controls.Add(this.panelPeltierTimeout);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // panelStandardSettings
            // 
            resources.ApplyResources(this.panelStandardSettings, "panelStandardSettings");
            this.panelStandardSettings.Controls.Add(this.numericUpDownTrapLowTemp);
            this.panelStandardSettings.Controls.Add(this.labelRangeStandbyTimeout);
            this.panelStandardSettings.Controls.Add(this.numericUpDownStandbyTimeout);
            this.panelStandardSettings.Controls.Add(this.labelStandbyTimout);
            this.panelStandardSettings.Controls.Add(this.checkBoxStandbySplitOn);
            this.panelStandardSettings.Controls.Add(this.labelRangeFlow);
            this.panelStandardSettings.Controls.Add(this.numericUpDownStandbyFlow);
            this.panelStandardSettings.Controls.Add(this.labelTrapLowTemp);
            this.panelStandardSettings.Controls.Add(this.labelFlow);
            this.panelStandardSettings.Controls.Add(this.labelRangeFlowPathTemp);
            this.panelStandardSettings.Controls.Add(this.labelRangeTrapLowTemp);
            this.panelStandardSettings.Controls.Add(this.numericUpDownFlowPathTemp);
            this.panelStandardSettings.Controls.Add(this.labelFlowPathTemp);
            this.panelStandardSettings.Name = "panelStandardSettings";
            // 
            // numericUpDownTrapLowTemp
            // 
            resources.ApplyResources(this.numericUpDownTrapLowTemp, "numericUpDownTrapLowTemp");
            this.numericUpDownTrapLowTemp.Maximum = new decimal(new int[] { 50, 0, 0, 0 });
            this.numericUpDownTrapLowTemp.Minimum = new decimal(new int[] { 30, 0, 0, -2147483648 });
            this.numericUpDownTrapLowTemp.Name = "numericUpDownTrapLowTemp";
            // 
            // labelRangeStandbyTimeout
            // 
            resources.ApplyResources(this.labelRangeStandbyTimeout, "labelRangeStandbyTimeout");
            this.labelRangeStandbyTimeout.Name = "labelRangeStandbyTimeout";
            // 
            // numericUpDownStandbyTimeout
            // 
            resources.ApplyResources(this.numericUpDownStandbyTimeout, "numericUpDownStandbyTimeout");
            this.numericUpDownStandbyTimeout.Name = "numericUpDownStandbyTimeout";
            // 
            // labelStandbyTimout
            // 
            resources.ApplyResources(this.labelStandbyTimout, "labelStandbyTimout");
            this.labelStandbyTimout.Name = "labelStandbyTimout";
            // 
            // checkBoxStandbySplitOn
            // 
            resources.ApplyResources(this.checkBoxStandbySplitOn, "checkBoxStandbySplitOn");
            this.checkBoxStandbySplitOn.Name = "checkBoxStandbySplitOn";
            this.checkBoxStandbySplitOn.UseVisualStyleBackColor = true;
            // 
            // labelRangeFlow
            // 
            resources.ApplyResources(this.labelRangeFlow, "labelRangeFlow");
            this.labelRangeFlow.Name = "labelRangeFlow";
            // 
            // numericUpDownStandbyFlow
            // 
            resources.ApplyResources(this.numericUpDownStandbyFlow, "numericUpDownStandbyFlow");
            this.numericUpDownStandbyFlow.Maximum = new decimal(new int[] { 500, 0, 0, 0 });
            this.numericUpDownStandbyFlow.Minimum = new decimal(new int[] { 2, 0, 0, 0 });
            this.numericUpDownStandbyFlow.Name = "numericUpDownStandbyFlow";
            this.numericUpDownStandbyFlow.Value = new decimal(new int[] { 2, 0, 0, 0 });
            // 
            // labelTrapLowTemp
            // 
            resources.ApplyResources(this.labelTrapLowTemp, "labelTrapLowTemp");
            this.labelTrapLowTemp.Name = "labelTrapLowTemp";
            // 
            // labelFlow
            // 
            resources.ApplyResources(this.labelFlow, "labelFlow");
            this.labelFlow.Name = "labelFlow";
            // 
            // labelRangeFlowPathTemp
            // 
            resources.ApplyResources(this.labelRangeFlowPathTemp, "labelRangeFlowPathTemp");
            this.labelRangeFlowPathTemp.Name = "labelRangeFlowPathTemp";
            // 
            // labelRangeTrapLowTemp
            // 
            resources.ApplyResources(this.labelRangeTrapLowTemp, "labelRangeTrapLowTemp");
            this.labelRangeTrapLowTemp.Name = "labelRangeTrapLowTemp";
            // 
            // numericUpDownFlowPathTemp
            // 
            resources.ApplyResources(this.numericUpDownFlowPathTemp, "numericUpDownFlowPathTemp");
            this.numericUpDownFlowPathTemp.Maximum = new decimal(new int[] { 200, 0, 0, 0 });
            this.numericUpDownFlowPathTemp.Minimum = new decimal(new int[] { 50, 0, 0, 0 });
            this.numericUpDownFlowPathTemp.Name = "numericUpDownFlowPathTemp";
            this.numericUpDownFlowPathTemp.Value = new decimal(new int[] { 50, 0, 0, 0 });
            // 
            // labelFlowPathTemp
            // 
            resources.ApplyResources(this.labelFlowPathTemp, "labelFlowPathTemp");
            this.labelFlowPathTemp.Name = "labelFlowPathTemp";
            // 
            // panelKoriTrapLowTemperature
            // 
            resources.ApplyResources(this.panelKoriTrapLowTemperature, "panelKoriTrapLowTemperature");
            this.panelKoriTrapLowTemperature.Controls.Add(this.numericUpDownKoriTrapLowTemp);
            this.panelKoriTrapLowTemperature.Controls.Add(this.labelKoriTrapLowTemp);
            this.panelKoriTrapLowTemperature.Controls.Add(this.labelRangeKoriTrapLowTemp);
            this.panelKoriTrapLowTemperature.Name = "panelKoriTrapLowTemperature";
            // 
            // numericUpDownKoriTrapLowTemp
            // 
            resources.ApplyResources(this.numericUpDownKoriTrapLowTemp, "numericUpDownKoriTrapLowTemp");
            this.numericUpDownKoriTrapLowTemp.Maximum = new decimal(new int[] { 50, 0, 0, 0 });
            this.numericUpDownKoriTrapLowTemp.Minimum = new decimal(new int[] { 30, 0, 0, -2147483648 });
            this.numericUpDownKoriTrapLowTemp.Name = "numericUpDownKoriTrapLowTemp";
            // 
            // labelKoriTrapLowTemp
            // 
            resources.ApplyResources(this.labelKoriTrapLowTemp, "labelKoriTrapLowTemp");
            this.labelKoriTrapLowTemp.Name = "labelKoriTrapLowTemp";
            // 
            // labelRangeKoriTrapLowTemp
            // 
            resources.ApplyResources(this.labelRangeKoriTrapLowTemp, "labelRangeKoriTrapLowTemp");
            this.labelRangeKoriTrapLowTemp.Name = "labelRangeKoriTrapLowTemp";
            // 
            // panelUltraEmptyTube
            // 
            resources.ApplyResources(this.panelUltraEmptyTube, "panelUltraEmptyTube");
            this.panelUltraEmptyTube.Controls.Add(this.labelRangeUltraEmptyTube);
            this.panelUltraEmptyTube.Controls.Add(this.numericUpDownUltraEmptyTube);
            this.panelUltraEmptyTube.Controls.Add(this.labelUltraEmptyTube);
            this.panelUltraEmptyTube.Name = "panelUltraEmptyTube";
            // 
            // labelRangeUltraEmptyTube
            // 
            resources.ApplyResources(this.labelRangeUltraEmptyTube, "labelRangeUltraEmptyTube");
            this.labelRangeUltraEmptyTube.Name = "labelRangeUltraEmptyTube";
            // 
            // numericUpDownUltraEmptyTube
            // 
            resources.ApplyResources(this.numericUpDownUltraEmptyTube, "numericUpDownUltraEmptyTube");
            this.numericUpDownUltraEmptyTube.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownUltraEmptyTube.Name = "numericUpDownUltraEmptyTube";
            this.numericUpDownUltraEmptyTube.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // labelUltraEmptyTube
            // 
            resources.ApplyResources(this.labelUltraEmptyTube, "labelUltraEmptyTube");
            this.labelUltraEmptyTube.Name = "labelUltraEmptyTube";
            // 
            // panelCanisterLinesTemp
            // 
            resources.ApplyResources(this.panelCanisterLinesTemp, "panelCanisterLinesTemp");
            this.panelCanisterLinesTemp.Controls.Add(this.labelRangeCanisterLinesTemp);
            this.panelCanisterLinesTemp.Controls.Add(this.numericUpDownCanisterLinesTemp);
            this.panelCanisterLinesTemp.Controls.Add(this.labelCannisterLinesTemp);
            this.panelCanisterLinesTemp.Name = "panelCanisterLinesTemp";
            // 
            // labelRangeCanisterLinesTemp
            // 
            resources.ApplyResources(this.labelRangeCanisterLinesTemp, "labelRangeCanisterLinesTemp");
            this.labelRangeCanisterLinesTemp.Name = "labelRangeCanisterLinesTemp";
            // 
            // numericUpDownCanisterLinesTemp
            // 
            resources.ApplyResources(this.numericUpDownCanisterLinesTemp, "numericUpDownCanisterLinesTemp");
            this.numericUpDownCanisterLinesTemp.Maximum = new decimal(new int[] { 120, 0, 0, 0 });
            this.numericUpDownCanisterLinesTemp.Minimum = new decimal(new int[] { 30, 0, 0, 0 });
            this.numericUpDownCanisterLinesTemp.Name = "numericUpDownCanisterLinesTemp";
            this.numericUpDownCanisterLinesTemp.Value = new decimal(new int[] { 30, 0, 0, 0 });
            // 
            // labelCannisterLinesTemp
            // 
            resources.ApplyResources(this.labelCannisterLinesTemp, "labelCannisterLinesTemp");
            this.labelCannisterLinesTemp.Name = "labelCannisterLinesTemp";
            // 
            // panelPeltierTimeout
            // 
            resources.ApplyResources(this.panelPeltierTimeout, "panelPeltierTimeout");
            this.panelPeltierTimeout.Controls.Add(this.checkBoxPelteirTimout);
            this.panelPeltierTimeout.Controls.Add(this.labelPeltierTimeout);
            this.panelPeltierTimeout.Controls.Add(this.labelRangePeltierTimeout);
            this.panelPeltierTimeout.Controls.Add(this.numericUpDownPeltierTimeout);
            this.panelPeltierTimeout.Name = "panelPeltierTimeout";
            // 
            // checkBoxPelteirTimout
            // 
            resources.ApplyResources(this.checkBoxPelteirTimout, "checkBoxPelteirTimout");
            this.checkBoxPelteirTimout.Name = "checkBoxPelteirTimout";
            this.checkBoxPelteirTimout.UseVisualStyleBackColor = true;
            // 
            // labelPeltierTimeout
            // 
            resources.ApplyResources(this.labelPeltierTimeout, "labelPeltierTimeout");
            this.labelPeltierTimeout.Name = "labelPeltierTimeout";
            // 
            // labelRangePeltierTimeout
            // 
            resources.ApplyResources(this.labelRangePeltierTimeout, "labelRangePeltierTimeout");
            this.labelRangePeltierTimeout.Name = "labelRangePeltierTimeout";
            // 
            // numericUpDownPeltierTimeout
            // 
            resources.ApplyResources(this.numericUpDownPeltierTimeout, "numericUpDownPeltierTimeout");
            this.numericUpDownPeltierTimeout.Name = "numericUpDownPeltierTimeout";
            // 
            // StandbySettings
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxStandbySettings);
            this.Name = "StandbySettings";
            this.groupBoxStandbySettings.ResumeLayout(false);
            this.groupBoxStandbySettings.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.panelStandardSettings.ResumeLayout(false);
            this.panelStandardSettings.PerformLayout();
            ((ISupportInitialize)(this.numericUpDownTrapLowTemp)).EndInit();
            ((ISupportInitialize)(this.numericUpDownStandbyTimeout)).EndInit();
            ((ISupportInitialize)(this.numericUpDownStandbyFlow)).EndInit();
            ((ISupportInitialize)(this.numericUpDownFlowPathTemp)).EndInit();
            this.panelKoriTrapLowTemperature.ResumeLayout(false);
            this.panelKoriTrapLowTemperature.PerformLayout();
            ((ISupportInitialize)(this.numericUpDownKoriTrapLowTemp)).EndInit();
            this.panelUltraEmptyTube.ResumeLayout(false);
            this.panelUltraEmptyTube.PerformLayout();
            ((ISupportInitialize)(this.numericUpDownUltraEmptyTube)).EndInit();
            this.panelCanisterLinesTemp.ResumeLayout(false);
            this.panelCanisterLinesTemp.PerformLayout();
            ((ISupportInitialize)(this.numericUpDownCanisterLinesTemp)).EndInit();
            this.panelPeltierTimeout.ResumeLayout(false);
            this.panelPeltierTimeout.PerformLayout();
            ((ISupportInitialize)(this.numericUpDownPeltierTimeout)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }

}
