namespace Trace1300.ConfigUI
{
    using Mivotor.Chromeleon.DDK;
    using GcUtils;
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using Trace1300Utils;

    /// <summary>
    /// User control for Timebase
    /// </summary>
    public partial class TimebaseControl : ControlBase
    {
        /// <summary>
        /// Stores the model that the view has been binded to.
        /// </summary>
        private Trace1300Config m_Config;

        /// <summary>
        /// True while Bind runs. Handlers fired by programmatic changes then do not write back to
        /// the model or re-evaluate enable states halfway through.
        /// </summary>
        private bool m_Binding;

        /// <summary>
        /// Gets or sets the main configuration UI whose pages are validated (and dirty pages marked)
        /// whenever a timebase selection changes.
        /// </summary>
        internal ConfigUi MainConfigUi { get; set; }

        //
        // Bind winform controls to model TimeSettings directly
        //
        private readonly BindingSource m_BindingSource = new BindingSource();

        /// <summary>
        /// Initializes a new instance of the TimebaseControl
        /// </summary>
        public TimebaseControl()
        {
            this.InitializeComponent();
            // The index-change handlers are attached only while the page has focus. Selections
            // made by Bind while the page is inactive therefore do not trigger page validation.
            this.Enter += new System.EventHandler(this.TimebaseControl_Enter);
            this.Leave += new System.EventHandler(this.TimebaseControl_Leave);

            // Add event handler
            this.checkBoxFlexibleDualControl.CheckedChanged += new System.EventHandler(
                this.OnCheckBoxFlexibleDualControlCheckedChanged);
        }

       /// <summary>
       /// Event handler about leave the timebase page
       /// </summary>
        private void TimebaseControl_Leave(object sender, EventArgs e)
        {
            // unbind event handler
            this.comboBoxBackTimebase.SelectedIndexChanged -=
                new System.EventHandler(this.SelectedIndexChanged);
            // Removing with a new delegate works because delegates compare equal by target and
            // method. Enter and Leave must stay paired, or the handler would run twice per change.
            this.comboBoxFrontTimebase.SelectedIndexChanged -=
                new System.EventHandler(this.SelectedIndexChanged);
        }

        /// <summary>
        /// Event handler about enter the timebase page
        /// </summary>
        private void TimebaseControl_Enter(object sender, EventArgs e)
        {
            // Add event handler
            this.comboBoxBackTimebase.SelectedIndexChanged +=
                new System.EventHandler(this.SelectedIndexChanged);
            this.comboBoxFrontTimebase.SelectedIndexChanged +=
                   new System.EventHandler(this.SelectedIndexChanged);
        }

        /// <summary>
        /// Event handler which handle SelectedIndexChanged event.
        /// </summary>
        private void SelectedIndexChanged(object sender, EventArgs e)
        {
            // When SelectedIndexChanged event is triggered, we should perform the page validation
            if (this.MainConfigUi != null)
            {
                // Validation still runs during Bind if the page is active; only
                // EnableDisableControls is skipped.
                this.MainConfigUi.ValidatePages();
            }

            // Reactivate the enable/disable state of controls
            if (!m_Binding)
            {
                EnableDisableControls();
            }
        }

        /// <summary>
        /// Binds the timebase settings in the 'Config' to the instruments of the installation.
        /// </summary>
        /// <param name="config">The 'Config' holds the data of model Trace1300Config.</param>
        /// <param name="instrumentInfo">Use interface IInstrumentInfo information to get the imod.</param>
        public void Bind(Trace1300Config config, IInstrumentInfo instrumentInfo)
        {
            try
            {
                m_Binding = true;

                this.m_Config = config;
                // clear data bindings from previous Bind
                this.numericUpDownDualTimeout.DataBindings.Clear();

                //
                // Bind model to winform
                //

                this.m_BindingSource.Clear();
                this.m_BindingSource.Add(m_Config);

                // Keeps each flag whose bits are all present in InstrumentMap, and never None. For
                // example, with map 0b0110, the value 0b0010 is kept and 0b0011 is dropped.
                // Distinct removes repeats from enum names that share one value.
                var itemProvider = Enum.GetValues(typeof(InstrumentID))
                                       .Cast<InstrumentID>()
                                       .Where(value => (((value & instrumentInfo.InstrumentMap) == value) &&
                                                        (value != InstrumentID.None)))
                                       .Select(value => (long)value)
                                       .Distinct();

                // itemProvider is a lazy query. Each ToList evaluates it again, giving each combo
                // its own list.
                ControlBase.BindComboBox(this.comboBoxFrontTimebase, this.m_BindingSource,
                    "FrontTimebaseVector", itemProvider.ToList(),
                    item => instrumentInfo.GetInstrumentName((InstrumentID)item));

                ControlBase.BindComboBox(this.comboBoxBackTimebase, this.m_BindingSource,
                   "BackTimebaseVector", itemProvider.ToList(),
                    item => instrumentInfo.GetInstrumentName((InstrumentID)item));

                // Bind a bool variable checkBoxFlexibleDualControl
                this.checkBoxFlexibleDualControl.Checked = config.EnableFlexibleDualControl;

                this.numericUpDownDualTimeout.DataBindings.Add(
                    "Value", this.m_BindingSource, "DualTimeout", true, DataSourceUpdateMode.OnPropertyChanged);

                // Called once here because SelectedIndexChanged skips it while binding.
                EnableDisableControls();
            }
            finally
            {
                // Reset in finally so that an exception during Bind does not leave all later user
                // changes ignored.
                m_Binding = false;
            }
        }

        /// <summary>
        /// Event handler for check checkbox "checkBoxFlexibleDualControl"
        /// </summary>
        private void OnCheckBoxFlexibleDualControlCheckedChanged(object sender, EventArgs e)
        {
            // m_Config is null until the first Bind.
            if (!m_Binding && this.m_Config != null)
            {
                this.m_Config.EnableFlexibleDualControl = this.checkBoxFlexibleDualControl.Checked;
                EnableDisableControls();
            }
        }

        /// <summary>
        /// Enables or disables several controls in the 'TimebaseControl'.
        /// </summary>
        protected override void EnableDisableControls()
        {
            base.EnableDisableControls();

            // Front and back are compared by displayed name, so two empty selections count as
            // equal.
            var selectedFrontTimebase = comboBoxFrontTimebase.GetItemText(comboBoxFrontTimebase.SelectedItem);
            var selectedBackTimebase = comboBoxBackTimebase.GetItemText(comboBoxBackTimebase.SelectedItem);
            var differentValues = (selectedFrontTimebase != selectedBackTimebase);

            // Enable EnableFlexibleDualControl only if the values from the comboboxes are different
            this.checkBoxFlexibleDualControl.Enabled = differentValues;

            // Enable labelRangeDualTimeout, labelDualTimeout and numericUpDownDualTimeout only if
            // the values from the comboboxes are different and the flexible time mode is enabled
            bool dualTimeoutEnabled;
            // The timeout needs both different timebases and the model flag. Because m_Config is
            // read here, this must not run before Bind.
            this.labelRangeDualTimeout.Enabled = dualTimeoutEnabled = numericUpDownDualTimeout.Enabled =
                differentValues && m_Config.EnableFlexibleDualControl;
            this.labelDualTimeout.Enabled = dualTimeoutEnabled;
        }
    }
}
