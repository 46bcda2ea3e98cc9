/*
 * Edits a configuration's oven settings: the upper and lower temperature limits, whether
 * cryogenics is used and whether the valve oven is used. Bind must run before any edit, because it
 * is the only place m_ConfigUi is set, and the checkbox handlers and SetControlLimits read through
 * it. Bind attaches data bindings while m_Binding is true, so the CheckedChanged handlers ignore
 * the events that binding itself raises. Once bound, ticking the cryogenics box writes the flag
 * and calls SetControlLimits, which recomputes both controls' ranges from TemperatureConfig and
 * the cryo gas type. The two temperature controls also clamp each other so the lower limit cannot
 * exceed the upper.
 */
using System;
using System.Windows.Forms;
using GcUtils.ConfigurationHelper;
using GcUtils;
using Defines = GcUtils.Defines;

namespace Trace1300.ConfigUI
{
    public class OvenControl : ControlBase
    {
        /// <summary>
        /// Holds only the Config object; the checkboxes bind through it, while the temperature
        /// controls bind straight to Config (see the note in Bind).
        /// </summary>
        private readonly BindingSource m_BindingSource = new BindingSource();
        private ConfigUi m_ConfigUi;
        /// <summary>
        /// True only while Bind is rewiring bindings, so checkbox events raised during that work do
        /// not write back to the config or call SetControlLimits or ValveOvenInstalledChanged.
        /// </summary>
        private bool m_Binding;

        public OvenControl()
        {
            InitializeComponent();

            // One handler serves both controls: the lower control's value becomes the upper
            // control's Minimum, and the upper control's value becomes the lower control's
            // Maximum.
            numericUpDownMaximumTemperature.ValueChanged += OnTemperatureValueChanged;
            numericUpDownMinimumTemperature.ValueChanged += OnTemperatureValueChanged;
            checkBoxUseCryo.CheckedChanged += OnCheckBoxUseCryoCheckedChanged;
            checkBoxValveOven.CheckedChanged += OnCheckBoxValveOvenCheckedChanged;
            numericUpDownMinimumTemperature.Leave += OnNumericUpDownLeavePreventEmpty;
            numericUpDownMaximumTemperature.Leave += OnNumericUpDownLeavePreventEmpty;
        }

        /// <summary>
        /// Clears every earlier binding first, so Bind can be called again for another ConfigUi
        /// without adding a second binding to the same property.
        /// </summary>
        public void Bind(ConfigUi configUi)
        {
            m_Binding = true;
            try
            {
                m_BindingSource.Clear();
                numericUpDownMaximumTemperature.DataBindings.Clear();
                numericUpDownMinimumTemperature.DataBindings.Clear();
                checkBoxUseCryo.DataBindings.Clear();
                checkBoxValveOven.DataBindings.Clear();

                m_ConfigUi = configUi;
                m_BindingSource.Add(m_ConfigUi.Config);

                // Bound to the configuration itself: Mono's binding throws on a three-level path
                // through a BindingSource (the same path on the object binds).
                numericUpDownMaximumTemperature.DataBindings.Add("Value", m_ConfigUi.Config,
                    "OvenConfig.TemperatureConfig.UpperLimit", true, DataSourceUpdateMode.OnPropertyChanged);
                numericUpDownMinimumTemperature.DataBindings.Add("Value", m_ConfigUi.Config,
                    "OvenConfig.TemperatureConfig.LowerLimit", true, DataSourceUpdateMode.OnPropertyChanged);

                // OnPropertyChanged pushes the checked state into the config as soon as it
                // changes, not when the control is validated.
                checkBoxUseCryo.DataBindings.Add("Checked", m_BindingSource, "OvenConfig.HasCryogenics", true, DataSourceUpdateMode.OnPropertyChanged);
                // Without a valve oven config there is nothing to bind, so the checkbox is
                // disabled instead.
                if (m_ConfigUi.Config.ValveOvenConfig != null)
                {
                    checkBoxValveOven.DataBindings.Add("Checked", m_BindingSource, "ValveOvenConfig.IsUsed", true, DataSourceUpdateMode.OnPropertyChanged);
                }
                else
                {
                    checkBoxValveOven.Enabled = false;
                }
            }
            finally
            {
                // Runs even if a binding throws, so the checkbox handlers are never left muted.
                m_Binding = false;
            }
        }

