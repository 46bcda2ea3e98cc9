namespace Trace1300.ConfigUI
{
    using GcUtils;
    using ConfigurationHelper = GcUtils.ConfigurationHelper;
    using Defines = GcUtils.Defines;
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using Trace1300Utils;

    /// <summary>
    /// Represent one physical signal input/output
    /// </summary>
    public partial class SignalForm : Form
    {
        /// <summary>
        /// Configuration data
        /// </summary>
        private ConfigurationHelper.SignalConfig m_Config;

        /// <summary>
        /// Reference to parent ConfigUI object
        /// </summary>
        private ConfigUi m_ConfigUi;

        /// <summary>
        /// Type of detector of this object
        /// </summary>
        private readonly Defines.DetectorType m_detType;

        //
        // Bind winform controls to signalsettings directly
        //
        private readonly BindingSource m_BindingSource = new BindingSource();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="detType">Detector type</param>
        public SignalForm(Defines.DetectorType detType)
        {
            // Stored before InitializeComponent so the detector type is set before any handler can
            // run; it is passed to the validation when the dialog is closed with OK.
            m_detType = detType;
            this.InitializeComponent();

            // Add event handler: an empty NumericUpDown control allows invalid input
            this.Closing += new CancelEventHandler(OnFormClosing);
            this.numericUpDownFactor.Leave += new EventHandler(OnNumericUpDownLeavePreventEmpty);
            this.numericUpDownOffset.Leave += new EventHandler(OnNumericUpDownLeavePreventEmpty);
        }

        /// <summary>
        /// Binds the specified known unit in the 'Config' to localized physical unit defined in LCS.
        /// </summary>
        /// <param name="config">The 'Config' holds the data of model ConfigurationHelper.</param>
        /// <param name="configUi">The 'ConfigUi' refer to formX form.</param>
        public void Bind(ConfigurationHelper.SignalConfig config, ConfigUi configUi)
        {           
            // Bind must run before the dialog can close with OK, because OnFormClosing uses this
            // reference for validation.
            this.m_ConfigUi = configUi;
         
            // clear data bindings from previous Bind
            numericUpDownFactor.DataBindings.Clear();
            // Bind can be called again on the same form. Adding a second binding to the same
            // control property throws, so old bindings are removed first.
            numericUpDownOffset.DataBindings.Clear();
            textboxUnitString.DataBindings.Clear();
            // The binding source holds exactly one item: the config currently being edited.
            m_BindingSource.Clear();
            this.m_Config = config;

            //
            // Bind model to winform
            //
            this.m_BindingSource.Add(m_Config);
            
            // A device unit of Unknown cannot be converted, so the unit name is typed as free text
            // instead of chosen from a list.
            bool isUnknown = (m_Config.DeviceUnit == CmHelpers.UnitConversion.PhysUnitEnum.Unknown);
            this.textboxUnitString.Visible = isUnknown;
            this.comboBoxUnit.Visible = !isUnknown;

            if (isUnknown)
            {
                textboxUnitString.DataBindings.Add("Text", m_BindingSource, "UnknownUnitName");
            }
            else
            {
                // Only units convertible from the device unit are offered, and Undefined is never
                // offered.
                var items = Enum.GetValues(typeof(CmHelpers.UnitConversion.PhysUnitEnum))
                    .Cast<CmHelpers.UnitConversion.PhysUnitEnum>()
                    .Where(unit => unit != CmHelpers.UnitConversion.PhysUnitEnum.Undefined &&
                        CmHelpers.UnitConversionEx.PhysUnitIsConvertible(m_Config.DeviceUnit, unit));

                CmHelpers.UnitConversion convert = new CmHelpers.UnitConversion();
                // Units are sorted by the value PhysUnitConvertToBaseDiff returns for 1.0 of each
                // unit.
                var itemsWithComparingKey = items.OrderBy<CmHelpers.UnitConversion.PhysUnitEnum, double>(
                    (u) => convert.PhysUnitConvertToBaseDiff(u, 1.0));

                ControlBase.BindComboBox(comboBoxUnit, m_BindingSource,
                    "UserDefinedUnit", itemsWithComparingKey, CmHelpers.UnitConversionEx.PhysUnitName);
            }

            // The range is widened before the bindings below push the model values in. Otherwise a
            // stored value outside the designer's limits would be rejected when it is assigned.
            // Range checks are left to ValidateSignalSettings.
            numericUpDownFactor.Maximum = numericUpDownOffset.Maximum = Decimal.MaxValue;
            numericUpDownFactor.Minimum = numericUpDownOffset.Minimum = Decimal.MinValue;
            // OnPropertyChanged writes every change straight to the model, so the validation on OK
            // sees the latest values.
            numericUpDownFactor.DataBindings.Add(
                "Value", m_BindingSource, "Factor", true, DataSourceUpdateMode.OnPropertyChanged);
            numericUpDownOffset.DataBindings.Add(
                "Value", m_BindingSource, "Offset", true, DataSourceUpdateMode.OnPropertyChanged);
        }

        //
        // Validate the signal settings content when click OK button
        //
        private void OnFormClosing(object sender, CancelEventArgs e)
        {
            // Only OK is validated. Cancel and the close box give a different DialogResult and
            // close without checks.
            if (this.DialogResult == DialogResult.OK)
            {
                var msg = this.m_ConfigUi.ValidateSignalSettings(this.m_Config, this.m_detType);
                if (!string.IsNullOrEmpty(msg))
                {
                    // Yes keeps the values despite the message. No is the default button, so
                    // pressing Enter keeps the dialog open for correction.
                    if (MessageBox.Show(
                        this,
                        msg,
                        Properties.Resources.SignalSettings,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Exclamation,
                        MessageBoxDefaultButton.Button2) == DialogResult.No)
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Event handler for numericUpDown leave, revert value to 0 if leave with empty numericUpDown.
        /// </summary>
        private void OnNumericUpDownLeavePreventEmpty(object sender, EventArgs e)
        {
            NumericUpDown numericUpDown = sender as NumericUpDown;
            if (numericUpDown != null)
            {
                // Clearing the text does not change Value. The last accepted number is written
                // back so the field is never left blank.
                if (numericUpDown.Text == string.Empty)
                {
                    numericUpDown.Text = numericUpDown.Value.ToString(CultureInfo.CurrentCulture);
                }
            }
        }
    }
}
