/*
 * Lets the user set the detector's data collection rate and time constant, either directly or from
 * values recommended for an entered peak width, and edit the detector channels in a grid. The
 * framework calls Initialize first. It looks up the Data_Collection_Rate and TimeConstant
 * properties, hooks the page validation, page enter and wizard finish events, and installs a
 * DcrCalculator on the detector. On the first page entry a SignalParameterGridBinding is built
 * over those two properties and the channel grid; from then on, its property changes refresh the
 * preferred-rate list, the range label and the proposed values. Peak width edits flow through
 * UpdateProposedSignalParameters, which writes the recommended values into the symbol values while
 * the recommendation check box is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.HelpManager;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;

namespace Mivotor.DDK.V2.VWD3x00.EditorPlugIn
{
    /// <summary>
    /// The channels page is used to configure the detector.
    /// </summary>
    public class ChannelsPage : UserControl, IInitPage
    {
        /// <summary>
        /// Set by Initialize and read by most handlers below, so those handlers depend on
        /// Initialize having run.
        /// </summary>
        IPage m_Page;
        IEditMethod m_EditMethod;
        /// <summary>
        /// Only the IDetector constructor sets this; Initialize, Channels, UpdatePageVisible and
        /// the wizard-finish handler all dereference it.
        /// </summary>
        IDetector m_Detector;
        /// <summary>
        /// Binds the m_ComboBoxDcr text to the Data_Collection_Rate property step; created in
        /// Initialize.
        /// </summary>
        PropertyStepTextController m_DataCollectionRateController;

        /// <summary>
        /// Looked up by name in Initialize with 'as', so each is null if the child is missing or is
        /// not a numeric property.
        /// </summary>
        INumericProperty m_DcrProperty;
        INumericProperty m_TimeConstantProperty;
        /// <summary>
        /// Created on the first page enter, not in Initialize; methods that can run before that
        /// check it for null and return early.
        /// </summary>
        SignalParameterGridBinding m_DcrCalculator;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox m_TextBoxPeakwidth;
        private System.Windows.Forms.Label m_LabelPeakWidth;
        private System.Windows.Forms.ErrorProvider m_ErrorProvider;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelTimeConstant;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_ComboBoxTimeConstant;
        private System.Windows.Forms.ComboBox m_ComboBoxDcr;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label m_RangeLabelDataCollectionRate;
        private System.Windows.Forms.CheckBox m_CheckBoxUseRecommendedValues;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine separatorLine1;
        private System.Windows.Forms.Label m_LabelProposedTimeConstant;
        private System.Windows.Forms.Label m_LabelProposedDcr;
        private System.Windows.Forms.PictureBox m_PictureBoxHelp;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.ChannelGridControl m_ChannelGrid;
        private System.Windows.Forms.CheckBox m_CheckBoxEditAcquisitionTimes;

        /// <summary>
        /// Extra columns for the channel grid; only the IDetector constructor fills it, with a
        /// single Wavelength column.
        /// </summary>
        List<ChannelGridColumnInfo> propertyNames = new List<ChannelGridColumnInfo>();

        internal List<ChannelGridColumnInfo> PropertyNames
        {
            get { return propertyNames; }
        }

        /// <summary>
        /// Initializes a new instance of the DetPage for VWDChannelEditor in Instument Method Editor View.
        /// </summary>
        public ChannelsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the DetPage for VWDChannelEditor in Device Edit View.
        /// </summary>
        public ChannelsPage(IDetector detector)
        {
            if (detector == null)
            {
                throw new ArgumentNullException("detector");
            }
            m_Detector = detector;
            // The parameterless constructor skips this, so its grid gets no Wavelength column.
            propertyNames.Add(new ChannelGridColumnInfo("Wavelength", Resource.PropertyNameWavelength, true));
            InitializeComponent();
        }

        /// <summary>
        /// Gets the detector that this page represents.
        /// </summary>
        public IDetector Detector
        {
            get
            {
                return m_Detector;
            }
        }

        #region IInitPage Members

        /// <summary>
        /// This method must be implemented by the detector editor. It's called by the framework
        /// to initialize the page.
        /// </summary>
        /// <param name="page"> The page object. </param>
        /// <param name="editMethod"> The method object which is edited with the IME.</param>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            ((IPageHelpSupport)page).TopicId = HelpTopicId.EQCACODT_Ovw_GdInSETwnIndividualComponents_VWDChannel;

            m_Page = page;
            m_EditMethod = editMethod;

            m_DcrProperty = m_Page.Component.Symbol.Child("Data_Collection_Rate") as INumericProperty;
            m_TimeConstantProperty = m_Page.Component.Symbol.Child("TimeConstant") as INumericProperty;

            // These handlers stay attached for the page's lifetime; nothing in this class detaches
            // them.
            m_Page.Component.PageValidationEvent += new EventHandler<PageValidationArgs>(Component_PageValidationEvent);
            m_Page.Component.PageEnterEvent += new EventHandler<PageEnterArgs>(Component_PageEnterEvent);
            m_Page.Component.WizardFinishEvent += new EventHandler<EventArgs>(Component_WizardFinishEvent);
            
            // The grid gets its own list copied from the detector channels, and its
            // acquisition-time columns start in the state of the designer's check box.
            m_ChannelGrid.Init(m_Page.Component, new List<IChannelDescription>(m_Detector.Channels), PropertyNames);
            m_ChannelGrid.AcquisitionTimesVisible = m_CheckBoxEditAcquisitionTimes.Checked;

            m_DataCollectionRateController = new PropertyStepTextController(page.Component, m_ComboBoxDcr, "Data_Collection_Rate");
            m_DataCollectionRateController.FailOnConstraintError = true;
            // The validation hook follows the controller's symbol value: it is attached when a
            // step connects and detached before it disconnects, so CheckDcrConstraints always runs
            // for the step currently shown.
            m_DataCollectionRateController.PropertyStepConnected += new EventHandler<EventArgs>(DataCollectionRateController_PropertyStepConnected);
            m_DataCollectionRateController.PropertyStepDisconnecting += new EventHandler<EventArgs>(DataCollectionRateController_PropertyStepDisconnecting);
            if (editMethod.Mode == EditMode.InstrumentMethod)
            {
                // Checking the box here raises CheckedChanged, whose handler returns early unless
                // a device view session is open.
                m_CheckBoxUseRecommendedValues.Checked = true;
            }

            if (m_EditMethod.Mode == EditMode.InstrumentMethod)
            {
                // Only instrument-method editing tracks selection, so the page shows or hides
                // itself whenever the detector is selected or deselected.
                m_Detector.SelectedChanged += new EventHandler<EventArgs>(detector_SelectedChanged);
            }
            UpdatePageVisible();

            // register calculator for all supported properties
            m_Detector.DcrCalculator = new DcrCalculator(m_EditMethod, Detector, m_DcrProperty, m_TimeConstantProperty);
        }

        /// <summary>
        /// For a selected detector, adds two steps to the first time step of the inject preparation
        /// stage, in this order: an Autozero step, then a Wait step whose first parameter is the
        /// path of the detector's Ready symbol.
        /// </summary>
        void Component_WizardFinishEvent(object sender, EventArgs e)
        {
            if (m_Detector.Selected)
            {
                ISymbol disablingFlowChangeSymbol = m_Page.Component.Symbol.Child("Autozero");
                ISymbol waitSymbol = m_EditMethod.SymbolTable.Child("Wait");

                IStage stage0 = m_EditMethod.Stages.GetStage(SeparationMethodStage.InjectPreparation, true);

                stage0.TimeSteps[0].SymbolSteps.Add(m_EditMethod.CreateStep(disablingFlowChangeSymbol, m_Page.Component));
                ICommandStep waitStep = m_EditMethod.CreateStep(waitSymbol, m_Page.Component) as ICommandStep;
                string readySymbolPath = m_Page.Component.Symbol.Child("Ready").Path;
                // The Ready symbol path is parsed as an expression, so the Wait step refers to
                // that symbol rather than holding a literal string.
                waitStep.Parameters[0].ValueExpression.Parse(readySymbolPath, ExpressionParseOptions.None);
                stage0.TimeSteps[0].SymbolSteps.Add(waitStep);
            }
        }

        void DataCollectionRateController_PropertyStepDisconnecting(object sender, EventArgs e)
        {
            m_DataCollectionRateController.SymbolValue.OnValidation -= DcrSymbolValue_OnValidation;
        }

        void DataCollectionRateController_PropertyStepConnected(object sender, EventArgs e)
        {
            m_DataCollectionRateController.SymbolValue.OnValidation += DcrSymbolValue_OnValidation;
        }

        /// <summary>
        /// Raised whenever the connected rate value is validated; the constraint check is re-run
        /// each time.
        /// </summary>
        void DcrSymbolValue_OnValidation(object sender, ValidationEventArgs e)
        {
            CheckDcrConstraints();
        }

        /// <summary>
        /// The grid binding is built only on the first entry and reused afterwards. Every entry
        /// then rebuilds the preferred-rate list, recomputes the proposals and resets which fields
        /// are enabled.
        /// </summary>
        void Component_PageEnterEvent(object sender, PageEnterArgs e)
        {
            if (m_DcrCalculator == null)
            {
                m_DcrCalculator = new SignalParameterGridBinding(m_DcrProperty, m_TimeConstantProperty, m_ChannelGrid);
                m_DcrCalculator.PropertyChanged += new PropertyChangedEventHandler(DcrCalculator_PropertyChanged);
                // Clearing first avoids adding a second binding to Text, which WinForms rejects.
                m_RangeLabelDataCollectionRate.DataBindings.Clear();
                m_RangeLabelDataCollectionRate.DataBindings.Add("Text", m_DcrCalculator, "DcrValueRange");

                m_LabelPeakWidth.Text = m_DcrCalculator.PeakWidthRangeBindingValue;
                // Setting the text raises TextChanged, so UpdateProposedSignalParameters already
                // runs here against the new binding.
                m_TextBoxPeakwidth.Text = m_DcrCalculator.PeakWidthBindingValue;
            }

            UpdatePreferredDcrList();
            UpdateProposedSignalParameters();
            EnableDisableAcquisitionParameterFields();
        }

        void DcrCalculator_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The range label is bound to DcrValueRange, which changes with MaxDcr and MinDcr under their own names.
            m_RangeLabelDataCollectionRate.DataBindings[0].ReadValue();
            // Refreshes the drop-down and the proposals because the rate limits and
            // recommendations may have moved.
            UpdatePreferredDcrList();
            UpdateProposedSignalParameters();
        }

        /// <summary>
        /// Clearing the items can change the combo box text, so the typed value is saved and
        /// restored around the rebuild. The value is then checked again against the binding's
        /// current limits.
        /// </summary>
        private void UpdatePreferredDcrList()
        {
            string oldText = m_ComboBoxDcr.Text;
            m_ComboBoxDcr.Items.Clear();
            foreach (string item in m_DcrCalculator.PreferredDcrBindingList)
            {
                    m_ComboBoxDcr.Items.Add(item);
            }
            m_ComboBoxDcr.Text = oldText;
            CheckDcrConstraints();
        }

        /// <summary>
        /// Any earlier constraint error is reset first. A new error is set only when the controller
        /// holds a numeric value that is not null and the binding exists; in every other case the
        /// rate is left without an error.
        /// </summary>
        void CheckDcrConstraints()
        {
            INumericSymbolValue symbolValue = m_DataCollectionRateController.SymbolValue as INumericSymbolValue;
            if (symbolValue == null)
            {
                return;
            }

            symbolValue.ConstraintError.ResetError();
            if (symbolValue.Value == null)
            {
                return;
            }

            if (m_DcrCalculator == null)
            {
                return;
            }

            // A null or empty string from the binding means the rate is acceptable.
            string error = m_DcrCalculator.CheckDataCollectionRate(symbolValue.Value.Value);
            if (!string.IsNullOrEmpty(error))
            {
                symbolValue.ConstraintError.SetError(error);
            }
        }

        /// <summary>
        /// The framework calls this event to validate that the page is filled in correctly
        /// before the Next button is enabled.
        /// </summary>
        void Component_PageValidationEvent(object sender, PageValidationArgs e)
        {
            // Errors from the binding block the page before anything else. The peak width is
            // parsed only when recommended values are in use, because only then does it drive the
            // rate and time constant.
            if (m_DcrCalculator.HasError)
            {
                e.Fail(m_DcrCalculator.ErrorMessage);
                return;
            }

            if (m_CheckBoxUseRecommendedValues.Checked)
            {
                // Only the parse error matters here; the parsed value is discarded.
                double unImportant;
                Exception exception = m_DcrCalculator.TryParsePeakWidth(m_TextBoxPeakwidth.Text, out unImportant);
                if (exception != null)
                {
                    // The failure names the peak width text box as the control at fault.
                    e.Fail(exception.Message, m_TextBoxPeakwidth);
                }
            }
        }

        void detector_SelectedChanged(object sender, EventArgs e)
        {
            UpdatePageVisible();
        }

        void UpdatePageVisible()
        {
            // The page's visibility simply mirrors the detector's Selected flag.
            m_Page.Visible = m_Detector.Selected;
        }

        /// <summary>
        /// Gets the channels collection. The channels collection contains 
        /// channels that are supported by this editor. Note that the detector channels
        /// (retrieved by the <see cref="IDetector.Channels"/> property) can contain more channels.
        /// </summary>
        public IChannelCollection Channels
        {
            get
            {
                return m_Detector.Channels;
            }
        }

        #endregion

        private void m_TextBoxPeakwidth_TextChanged(object sender, EventArgs e)
        {
            UpdateProposedSignalParameters();
        }

        /// <summary>
        /// Pushes the peak width text into the binding. A FormatException marks the text box and
        /// stops, leaving the proposals and symbol values unchanged. On success it clears the
        /// marks, shows the recommended rate and time constant with units, and, while the check box
        /// is set, writes both recommended values into the symbol values.
        /// </summary>
        private void UpdateProposedSignalParameters()
        {
            if (m_DcrCalculator == null)
            {
                return;
            }

            try
            {
                m_DcrCalculator.PeakWidthBindingValue = m_TextBoxPeakwidth.Text;
            }
            catch (FormatException ex)
            {
                m_ErrorProvider.SetError(m_TextBoxPeakwidth, ex.Message);
                return;
            }

            // ErrorProvider.Clear removes the marks from every control, not just from the peak
            // width box.
            m_ErrorProvider.Clear();

            NumericFormatInfo info = new NumericFormatInfo();
            info.UseUnits = true;
            m_LabelProposedDcr.Text = string.Format(Resource.RecommendedValue, m_DcrCalculator.GetPreferredDcrBindingValue(info));
            m_LabelProposedTimeConstant.Text = string.Format(Resource.RecommendedValue, m_DcrCalculator.GetTimeConstantBindingValue(info));

            // if check box "use recommend values" is checked, we set values from recommendation  
            if (m_CheckBoxUseRecommendedValues.Checked)
            {
                ((INumericSymbolValue)m_DataCollectionRateController.SymbolValue).Value = m_DcrCalculator.GetPreferredDcr();
                ((INumericSymbolValue)m_ComboBoxTimeConstant.Controller.SymbolValue).Value = m_DcrCalculator.GetTimeConstant();
            }
        }

        /// <summary>
        /// Does nothing until a device view session is open, which includes the CheckedChanged
        /// raised from Initialize.
        /// </summary>
        private void m_CheckBoxUseRecommendedValues_CheckedChanged(object sender, EventArgs e)
        {
            // don't carry out any actions while the form is loading
            if (!m_Page.Component.EditMethod.IsDeviceViewSessionOpen)
                return;

            EnableDisableAcquisitionParameterFields();

            if (m_CheckBoxUseRecommendedValues.Checked)
            {
                UpdateProposedSignalParameters();
            }
            else
            {
                // Unchecking the box clears the peak width error, since the width no longer drives
                // any value.
                m_ErrorProvider.Clear();
            }
        }

        /// <summary>
        /// When recommended values are in use, both fields are disabled. In instrument-method mode
        /// they may then also hold null; unchecking the box requires values again.
        /// </summary>
        private void EnableDisableAcquisitionParameterFields()
        {
            bool useRecommendedValues = m_CheckBoxUseRecommendedValues.Checked;
 
            m_ComboBoxDcr.Enabled = !useRecommendedValues;
            m_ComboBoxTimeConstant.Enabled = !useRecommendedValues;

            if (m_Page.Component.EditMethod.Mode == EditMode.InstrumentMethod)
            {
                m_ComboBoxTimeConstant.Controller.SymbolValue.AllowNullValue = useRecommendedValues;
                m_DataCollectionRateController.SymbolValue.AllowNullValue = useRecommendedValues;
            }
        }

        private void m_PictureBoxHelp_Click(object sender, EventArgs e)
        {
            SignalParameterHelpForm helpForm = new SignalParameterHelpForm();
            helpForm.ShowDialog(this);
        }

        private void m_CheckBoxEditAcquisitionTimes_CheckedChanged(object sender, EventArgs e)
        {
            // Shows or hides the grid's acquisition-time columns to match the check box.
            m_ChannelGrid.AcquisitionTimesVisible = m_CheckBoxEditAcquisitionTimes.Checked;
        }


        /// <summary>Clean up any resources being used.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }



        /// <summary>
        /// Designer layout. Texts, positions and sizes come from the resource file through
        /// ApplyResources, and the event handlers above are wired up here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChannelsPage));
            System.Windows.Forms.Label m_LabelChannelGridCaption;
            this.label1 = new System.Windows.Forms.Label();
            this.m_TextBoxPeakwidth = new System.Windows.Forms.TextBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.m_LabelPeakWidth = new System.Windows.Forms.Label();
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.m_ComboBoxDcr = new System.Windows.Forms.ComboBox();
            this.m_ComboBoxTimeConstant = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_RangeLabelTimeConstant = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_RangeLabelDataCollectionRate = new System.Windows.Forms.Label();
            this.m_CheckBoxUseRecommendedValues = new System.Windows.Forms.CheckBox();
            this.separatorLine1 = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.m_LabelProposedDcr = new System.Windows.Forms.Label();
            this.m_LabelProposedTimeConstant = new System.Windows.Forms.Label();
            this.m_PictureBoxHelp = new System.Windows.Forms.PictureBox();
            this.m_ChannelGrid = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.ChannelGridControl();
            this.m_CheckBoxEditAcquisitionTimes = new System.Windows.Forms.CheckBox();
            m_LabelChannelGridCaption = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxHelp)).BeginInit();
            this.SuspendLayout();
            // 
            // m_LabelChannelGridCaption
            // 
            resources.ApplyResources(m_LabelChannelGridCaption, "m_LabelChannelGridCaption");
            m_LabelChannelGridCaption.Name = "m_LabelChannelGridCaption";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_TextBoxPeakwidth
            // 
            resources.ApplyResources(this.m_TextBoxPeakwidth, "m_TextBoxPeakwidth");
            this.m_TextBoxPeakwidth.Name = "m_TextBoxPeakwidth";
            this.m_TextBoxPeakwidth.TextChanged += new System.EventHandler(this.m_TextBoxPeakwidth_TextChanged);
            // 
            // textBox1
            // 
            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.TabStop = false;
            // 
            // m_LabelPeakWidth
            // 
            resources.ApplyResources(this.m_LabelPeakWidth, "m_LabelPeakWidth");
            this.m_LabelPeakWidth.Name = "m_LabelPeakWidth";
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // m_ComboBoxDcr
            // 
            resources.ApplyResources(this.m_ComboBoxDcr, "m_ComboBoxDcr");
            this.m_ComboBoxDcr.FormatString = "N1";
            this.m_ComboBoxDcr.FormattingEnabled = true;
            this.m_ComboBoxDcr.Name = "m_ComboBoxDcr";
            // 
            // m_ComboBoxTimeConstant
            // 
            resources.ApplyResources(this.m_ComboBoxTimeConstant, "m_ComboBoxTimeConstant");
            this.m_ComboBoxTimeConstant.Name = "m_ComboBoxTimeConstant";
            this.m_ComboBoxTimeConstant.SymbolPath = "TimeConstant";
            // 
            // m_RangeLabelTimeConstant
            // 
            resources.ApplyResources(this.m_RangeLabelTimeConstant, "m_RangeLabelTimeConstant");
            this.m_RangeLabelTimeConstant.Name = "m_RangeLabelTimeConstant";
            this.m_RangeLabelTimeConstant.SymbolPath = "TimeConstant";
            // 
            // m_RangeLabelDataCollectionRate
            // 
            resources.ApplyResources(this.m_RangeLabelDataCollectionRate, "m_RangeLabelDataCollectionRate");
            this.m_RangeLabelDataCollectionRate.Name = "m_RangeLabelDataCollectionRate";
            // 
            // m_CheckBoxUseRecommendedValues
            // 
            resources.ApplyResources(this.m_CheckBoxUseRecommendedValues, "m_CheckBoxUseRecommendedValues");
            this.m_CheckBoxUseRecommendedValues.Name = "m_CheckBoxUseRecommendedValues";
            this.m_CheckBoxUseRecommendedValues.UseVisualStyleBackColor = true;
            this.m_CheckBoxUseRecommendedValues.CheckedChanged += new System.EventHandler(this.m_CheckBoxUseRecommendedValues_CheckedChanged);
            // 
            // separatorLine1
            // 
            resources.ApplyResources(this.separatorLine1, "separatorLine1");
            this.separatorLine1.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine1.ForeColor = System.Drawing.SystemColors.Desktop;
            this.separatorLine1.LineColor = System.Drawing.Color.LightGray;
            this.separatorLine1.Name = "separatorLine1";
            this.separatorLine1.TabStop = false;
            // 
            // m_LabelProposedDcr
            // 
            resources.ApplyResources(this.m_LabelProposedDcr, "m_LabelProposedDcr");
            this.m_LabelProposedDcr.Name = "m_LabelProposedDcr";
            // 
            // m_LabelProposedTimeConstant
            // 
            resources.ApplyResources(this.m_LabelProposedTimeConstant, "m_LabelProposedTimeConstant");
            this.m_LabelProposedTimeConstant.Name = "m_LabelProposedTimeConstant";
            // 
            // m_PictureBoxHelp
            // 
            resources.ApplyResources(this.m_PictureBoxHelp, "m_PictureBoxHelp");
            this.m_PictureBoxHelp.BackColor = System.Drawing.Color.Transparent;
            this.m_PictureBoxHelp.Image = global::Mivotor.DDK.V2.VWD3x00.EditorPlugIn.Resource.Help;
            this.m_PictureBoxHelp.Name = "m_PictureBoxHelp";
            this.m_PictureBoxHelp.TabStop = false;
            this.m_PictureBoxHelp.Click += new System.EventHandler(this.m_PictureBoxHelp_Click);
            // 
            // m_ChannelGrid
            // 
            resources.ApplyResources(this.m_ChannelGrid, "m_ChannelGrid");
            this.m_ChannelGrid.MinimumSize = new System.Drawing.Size(550, 100);
            this.m_ChannelGrid.Name = "m_ChannelGrid";
            // 
            // m_CheckBoxEditAcquisitionTimes
            // 
            resources.ApplyResources(this.m_CheckBoxEditAcquisitionTimes, "m_CheckBoxEditAcquisitionTimes");
            this.m_CheckBoxEditAcquisitionTimes.Name = "m_CheckBoxEditAcquisitionTimes";
            this.m_CheckBoxEditAcquisitionTimes.UseVisualStyleBackColor = true;
            this.m_CheckBoxEditAcquisitionTimes.CheckedChanged += new System.EventHandler(this.m_CheckBoxEditAcquisitionTimes_CheckedChanged);
            // 
            // ChannelsPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_CheckBoxEditAcquisitionTimes);
            this.Controls.Add(this.m_ChannelGrid);
            this.Controls.Add(this.m_PictureBoxHelp);
            this.Controls.Add(this.m_LabelProposedTimeConstant);
            this.Controls.Add(this.m_LabelProposedDcr);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.m_LabelPeakWidth);
            this.Controls.Add(this.separatorLine1);
            this.Controls.Add(this.m_CheckBoxUseRecommendedValues);
            this.Controls.Add(this.m_RangeLabelDataCollectionRate);
            this.Controls.Add(m_LabelChannelGridCaption);
            this.Controls.Add(this.m_ComboBoxTimeConstant);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_TextBoxPeakwidth);
            this.Controls.Add(this.m_ComboBoxDcr);
            this.Controls.Add(this.m_RangeLabelTimeConstant);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label8);
            this.Name = "ChannelsPage";
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxHelp)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