        /// <summary>
        /// Example: setting the lower limit to 50 raises the upper control's Minimum to 50, and
        /// NumericUpDown lifts an upper value below 50 up to 50.
        /// </summary>
        private void OnTemperatureValueChanged(object sender, EventArgs e)
        {
            if (sender == numericUpDownMinimumTemperature)
                numericUpDownMaximumTemperature.Minimum = numericUpDownMinimumTemperature.Value;
            else if (sender == numericUpDownMaximumTemperature)
                numericUpDownMinimumTemperature.Maximum = numericUpDownMaximumTemperature.Value;
        }

        /// <summary>
        /// Cryogenics changes the lowest allowed temperature, so the ranges are rebuilt right after
        /// the flag is written.
        /// </summary>
        private void OnCheckBoxUseCryoCheckedChanged(object sender, EventArgs e)
        {
            if (!m_Binding)
            {
                m_ConfigUi.Config.OvenConfig.HasCryogenics = checkBoxUseCryo.Checked;
                SetControlLimits();
            }
        }

        /// <summary>
        /// After the flag is written, ConfigUi is notified through ValveOvenInstalledChanged.
        /// </summary>
        private void OnCheckBoxValveOvenCheckedChanged(object sender, EventArgs e)
        {
            if (!m_Binding)
            {
                m_ConfigUi.Config.ValveOvenConfig.IsUsed = checkBoxValveOven.Checked;
                m_ConfigUi.ValveOvenInstalledChanged();
            }
        }

