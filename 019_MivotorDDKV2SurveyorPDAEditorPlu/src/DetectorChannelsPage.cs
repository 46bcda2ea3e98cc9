/*
 * Builds the instrument-method editor page for a detector's channels. It covers a grid of
 * per-channel editors plus a separate group of 3D settings: minimum and maximum wavelength, data
 * rate and bunch width. The constructor links the page to a detector and a 3D channel, and
 * Initialize must be called next to bind controllers and the grid to the page component.
 * Activation changes, grid edits and wavelength validation all feed into the bandwidth checks,
 * which set constraint errors on symbol values. Page validation fails on any 3D error, and
 * finishing the wizard inserts an Autozero command into the equilibration stage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.Help;

namespace Mivotor.DDK.V2.SurveyorPDA.EditorPlugIn
{
    /// <summary>
    /// Visibility and enablement of the page follow the detector's Selected flag, both at
    /// Initialize and on every SelectedChanged event.
    /// </summary>
    public class DetectorChannelsPage : UserControl, IInitPage
    {
        IPage m_Page;
        IEditMethod m_EditMethod;
        IDetector m_Detector;
        /// <summary>
        /// Text controllers for the 3D minimum and maximum wavelength; their symbol values are read
        /// by Check3DBandWidthConstraints and get validation handlers while the page is entered.
        /// </summary>
        PropertyStepTextController m_MinWavelengthController;
        PropertyStepTextController m_MaxWavelengthController;
        /// <summary>
        /// Property names handed unchanged to the channel grid's Init.
        /// </summary>
        IList<string> m_PropertiesToEdit;

        private System.ComponentModel.IContainer components;
        private PropertyStepComboBox m_PropertyStepComboBoxDCR;
        private PropertyRangeLabel m_RangeLabelDCR;
        private PropertyRangeLabel m_RangeLabelRiseTime;
        private Label m_Label3DMinWaveLength;
        private Label m_Label3DBunchwidth;
        private TextBox m_TextBox3DMinWaveLength;
        private TextBox m_TextBox3DMaxWaveLength;
        private Label m_Range3DBunchwidth;
        private Label m_Range3DMinWaveLength;
        private Label m_Range3DMaxWaveLength;
        private Label m_LabelRiseTime;
        private Panel panel1;
        private CheckBox m_CheckBoxEditAcquisitionTimes;
        private GroupBox groupBox1;
        private Label m_Range3DDCR;
        private Label m_LabelDCR3D;
        private GroupBox groupBox2;
        private IChannel m_3DChannel;
        private PropertyStepComboBox m_PropertyStepComboBoxRiseTime;
        private PropertyStepComboBox m_PropertyStepComboBoxDCR3D;
        private PropertyStepComboBox m_PropertyStepComboBoxBunchWidth;
        private ChannelGridControl m_ChannelsGrid;
        /// <summary>
        /// Position of the 3D channel editor in the grid; InitChannelsGrid takes it as the last
        /// editor, so the 3D channel is expected to come last in the detector's channel list.
        /// </summary>
        private int m_3Dindex;

        /// <summary>
        /// All three arguments are required and checked for null before any state is stored.
        /// </summary>
        public DetectorChannelsPage(IDetector detector, IChannel the3DChannel,IList<string> propertiesToEdit)
        {
            if (detector == null)
            {
                throw new ArgumentNullException("detector");
            }

            if (the3DChannel == null)
            {
                throw new ArgumentNullException("the3DChannel");
            }

            if (propertiesToEdit == null)
            {
                throw new ArgumentNullException("propertiesToEdit");
            }

            m_Detector = detector;
            m_Detector.SelectedChanged += Detector_SelectedChanged;
            m_3DChannel = the3DChannel;
            m_PropertiesToEdit = propertiesToEdit;

            InitializeComponent();

            // The combo box path drops everything up to and including the first dot of the
            // property path; for example, "A.Data_Collection_Rate" becomes "Data_Collection_Rate".
            // With no dot, IndexOf returns -1 and Substring(0) keeps the whole path.
            INumericProperty dataRateProp = m_3DChannel.Children["Data_Collection_Rate"] as INumericProperty;
            if (dataRateProp!=null && !string.IsNullOrEmpty(dataRateProp.Path) && dataRateProp.Path.IndexOf('.') < dataRateProp.Path.Length + 1)
            {
                m_PropertyStepComboBoxDCR3D.SymbolPath = dataRateProp.Path.Substring(1 + dataRateProp.Path.IndexOf('.'));
            }

            IProperty bunchWidthProp = m_3DChannel.Children["BunchWidth"] as IProperty;
            if (bunchWidthProp != null && !string.IsNullOrEmpty(bunchWidthProp.Path) && bunchWidthProp.Path.IndexOf('.') < bunchWidthProp.Path.Length + 1)
            {
                m_PropertyStepComboBoxBunchWidth.SymbolPath = bunchWidthProp.Path.Substring(1 + bunchWidthProp.Path.IndexOf('.'));
            }
        }

        /// <summary>
        /// Leaves m_Detector null, so a later Initialize call throws InvalidOperationException.
        /// </summary>
        public DetectorChannelsPage()
        {
            InitializeComponent();
        }

        #region IInitPage Members

        /// <summary>
        /// Initialize the page with a page and an edit method
        /// </summary>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            ((IPageHelpSupport)page).TopicId = HelpTopics.CSPPDAQControlPADataChannelPage;

            // The help topic is assigned before this check, so it is already set on the page even
            // when the check throws.
            if (m_Detector == null)
            {
                throw new InvalidOperationException("page has no detector specified. Please use the constructor that takes a detector object");
            }

            // m_Page must be stored before Init3DFields and InitChannelsGrid, because both build
            // controllers on m_Page.Component.
            m_Page = page;
            m_EditMethod = editMethod;

            m_Page.Component.PageEnterEvent += new EventHandler<PageEnterArgs>(Component_PageEnterEvent);
            m_Page.Component.PageLeaveEvent += new EventHandler<PageLeaveArgs>(Component_PageLeaveEvent);
            m_Page.Component.WizardFinishEvent += OnWizardFinish;
            m_Page.Component.PageValidationEvent += Component_PageValidationEvent;
            Init3DFields();
            InitChannelsGrid();
            UpdatePageVisible();
        }

        /// <summary>
        /// The range controllers are created without keeping a reference; only the min/max step
        /// controllers are kept, because validation needs their symbol values.
        /// </summary>
        private void Init3DFields()
        {
            IProperty minWavelengthProp = m_3DChannel.Children["MinWavelength"] as IProperty;
            IProperty maxWavelengthProp = m_3DChannel.Children["MaxWavelength"] as IProperty;
            INumericProperty datarateProp = m_3DChannel.Children["Data_Collection_Rate"] as INumericProperty;
            IProperty bunchwidthProp = m_3DChannel.Children["BunchWidth"] as IProperty;

            m_MinWavelengthController = new PropertyStepTextController(m_Page.Component, m_TextBox3DMinWaveLength, minWavelengthProp);
            m_MaxWavelengthController = new PropertyStepTextController(m_Page.Component, m_TextBox3DMaxWaveLength, maxWavelengthProp);
            new PropertyRangeTextController(m_Page.Component, m_Range3DDCR, datarateProp);
            new PropertyRangeTextController(m_Page.Component, m_Range3DMinWaveLength, minWavelengthProp);
            new PropertyRangeTextController(m_Page.Component, m_Range3DMaxWaveLength, maxWavelengthProp);
            new PropertyRangeTextController(m_Page.Component, m_Range3DBunchwidth, bunchwidthProp);
        }

        private void InitChannelsGrid()
        {
            // Copies the detector's channels into a list before passing them to the grid.
            IList<IChannelDescription> channels = new List<IChannelDescription>(m_Detector.Channels);
            m_ChannelsGrid.Init(m_Page.Component, channels, m_PropertiesToEdit);

            for (int i = 0; i < m_ChannelsGrid.ChannelsEditors.Count; i++)
            {
                m_ChannelsGrid.ChannelsEditors[i].ActivatedChanged += ChannelEditor_ActivatedChanged;
            }

            m_3Dindex = m_ChannelsGrid.ChannelsEditors.Count - 1;

            m_ChannelsGrid.PropertyValueChanged+=m_ChannelsGrid_PropertyValueChanged;
        }

        /// <summary>
        /// Scans every editor and sorts active ones into 2D and 3D. The 2D data rate box needs an
        /// active 2D channel, the 3D boxes need the active 3D channel, and rise time needs either
        /// kind. Constraints are then rechecked, since activation changes which rules apply.
        /// </summary>
        private void ChannelEditor_ActivatedChanged(object sender, System.EventArgs e)
        {
            bool any2DSelected = false;
            bool any3DSelected = false;
            
            for (int j = 0; j < m_ChannelsGrid.ChannelsEditors.Count; j++)
            {
                if (m_ChannelsGrid.ChannelsEditors[j].Activated)
                {
                    if (j != m_3Dindex)
                    {
                        any2DSelected = true;
                    }
                    else
                    {
                        any3DSelected = true;
                    }
                }
            }

            m_PropertyStepComboBoxDCR.Enabled = any2DSelected;
            m_TextBox3DMinWaveLength.Enabled = any3DSelected;
            m_TextBox3DMaxWaveLength.Enabled = any3DSelected;
            m_PropertyStepComboBoxDCR3D.Enabled = any3DSelected;
            m_PropertyStepComboBoxBunchWidth.Enabled = any3DSelected;
            m_PropertyStepComboBoxRiseTime.Enabled = any2DSelected | any3DSelected;
            CheckBandWidthConstraints();
        }

        /// <summary>
        /// Validation handlers on the wavelength symbol values are attached on entry and detached
        /// on leave, so they are not added twice if the page is entered again.
        /// </summary>
        void Component_PageEnterEvent(object sender, PageEnterArgs e)
        {
            RegisterDataValidationEvent(m_MinWavelengthController);
            RegisterDataValidationEvent(m_MaxWavelengthController);
        }

        void Component_PageLeaveEvent(object sender, PageLeaveArgs e)
        {
            UnregisterDataValidationEvent(m_MinWavelengthController);
            UnregisterDataValidationEvent(m_MaxWavelengthController);
        }

        private void OnWizardFinish(object sender, EventArgs e)
        {
            SetAutoZero();
        }

        /// <summary>
        /// Only the 3D check can fail page validation; 2D bandwidth problems are shown as
        /// constraint errors but do not block the page.
        /// </summary>
        private void Component_PageValidationEvent(object sender, PageValidationArgs e)
        {
            string errorMessage=Check3DBandWidthConstraints();
            if (errorMessage != null)
            {
                e.Fail(errorMessage);
            }
        }

        private void RegisterDataValidationEvent(PropertyStepController controller)
        {
            if (controller.SymbolValue != null)
            {
                controller.SymbolValue.OnValidation += MinMaxWavelength_OnValidation;
            }
        }

        private void UnregisterDataValidationEvent(PropertyStepController controller)
        {
            if (controller.SymbolValue != null)
            {
                controller.SymbolValue.OnValidation -= MinMaxWavelength_OnValidation;
            }
        }

        void m_ChannelsGrid_PropertyValueChanged(object sender, ChannelGridPropertyChangedArgs e)
        {
            CheckBandWidthConstraints();
        }

        /// <summary>
        /// The returned message is ignored here; the call runs only for its side effect of setting
        /// or clearing constraint errors.
        /// </summary>
        void MinMaxWavelength_OnValidation(object sender, ValidationEventArgs e)
        {
            Check3DBandWidthConstraints();
        }

        /// <summary>
        /// For each grid row, the Wavelength and Bandwidth errors are reset first so stale messages
        /// disappear, then checked again. A 2D row's bandwidth must be odd, and the window
        /// wavelength ± floor(bandwidth/2) must stay within 190..800. For example, wavelength 254
        /// with bandwidth 5 gives floor(2.5)=2 and the range 252..256, which passes. Wavelength 191
        /// with bandwidth 5 gives 189 and flags both values. The 3D row is handed to
        /// Check3DBandWidthConstraints.
        /// </summary>
        private void CheckBandWidthConstraints()
        {
            for (int i = 0; i < m_ChannelsGrid.ChannelsEditors.Count; i++)
            {
                INumericSymbolValue wavelengthValue =m_ChannelsGrid.GetSymbolValue("Wavelength", i) as INumericSymbolValue;
                INumericSymbolValue bandwidthValue = m_ChannelsGrid.GetSymbolValue("Bandwidth", i) as INumericSymbolValue;

                if (wavelengthValue != null)
                {
                    wavelengthValue.ConstraintError.ResetError();
                }

                if (bandwidthValue != null)
                {
                    bandwidthValue.ConstraintError.ResetError();
                }

                if (i != m_3Dindex)
                {
                    if ((bandwidthValue != null) && bandwidthValue.ValidationState.Success)
                    {
                        if (bandwidthValue.Value != null)
                        {
                            // Bandwidth 4 gives 4 % 2 = 0, so the odd-bandwidth error is set, and
                            // the wavelength window is not checked for that row.
                            if (bandwidthValue.Value.Value % 2 != 1.0)
                            {
                                string errorMessage = Properties.Resources.BandwidthMustBeOdd;
                                bandwidthValue.ConstraintError.SetError(errorMessage);
                            }
                            else
                            {
                                if ((wavelengthValue != null) && wavelengthValue.ValidationState.Success)
                                {
                                    if (wavelengthValue.Value != null)
                                    {
                                        if ((wavelengthValue.Value.Value - Math.Floor(0.5 * bandwidthValue.Value.Value) >= 190) &&
                                            (wavelengthValue.Value.Value + Math.Floor(0.5 * bandwidthValue.Value.Value) <= 800))
                                        {
                                            // Skips the error assignment below when the window
                                            // fits.
                                            continue;
                                        }

                                        string errorMessage = Properties.Resources.WavelengthOutOfRange;
                                        bandwidthValue.ConstraintError.SetError(errorMessage);
                                        wavelengthValue.ConstraintError.SetError(errorMessage);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    Check3DBandWidthConstraints();
                }
            }
        }

        /// <summary>
        /// Returns the first error message found, or null. Errors on the min, max and 3D bandwidth
        /// values are reset first, then checked in a fixed order: max below min gives
        /// LimitsOutOfRange; a wavelength window outside 190..800 gives MinMaxWavelengthOutOfRange;
        /// an even bandwidth gives BandwidthMustBeOdd. Each null or failed validation state skips
        /// its check.
        /// </summary>
        private string Check3DBandWidthConstraints()
        {
            INumericSymbolValue minWavelengthValue = SymbolValue(m_MinWavelengthController);
            INumericSymbolValue maxWavelengthValue = SymbolValue(m_MaxWavelengthController);
            INumericSymbolValue bandwidthValue = m_ChannelsGrid.GetSymbolValue("Bandwidth", m_3Dindex) as INumericSymbolValue;

            if (minWavelengthValue != null)
            {
                minWavelengthValue.ConstraintError.ResetError();
            }

            if (maxWavelengthValue != null)
            {
                maxWavelengthValue.ConstraintError.ResetError();
            }

            if (bandwidthValue != null)
            {
                bandwidthValue.ConstraintError.ResetError();
            }

            if ((minWavelengthValue != null) && (maxWavelengthValue != null) &&
                minWavelengthValue.ValidationState.Success && maxWavelengthValue.ValidationState.Success)
            {
                if (maxWavelengthValue.Value != null)
                {
                    if (minWavelengthValue.Value != null)
                    {
                        if (maxWavelengthValue.Value.Value < minWavelengthValue.Value.Value)
                        {
                            string errorMessage = Properties.Resources.LimitsOutOfRange;
                            minWavelengthValue.ConstraintError.SetError(errorMessage);
                            maxWavelengthValue.ConstraintError.SetError(errorMessage);
                            return errorMessage;
                        }
                        if (bandwidthValue!=null && bandwidthValue.ValidationState.Success)
                        {
                            if (bandwidthValue.Value != null)
                            {
                                // The bandwidth widens both ends of the range. With min 195, max
                                // 600 and bandwidth 21, floor(10.5)=10 gives a low end of 185,
                                // below 190, so the bandwidth and the minimum are flagged but the
                                // maximum (610) is not.
                                if ((minWavelengthValue.Value.Value - Math.Floor(0.5 * bandwidthValue.Value.Value) < 190) ||
                                    (maxWavelengthValue.Value.Value + Math.Floor(0.5 * bandwidthValue.Value.Value) > 800))
                                {
                                    string errorMessage = Properties.Resources.MinMaxWavelengthOutOfRange;
                                    bandwidthValue.ConstraintError.SetError(errorMessage);
                                    if (minWavelengthValue.Value.Value - Math.Floor(0.5 * bandwidthValue.Value.Value) < 190)
                                    {
                                        minWavelengthValue.ConstraintError.SetError(errorMessage);
                                    }

                                    if (maxWavelengthValue.Value.Value + Math.Floor(0.5 * bandwidthValue.Value.Value) > 800)
                                    {
                                        maxWavelengthValue.ConstraintError.SetError(errorMessage);
                                    }

                                    return errorMessage;
                                }
                            }
                        }
                    }
                }
            }

            if (bandwidthValue != null && bandwidthValue.ValidationState.Success)
            {
                if (bandwidthValue.Value != null)
                {
                    if (bandwidthValue.Value.Value % 2 != 1.0)
                    {
                        string errorMessage = Properties.Resources.BandwidthMustBeOdd;
                        bandwidthValue.ConstraintError.SetError(errorMessage);
                        return errorMessage;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when the controller has no symbol value or the value is not numeric, so
        /// callers skip the checks that need it.
        /// </summary>
        private static INumericSymbolValue SymbolValue(PropertyStepController controller)
        {
            if (controller.SymbolValue == null)
            {
                return null;
            }
            
            if (!(controller.SymbolValue is INumericSymbolValue))
            {
                return null;
            }

            return controller.SymbolValue as INumericSymbolValue;
        }

        void Detector_SelectedChanged(object sender, EventArgs e)
        {
            UpdatePageVisible();
        }

        /// <summary>
        /// Called from Initialize and on every SelectedChanged event, so both the page and its
        /// component follow the detector's selection.
        /// </summary>
        void UpdatePageVisible()
        {
            m_Page.Visible = m_Detector.Selected;
            m_Page.Component.Enabled = m_Detector.Selected;
        }

        #endregion

        /// <summary>
        /// Puts an Autozero command step at index 0 of the first time step of the Equilibration
        /// stage, so it comes before the steps already there. Any failure is written to the trace
        /// and then rethrown to the wizard-finish caller.
        /// </summary>
        private void SetAutoZero()
        {
            try
            {
                ITimeStep step = m_EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.Equilibration, true);
                ICommand command = m_Page.Component.Symbol.Child(m_CommandAutoZero) as ICommand;
                ICommandStep cmd = m_Page.Component.CreateStep(command) as ICommandStep;
                step.SymbolSteps.Insert(0, cmd);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Disposes the designer component container only on explicit disposal, then defers to the
        /// base control.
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
        /// Builds and lays out the controls from the resource file. The SymbolPath values set here
        /// for the 3D data rate and bunch width combo boxes are replaced by the constructor when
        /// the 3D channel has the matching properties.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof (DetectorChannelsPage));
            this.m_LabelRiseTime = new System.Windows.Forms.Label();
            this.m_Label3DMinWaveLength = new System.Windows.Forms.Label();
            this.m_Label3DBunchwidth = new System.Windows.Forms.Label();
            this.m_TextBox3DMinWaveLength = new System.Windows.Forms.TextBox();
            this.m_TextBox3DMaxWaveLength = new System.Windows.Forms.TextBox();
            this.m_Range3DBunchwidth = new System.Windows.Forms.Label();
            this.m_Range3DMinWaveLength = new System.Windows.Forms.Label();
            this.m_Range3DMaxWaveLength = new System.Windows.Forms.Label();
            this.m_RangeLabelRiseTime = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_RangeLabelDCR = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_PropertyStepComboBoxDCR = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_PropertyStepComboBoxRiseTime = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_PropertyStepComboBoxBunchWidth = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.m_PropertyStepComboBoxDCR3D = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.m_Range3DDCR = new System.Windows.Forms.Label();
            this.m_LabelDCR3D = new System.Windows.Forms.Label();
            this.m_CheckBoxEditAcquisitionTimes = new System.Windows.Forms.CheckBox();
            this.m_ChannelsGrid = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.ChannelGridControl();
            System.Windows.Forms.Label m_LabelDCR;
            System.Windows.Forms.Label m_LabelStartSettings;
            System.Windows.Forms.Label m_Label3DMaxWaveLength;
            m_LabelDCR = new System.Windows.Forms.Label();
            m_LabelStartSettings = new System.Windows.Forms.Label();
            m_Label3DMaxWaveLength = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_LabelDCR
            // 
            resources.ApplyResources(m_LabelDCR, "m_LabelDCR");
            m_LabelDCR.Name = "m_LabelDCR";
            // 
            // m_LabelStartSettings
            // 
            resources.ApplyResources(m_LabelStartSettings, "m_LabelStartSettings");
            m_LabelStartSettings.Name = "m_LabelStartSettings";
            // 
            // m_Label3DMaxWaveLength
            // 
            resources.ApplyResources(m_Label3DMaxWaveLength, "m_Label3DMaxWaveLength");
            m_Label3DMaxWaveLength.Name = "m_Label3DMaxWaveLength";
            // 
            // m_LabelRiseTime
            // 
            resources.ApplyResources(this.m_LabelRiseTime, "m_LabelRiseTime");
            this.m_LabelRiseTime.Name = "m_LabelRiseTime";
            // 
            // m_Label3DMinWaveLength
            // 
            resources.ApplyResources(this.m_Label3DMinWaveLength, "m_Label3DMinWaveLength");
            this.m_Label3DMinWaveLength.Name = "m_Label3DMinWaveLength";
            // 
            // m_Label3DBunchwidth
            // 
            resources.ApplyResources(this.m_Label3DBunchwidth, "m_Label3DBunchwidth");
            this.m_Label3DBunchwidth.Name = "m_Label3DBunchwidth";
            // 
            // m_TextBox3DMinWaveLength
            // 
            resources.ApplyResources(this.m_TextBox3DMinWaveLength, "m_TextBox3DMinWaveLength");
            this.m_TextBox3DMinWaveLength.Name = "m_TextBox3DMinWaveLength";
            // 
            // m_TextBox3DMaxWaveLength
            // 
            resources.ApplyResources(this.m_TextBox3DMaxWaveLength, "m_TextBox3DMaxWaveLength");
            this.m_TextBox3DMaxWaveLength.Name = "m_TextBox3DMaxWaveLength";
            // 
            // m_Range3DBunchwidth
            // 
            resources.ApplyResources(this.m_Range3DBunchwidth, "m_Range3DBunchwidth");
            this.m_Range3DBunchwidth.Name = "m_Range3DBunchwidth";
            // 
            // m_Range3DMinWaveLength
            // 
            resources.ApplyResources(this.m_Range3DMinWaveLength, "m_Range3DMinWaveLength");
            this.m_Range3DMinWaveLength.Name = "m_Range3DMinWaveLength";
            // 
            // m_Range3DMaxWaveLength
            // 
            resources.ApplyResources(this.m_Range3DMaxWaveLength, "m_Range3DMaxWaveLength");
            this.m_Range3DMaxWaveLength.Name = "m_Range3DMaxWaveLength";
            // 
            // m_RangeLabelRiseTime
            // 
            resources.ApplyResources(this.m_RangeLabelRiseTime, "m_RangeLabelRiseTime");
            this.m_RangeLabelRiseTime.Name = "m_RangeLabelRiseTime";
            this.m_RangeLabelRiseTime.SymbolPath = "Rise_Time";
            // 
            // m_RangeLabelDCR
            // 
            resources.ApplyResources(this.m_RangeLabelDCR, "m_RangeLabelDCR");
            this.m_RangeLabelDCR.Name = "m_RangeLabelDCR";
            this.m_RangeLabelDCR.SymbolPath = "Data_Collection_Rate";
            // 
            // m_PropertyStepComboBoxDCR
            // 
            resources.ApplyResources(this.m_PropertyStepComboBoxDCR, "m_PropertyStepComboBoxDCR");
            this.m_PropertyStepComboBoxDCR.DropDownHeight = 120;
            this.m_PropertyStepComboBoxDCR.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_PropertyStepComboBoxDCR.DropDownWidth = 70;
            this.m_PropertyStepComboBoxDCR.FormattingEnabled = true;
            this.m_PropertyStepComboBoxDCR.Name = "m_PropertyStepComboBoxDCR";
            this.m_PropertyStepComboBoxDCR.SymbolPath = "Data_Collection_Rate";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.m_PropertyStepComboBoxRiseTime);
            this.panel1.Controls.Add(this.groupBox2);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.m_LabelRiseTime);
            this.panel1.Controls.Add(this.m_RangeLabelRiseTime);
            this.panel1.Name = "panel1";
            // 
            // m_PropertyStepComboBoxRiseTime
            // 
            resources.ApplyResources(this.m_PropertyStepComboBoxRiseTime, "m_PropertyStepComboBoxRiseTime");
            this.m_PropertyStepComboBoxRiseTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_PropertyStepComboBoxRiseTime.DropDownWidth = 70;
            this.m_PropertyStepComboBoxRiseTime.FormattingEnabled = true;
            this.m_PropertyStepComboBoxRiseTime.Name = "m_PropertyStepComboBoxRiseTime";
            this.m_PropertyStepComboBoxRiseTime.SymbolPath = "Rise_Time";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(m_LabelDCR);
            this.groupBox2.Controls.Add(this.m_PropertyStepComboBoxDCR);
            this.groupBox2.Controls.Add(this.m_RangeLabelDCR);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.m_PropertyStepComboBoxBunchWidth);
            this.groupBox1.Controls.Add(this.m_PropertyStepComboBoxDCR3D);
            this.groupBox1.Controls.Add(this.m_Range3DDCR);
            this.groupBox1.Controls.Add(this.m_LabelDCR3D);
            this.groupBox1.Controls.Add(this.m_Range3DMinWaveLength);
            this.groupBox1.Controls.Add(this.m_Label3DBunchwidth);
            this.groupBox1.Controls.Add(this.m_Range3DBunchwidth);
            this.groupBox1.Controls.Add(m_Label3DMaxWaveLength);
            this.groupBox1.Controls.Add(this.m_TextBox3DMaxWaveLength);
            this.groupBox1.Controls.Add(this.m_Label3DMinWaveLength);
            this.groupBox1.Controls.Add(this.m_TextBox3DMinWaveLength);
            this.groupBox1.Controls.Add(this.m_Range3DMaxWaveLength);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // m_PropertyStepComboBoxBunchWidth
            // 
            resources.ApplyResources(this.m_PropertyStepComboBoxBunchWidth, "m_PropertyStepComboBoxBunchWidth");
            this.m_PropertyStepComboBoxBunchWidth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_PropertyStepComboBoxBunchWidth.DropDownWidth = 70;
            this.m_PropertyStepComboBoxBunchWidth.FormattingEnabled = true;
            this.m_PropertyStepComboBoxBunchWidth.Name = "m_PropertyStepComboBoxBunchWidth";
            this.m_PropertyStepComboBoxBunchWidth.SymbolPath = "Data_Collection_Rate";
            // 
            // m_PropertyStepComboBoxDCR3D
            // 
            resources.ApplyResources(this.m_PropertyStepComboBoxDCR3D, "m_PropertyStepComboBoxDCR3D");
            this.m_PropertyStepComboBoxDCR3D.DropDownHeight = 120;
            this.m_PropertyStepComboBoxDCR3D.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_PropertyStepComboBoxDCR3D.DropDownWidth = 70;
            this.m_PropertyStepComboBoxDCR3D.FormattingEnabled = true;
            this.m_PropertyStepComboBoxDCR3D.Name = "m_PropertyStepComboBoxDCR3D";
            this.m_PropertyStepComboBoxDCR3D.SymbolPath = "";
            // 
            // m_Range3DDCR
            // 
            resources.ApplyResources(this.m_Range3DDCR, "m_Range3DDCR");
            this.m_Range3DDCR.Name = "m_Range3DDCR";
            // 
            // m_LabelDCR3D
            // 
            resources.ApplyResources(this.m_LabelDCR3D, "m_LabelDCR3D");
            this.m_LabelDCR3D.Name = "m_LabelDCR3D";
            // 
            // m_CheckBoxEditAcquisitionTimes
            // 
            resources.ApplyResources(this.m_CheckBoxEditAcquisitionTimes, "m_CheckBoxEditAcquisitionTimes");
            this.m_CheckBoxEditAcquisitionTimes.Name = "m_CheckBoxEditAcquisitionTimes";
            this.m_CheckBoxEditAcquisitionTimes.UseVisualStyleBackColor = true;
            // 
            // m_ChannelsGrid
            // 
            this.m_ChannelsGrid.AcquisitionOnEnabled = true;
            this.m_ChannelsGrid.AcquisitionTimesVisible = true;
            resources.ApplyResources(this.m_ChannelsGrid, "m_ChannelsGrid");
            this.m_ChannelsGrid.MinimumSize = new System.Drawing.Size(200, 100);
            this.m_ChannelsGrid.Name = "m_ChannelsGrid";
            // 
            // DetectorChannelsPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_ChannelsGrid);
            this.Controls.Add(this.panel1);
            this.Controls.Add(m_LabelStartSettings);
            this.Controls.Add(this.m_CheckBoxEditAcquisitionTimes);
            this.Name = "DetectorChannelsPage";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Child symbol name looked up under the page component's symbol when SetAutoZero builds
        /// the command step.
        /// </summary>
        private const string m_CommandAutoZero = "Autozero";

    }
}