        /// <summary>
        /// Starts from the user range's lower limit; with cryogenics on, liquid N2 gives -100 and
        /// liquid CO2 gives -50, and any other gas type keeps the user limit.
        /// </summary>
        private double GetTemperatureLowerLimit()
        {
            var result = m_ConfigUi.Config.OvenConfig.TemperatureConfig.RangeLabelLowerLimitUser;
            if (m_ConfigUi.Config.OvenConfig.HasCryogenics)
            {
                switch (m_ConfigUi.Config.UsedCryoType)
                {
                    case Defines.CryoGasType.Liquid_N2:
                        result = -100;
                        break;
                    case Defines.CryoGasType.Liquid_CO2:
                        result = -50;
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// The lower control's old Minimum and Value are captured before the range changes, so the
        /// value can be moved to follow the floor afterwards.
        /// </summary>
        protected override void SetControlLimits()
        {
            base.SetControlLimits();

            if (m_ConfigUi.Config.OvenConfig.TemperatureConfig != null)
            {
                var minimumValue = numericUpDownMinimumTemperature.Minimum;
                var currentValue = numericUpDownMinimumTemperature.Value;
                numericUpDownMaximumTemperature.DecimalPlaces = numericUpDownMinimumTemperature.DecimalPlaces =
                    m_ConfigUi.Config.OvenConfig.TemperatureConfig.Digits;
                // The chained assignments give both controls the same range and the same decimal
                // places.
                numericUpDownMaximumTemperature.Maximum = numericUpDownMinimumTemperature.Maximum = (decimal)m_ConfigUi.Config.OvenConfig.TemperatureConfig.RangeLabelUpperLimitUser;
                numericUpDownMaximumTemperature.Minimum = numericUpDownMinimumTemperature.Minimum = (decimal)GetTemperatureLowerLimit();
                labelRangeMaximumTemperature.Text = labelRangeMinimumTemperature.Text =
                    GetRangeLabel(m_ConfigUi.Config.OvenConfig.TemperatureConfig, GetTemperatureLowerLimit());
                // A value that sat on the old floor tracks the new one: old Minimum 0 with Value
                // 0, then liquid N2 enabled, gives Minimum -100 and moves the value to -100.
                if (Math.Abs(numericUpDownMinimumTemperature.Value - minimumValue) < Convert.ToDecimal(0.00001))
                {
                    numericUpDownMinimumTemperature.Value = numericUpDownMinimumTemperature.Minimum;
                }
                // If the earlier value lies below the new floor, for example -100 when cryogenics
                // is turned off, the floor is written into LowerLimit and into the control.
                if (currentValue < numericUpDownMinimumTemperature.Minimum)
                {
                    m_ConfigUi.Config.OvenConfig.TemperatureConfig.LowerLimit =
                        Convert.ToDouble(numericUpDownMinimumTemperature.Minimum);
                    numericUpDownMinimumTemperature.Value = numericUpDownMinimumTemperature.Minimum;
                }
            }
        }

        /// <summary>
        /// The cryo and valve oven boxes are shown only when ConfigUi allows them, and both are
        /// enabled by EnableDeviceTypeControls.
        /// </summary>
        protected override void EnableDisableControls()
        {
            base.EnableDisableControls();

            checkBoxUseCryo.Enabled = m_ConfigUi.EnableDeviceTypeControls;
            checkBoxUseCryo.Visible = m_ConfigUi.CryogenicsAllowed;
            checkBoxValveOven.Visible = m_ConfigUi.ValveOvenAllowed;
            checkBoxValveOven.Enabled = m_ConfigUi.EnableDeviceTypeControls;
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.CheckBox checkBoxUseCryo;
        private System.Windows.Forms.Label labelMinimumTemperature;
        private System.Windows.Forms.NumericUpDown numericUpDownMinimumTemperature;
        private System.Windows.Forms.Label labelMaximumTemperature;
        private System.Windows.Forms.NumericUpDown numericUpDownMaximumTemperature;
        private System.Windows.Forms.CheckBox checkBoxValveOven;
        private System.Windows.Forms.Label labelRangeMaximumTemperature;
        private System.Windows.Forms.Label labelRangeMinimumTemperature;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The designer gives both temperature controls a fixed starting range, which
        /// SetControlLimits replaces with one taken from the configuration.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OvenControl));
            this.checkBoxUseCryo = new System.Windows.Forms.CheckBox();
            this.labelMinimumTemperature = new System.Windows.Forms.Label();
            this.numericUpDownMinimumTemperature = new System.Windows.Forms.NumericUpDown();
            this.labelMaximumTemperature = new System.Windows.Forms.Label();
            this.numericUpDownMaximumTemperature = new System.Windows.Forms.NumericUpDown();
            this.checkBoxValveOven = new System.Windows.Forms.CheckBox();
            this.labelRangeMaximumTemperature = new System.Windows.Forms.Label();
            this.labelRangeMinimumTemperature = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinimumTemperature)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumTemperature)).BeginInit();
            this.SuspendLayout();
            // 
            // checkBoxUseCryo
            // 
            resources.ApplyResources(this.checkBoxUseCryo, "checkBoxUseCryo");
            this.checkBoxUseCryo.Name = "checkBoxUseCryo";
            this.checkBoxUseCryo.UseVisualStyleBackColor = true;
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
            this.numericUpDownMinimumTemperature.Minimum = new decimal(new int[] { 100, 0, 0, -2147483648 });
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
            this.numericUpDownMaximumTemperature.Minimum = new decimal(new int[] { 100, 0, 0, -2147483648 });
            this.numericUpDownMaximumTemperature.Name = "numericUpDownMaximumTemperature";
            // 
            // checkBoxValveOven
            // 
            resources.ApplyResources(this.checkBoxValveOven, "checkBoxValveOven");
            this.checkBoxValveOven.Name = "checkBoxValveOven";
            this.checkBoxValveOven.UseVisualStyleBackColor = true;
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
            // OvenControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelRangeMinimumTemperature);
            this.Controls.Add(this.labelRangeMaximumTemperature);
            this.Controls.Add(this.checkBoxValveOven);
            this.Controls.Add(this.checkBoxUseCryo);
            this.Controls.Add(this.labelMinimumTemperature);
            this.Controls.Add(this.numericUpDownMinimumTemperature);
            this.Controls.Add(this.labelMaximumTemperature);
            this.Controls.Add(this.numericUpDownMaximumTemperature);
            this.Name = "OvenControl";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinimumTemperature)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumTemperature)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
