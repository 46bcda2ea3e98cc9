using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.DDK.V2.SharedComponents.AdvancedControls;
using Mivotor.Chromeleon.DDK.V2.SharedComponents.AdvancedControls.Frame;
using Mivotor.Chromeleon.DDK.V2.SharedComponents.AdvancedControls.Helper;
using Mivotor.Chromeleon.DDK.V2.SharedComponents.AdvancedControls.Layout;
using Mivotor.Chromeleon.DDK.V2.SharedComponents.PlausibilityCheck;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.HelpManager;
using Mivotor.DDK.V2.VVWD.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.VVWD.EditorPlugIn
{
    public partial class ScanPage : UserControl, IInitPage
    {
        private PlugIn m_PlugIn;
        private IPage m_Page;
        private IEditMethod m_EditMethod;
        private readonly IDetector m_Detector;
        private LegalValuesPropertyControl m_ControlScanSpeed;
        private CheckBox m_ScanBaselineCommandControl;
        private UncontrolledEditControlScanStartTime m_ControlRetentionTimeScan;
        private SimpleNumericPropertyControl m_ControlScanStartWavelength;
        private SimpleNumericPropertyControl m_ControlScanEndWavelength;
        private bool m_SuspendApplyCheckedChanged;
        private MinMaxController m_StartEndScanWavelengthController;

        /// <summary>
        /// This constructor is for the WYSIWYG editor of Visual Studio 2010.
        /// </summary>
        public ScanPage()
        {
            InitializeComponent();
            CreateControls();
        }

        /// <summary>
        /// Creater for the ScanPage
        /// Used to initialize the page with all equipment.
        /// </summary>
        /// <param name="detector"></param>
        public ScanPage(IDetector detector)
        {
            // Must be assigned before CreateControls, because the property controls are bound to
            // m_Detector.Symbol when they are created.
            m_Detector = detector;
            InitializeComponent();
            CreateControls();
        }

        /// <summary>
        /// Call only on an instance built with the detector constructor. Page, edit method and
        /// handlers must be in place before InitScanControls and the min/max controller use them.
        /// </summary>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Page = page;
            ((IPageHelpSupport)page).TopicId = Topic.VVWD_ScanSettings;
            m_EditMethod = editMethod;
            m_ErrorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;

            if (editMethod.Mode == EditMode.Standard)
                m_Detector.SelectedChanged += OnDetectorSelectedChanged;

            if (m_Detector == null)
            {
                throw new InvalidOperationException("page has no detector specified. Please use the constructor that takes a detector object");
            }

            m_Page.Component.PageEnterEvent += ComponentPageEnterEvent;
            m_Page.Component.PageValidationEvent += ComponentPageValidationEvent;

            // Init Scan controls, which need detector and edit to connect to script language
            InitScanControls();
            if (m_EditMethod.Mode == EditMode.Standard)
                m_Detector.SelectedChanged += OnDetectorSelectedChanged;
            UpdatePageVisible();

            // With a minimum span of 1, equal or inverted ranges such as 250 to 250 or 300 to 250
            // get the inverted-or-equal error text.
            m_StartEndScanWavelengthController = new MinMaxController(
                           m_Page.Component,
                           m_Detector.Symbol,
                           m_ControlScanStartWavelength.Controller,
                           m_ControlScanEndWavelength.Controller)
            {
                MinimumValueSpan = 1,
                LimitConstraintErrorMessage = Resources.Err_ScanRange_inverted_or_equal
            };
        }

        /// <summary>
        /// Initialize all controls on this page, which depend on detector and/or edit method
        /// </summary>
        private void InitScanControls()
        {
            // Needs m_Page and m_EditMethod already set, since the control binds to the script
            // through them.
            m_ControlRetentionTimeScan.Init(m_Detector, m_EditMethod, m_Page);
        }

        /// <summary>
        /// Create all instances of controls for this page.
        /// This method is used within constructors!
        /// </summary>
        private void CreateControls()
        {
            // Scan Start Retention time
            m_ControlRetentionTimeScan = CreateUncontrolledEditControlScanStartRetentionTime(
                Resources.LabelTextScanStartRetentionTime, 0, 20, Resources.HelpTextScanStartRetentionTime);

            // The 0 to 20 limits are only a starting range; AlignRetentionTimeRange replaces the
            // upper limit on page enter.
            m_FlowLayoutPanelScanSettings.Controls.Add(m_ControlRetentionTimeScan);

            // CheckBox m_ScanBaselineCommandControl
            m_ScanBaselineCommandControl = new CheckBox();
            m_ScanBaselineCommandControl.AutoSize = true;
            m_ScanBaselineCommandControl.Text = Resources.LabelTextAdditionalBaselineScan;
            m_ScanBaselineCommandControl.CheckStateChanged += ScanBaselineCommandControlOnCheckStateChanged;
            m_FlowLayoutPanelScanSettings.Controls.Add(m_ScanBaselineCommandControl);

            // ScanSpeed
            m_ControlScanSpeed = AdvancedControlFactory.CreateLegalValuesPropertyControl(
                                                m_Detector.Symbol,
                                                "ScanSpeed",
                                                Resources.LabelTextScanSpeed);
            m_FlowLayoutPanelScanSettings.Controls.Add(m_ControlScanSpeed);

            // ScanStartWavelength
            m_ControlScanStartWavelength = AdvancedControlFactory.CreateSimpleNumericPropertyControl(
                                                m_Detector.Symbol,
                                                "ScanStartWavelength",
                                                Resources.LabelTextScanStartWavelength);
            m_FlowLayoutPanelScanSettings.Controls.Add(m_ControlScanStartWavelength);

            // ScanEndWavelength
            m_ControlScanEndWavelength = AdvancedControlFactory.CreateSimpleNumericPropertyControl(
                                                m_Detector.Symbol,
                                                "ScanEndWavelength",
                                                Resources.LabelTextScanEndWavelength);
            m_FlowLayoutPanelScanSettings.Controls.Add(m_ControlScanEndWavelength);

            // Runs after every control has been added, so all labels on the panel are aligned
            // against each other.
            var layoutManager = new AdvancedControlsLayoutManager();
            layoutManager.AlignControlsAccordingToLabels(m_FlowLayoutPanelScanSettings);
        }

        /// <summary>
        /// Realign RetentionTimeScan only, if time is changed elsewhere
        /// </summary>
        private void AlignRetentionTimeRange()
        {
            // If there is no acquisition stage, the range stays at the 0 to 20 set in
            // CreateControls. With a 15 minute acquisition stage it becomes 0 to 15.
            IStage s = m_EditMethod.Stages.GetStage(SeparationMethodStage.Acquisition);
            if (s != null)
                m_ControlRetentionTimeScan.AdaptRange(0, ((IStage)s).Time.Minutes);
        }

        /// <summary>
        /// Helper function which avoids the compiler to freak out on the page constructor with first time installed
        /// Chromeleon Version.
        /// </summary>
        private UncontrolledEditControlScanStartTime CreateUncontrolledEditControlScanStartRetentionTime(
            string label, int lowerLimit, int upperLimit, string helpText)
        {
            try
            {
                return new UncontrolledEditControlScanStartTime(
                    label,
                    lowerLimit,
                    upperLimit,
                    helpText);
            }
            catch (ArgumentException) { return null; }
        }

        /// <summary>
        /// Sets the visible property of the page to that of the
        /// detector item (selected)
        /// </summary>
        private void UpdatePageVisible()
        {
            // Visibility follows Selected once, at init. Later selection changes only toggle
            // Enabled in OnDetectorSelectedChanged.
            m_Page.Visible = m_Detector.Selected;
        }

        internal void Init(PlugIn plugin)
        {
            m_PlugIn = plugin;
        }

        private void OnDetectorSelectedChanged(object sender, EventArgs e)
        {
            m_Page.Enabled = m_Detector.Selected;
        }

        /// <summary>
        /// Helper function to reset all errors attached to this page.
        /// </summary>
        private void ResetErrors()
        {
            m_ErrorProvider.Clear();
        }

        /// <summary>
        /// Helper function which does a common validation check by looking for any error which got associated with ErrorProvider.
        /// It performs a fail of this validation.
        /// </summary>
        /// <param name="control"></param>
        /// <param name="e"></param>
        [ContractVerification(true)]
        private bool ValidateControl(Control control, PageValidationArgs e)
        {
            // Errors are set on the ErrorProvider elsewhere. This only turns an existing error
            // text into a failed validation.
            string errorText = m_ErrorProvider.GetError(control);
            if (!string.IsNullOrEmpty(errorText))
            {
                e.Fail(errorText);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Helper function which checks for the kind of control given and uses the EditorComponents
        /// directly to enable/disable the controls.
        /// 
        /// This is necessary cause otherwisem if you only use the Enabled property of the control
        /// wide mit a CheckBox, but by disable an activating via EditorComponent, things go
        /// randomly wrong.
        /// </summary>
        /// <param name="control"></param>
        /// <param name="enable"></param>
        private void EnableControlsEditorComponent(Control control, bool enable)
        {
            // The checks are not exclusive, so a control matching several of these types runs each
            // matching block.
            if (control is ControlledPropertyControl)
            {
                ControlledPropertyControl lvpc = control as ControlledPropertyControl;
                lvpc.EditorComponent.SetEnabled(enable, true);
                lvpc.Enabled = enable;
            }
            if (control is LegalValuesPropertyControl)
            {
                LegalValuesPropertyControl lvpc = control as LegalValuesPropertyControl;
                lvpc.EditorComponent.SetEnabled(enable, true);
                lvpc.Enabled = enable;
            }
            if (control is SimpleNumericPropertyControl)
            {
                SimpleNumericPropertyControl snpc = control as SimpleNumericPropertyControl;
                snpc.EditorComponent.SetEnabled(enable, true);
                snpc.Enabled = enable;
            }
        }

        /// <summary>
        /// Activate or Deactivate the whole scan settings page.
        /// This will trigger the change of all values, including all controls and their corrensponding
        /// script elements.
        /// </summary>
        /// <param name="enable"></param>
        internal void ActivateDeactivatePage(bool enable)
        {
            EnableControlsEditorComponent(m_ControlScanSpeed, enable);
            EnableControlsEditorComponent(m_ControlScanStartWavelength, enable);
            EnableControlsEditorComponent(m_ControlScanEndWavelength, enable);

            if (enable)
            {
                // Init controls with proper value from script
                m_ControlRetentionTimeScan.LoadValueFromScript();
                // The box is only ever set here, never cleared. Clearing happens in the deactivate
                // branch.
                if (HasScanBaseline())
                {
                    m_ScanBaselineCommandControl.CheckState = CheckState.Checked;
                }
            }
            else
            {
                // Deactivation order: clear errors, drop the time step, uncheck the box, then
                // remove the baseline steps. The explicit removal also covers the case where the
                // check-state handler is suspended during page enter.
                ResetErrors();
                // Remove time step
                m_ControlRetentionTimeScan.RemoveTimeStep();
                // Remove Scan Baseline stuff
                m_ScanBaselineCommandControl.CheckState = CheckState.Unchecked;
                ScriptRemoveScanBaseline(m_Detector, m_EditMethod);
                EnableControlsEditorComponent(m_ScanBaselineCommandControl, false);
            }
            // Disabling the panel also disables the baseline check box and the retention time
            // control, which are not passed to EnableControlsEditorComponent above.
            m_FlowLayoutPanelScanSettings.Enabled = enable;
        }

        /// <summary>
        /// Helper Function which removes all the ScanBaseline Script.
        /// It far could do more, but so far it just searches for all script steps with "ScanBaseline"
        /// in it and removes them.
        /// </summary>
        internal void ScriptRemoveScanBaseline(IDetector detector, IEditMethod editMethod)
        {
            // The list is built completely before anything is removed, so the stage's step
            // collections are not changed while they are being walked. Steps already marked
            // removed are skipped.
            foreach (ISymbolStep step in ScriptGetAllSymbolStepsToRemoveForScanBaseline())
            {
                if (!step.Removed)
                    step.Remove();
            }
        }

        /// <summary>
        /// Helper function to find out if there is a script step in use which contains "ScanBaseline"
        /// </summary>
        /// <returns></returns>
        internal bool HasScanBaseline()
        {
            // Only used for init controls
            
            const SeparationMethodStage StageAutoZeroStage = (SeparationMethodStage)(-10000);
            // Validate, if there ScanBaseline is still used by polar symbol stuff
            ISymbol symbol = m_Detector.Symbol.Child("ScanBaseline");
            // Only the presence of a ScanBaseline step in this stage counts. Its companion Wait
            // step is not checked.
            List<ISymbolStep> steps = null;
            steps = Utils.ScriptGetAllSymbolSteps(
                m_EditMethod,
                symbol.Path,
                StageAutoZeroStage);

            if (steps != null && steps.Count > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Helper Function which returns a list of symbolsteps which need to be removed cause there linked with ScanBaseline.
        /// This is special work, cauae the normal ScanBaseline removal of a Symbol deosn't work any more cause it is
        /// recently used by polar filter thing too.
        /// </summary>
        /// <returns></returns>
        [ContractVerification(true)]
        internal List<ISymbolStep> ScriptGetAllSymbolStepsToRemoveForScanBaseline()
        {
            // Set only directly after a ScanBaseline step and cleared after every other step. It
            // is not reset between time steps, so a pair split across two time steps is still
            // matched.
            bool previousStepWasWait = false;
            const SeparationMethodStage StageAutoZeroStage = (SeparationMethodStage)(-10000);
            List<ISymbolStep> stepsToRemove = new List<ISymbolStep>();
            ISymbol symbolReady = m_Page.Component.Symbol.Child("Ready");
            ISymbol symbolWait = m_EditMethod.SymbolTable.Child("Wait");
            ISymbol symbolScanBaseline = m_Detector.Symbol.Child("ScanBaseline");
            IStage s = m_EditMethod.Stages.GetStage(StageAutoZeroStage);
            if (s != null)
            {
                foreach (ITimeStep timeStep in ((IStage)s).TimeSteps)
                {
                    foreach (ISymbolStep step in ((ITimeStep)timeStep).SymbolSteps)
                    {
                        // A Wait step is collected only when it comes right after a ScanBaseline
                        // step and its first parameter is bound to the Ready symbol path. This
                        // matches the pair ScriptAddScanBaseline appends and leaves other Wait
                        // steps in place.
                        if (step.Symbol == symbolWait && previousStepWasWait)
                        {
                            ICommandStep cs = step as ICommandStep;
                            if (!string.IsNullOrEmpty(cs.Parameters[0].BindingValue) && cs.Parameters[0].BindingValue == symbolReady.Path)
                            {
                                stepsToRemove.Add(step);
                            }
                        }
                        // Cleared for every step, so only the step immediately after ScanBaseline
                        // is ever considered.
                        previousStepWasWait = false;
                        if (step.Symbol == symbolScanBaseline)
                        {
                            stepsToRemove.Add(step);
                            previousStepWasWait = true;
                        }
                    }
                }
            }

            return stepsToRemove;
        }

        /// <summary>
        /// Helper Function to create proper scriptsteps to add ScanBaseline at the autozero position.
        /// </summary>
        private void ScriptAddScanBaseline()
        {
            const SeparationMethodStage StageAutoZeroStage = (SeparationMethodStage)(-10000);
            IStage s = ((IEditMethod)m_EditMethod).Stages.GetStage(StageAutoZeroStage, true);
            ISymbol symbolScanBaseline = m_Page.Component.Symbol.Child("ScanBaseline");
            ISymbol symbolWait = m_EditMethod.SymbolTable.Child("Wait");
            // The ScanBaseline step is appended before the Wait step in the same first time step.
            // ScriptGetAllSymbolStepsToRemoveForScanBaseline relies on this adjacency to find the
            // Wait again.
            ICommandStep stepScanBaseline = m_EditMethod.CreateStep(symbolScanBaseline, m_Page.Component) as ICommandStep;
            ICommandStep stepWait = m_EditMethod.CreateStep(symbolWait, m_Page.Component) as ICommandStep;
            string readydevicepath = m_Page.Component.Symbol.Child("Ready").Path;
            // The Wait step is bound to the page component's Ready symbol path, the same path the
            // removal code compares against.
            stepWait.Parameters[0].ValueExpression.Parse(readydevicepath, ExpressionParseOptions.None);
            ((IStage)s).TimeSteps[0].SymbolSteps.Add(stepScanBaseline);
            ((IStage)s).TimeSteps[0].SymbolSteps.Add(stepWait);
        }

        /// <summary>
        /// Validation entry function for the page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [ContractVerification(true)]
        private void ComponentPageValidationEvent(object sender, PageValidationArgs e)
        {
            // The order decides which message the user sees. Only the first failing control is
            // reported.
            if (!ValidateControl(m_CheckBoxActivateScan, e))
                return;
            if (!ValidateControl(m_ControlRetentionTimeScan, e))
                return;
            if (!ValidateControl(m_ControlScanStartWavelength, e))
                return;
            if (!ValidateControl(m_ControlScanEndWavelength, e))
                return;
            if (!ValidateControl(m_ControlScanSpeed, e))
                return;
            ValidateControl(m_ScanBaselineCommandControl, e);
        }

        /// <summary>
        /// Entry function of the page. Here all valid values in the Scriptlanguage are transfered to the
        /// controls.
        /// </summary>
        private void ComponentPageEnterEvent(object sender, PageEnterArgs e)
        {
            ResetErrors();
            bool isScanActive = Utils.ScriptHasScanParameters(m_Detector, m_EditMethod);
            // The check box and the controls are reloaded from the script only in Editing mode.
            if (m_EditMethod.Mode != EditMode.Standard && m_EditMethod.Mode == EditMode.Editing)
            {
                // Initialize the check box which shows whether the Scan page is active or not
                this.SuspendLayout();
                // Suppresses both check box handlers while state is set from the script. Otherwise
                // loading would add baseline steps again or force the scan speed to Fast.
                m_SuspendApplyCheckedChanged = true;

                if (isScanActive)
                    m_CheckBoxActivateScan.CheckState = CheckState.Checked;
                else
                    m_CheckBoxActivateScan.CheckState = CheckState.Unchecked;

                AlignRetentionTimeRange();
                m_ControlRetentionTimeScan.LoadValueFromScript();
                // Runs while still suppressed, so checking the baseline box here does not append a
                // second ScanBaseline and Wait pair.
                ActivateDeactivatePage(m_CheckBoxActivateScan.CheckState == CheckState.Checked);

                m_SuspendApplyCheckedChanged = false;
                this.ResumeLayout();
            }

            //WORKAROUND for a bug in PaceSetter 4.4-SPK2:
            // If we directly change the value inside the contoller
            // (e.g. by insert new value in ControlScanEndWavelength), the
            // other controller is not re-evalated. 
            // Caused by changing value escpecially the order of min and max controllers of PaceSetter.
            m_StartEndScanWavelengthController.MinimumValueSpan = 0.9;

            // The value is changed and then restored, so the effective span stays 1.
            m_StartEndScanWavelengthController.MinimumValueSpan = 1;
        }

        /// <summary>
        /// User wants to add or remove the ScanBaseline at the autozero peak.
        /// So here we need to take care about proper actions out there.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScanBaselineCommandControlOnCheckStateChanged(object sender, EventArgs e)
        {
            CheckBox obj = sender as CheckBox;
            if (obj == null)
                return;
            if (m_SuspendApplyCheckedChanged)
                return;
            this.SuspendLayout();
            // Each check appends a new ScanBaseline and Wait pair. Each uncheck removes every pair
            // found in the stage.
            if (obj.Checked)
                ScriptAddScanBaseline();
            else
                ScriptRemoveScanBaseline(m_Detector, m_EditMethod);
            this.ResumeLayout();
        }

        /// <summary>
        /// Activate the page by clicking on the check box.
        /// This will activate the whole page and its content including the script language
        /// settings for the scan page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_CheckBoxActivateScan_CheckedChanged(object sender, EventArgs e)
        {
            // Checked against the flag first, so page-enter loading does not reset the scan speed.
            if (m_SuspendApplyCheckedChanged)
                return;
            CheckBox b = sender as CheckBox;
            if (b == null)
                return;
            this.SuspendLayout();
            ActivateDeactivatePage(b.Checked);

            // set "fast" scan for all scans
            int idxOfFastEntry = m_ControlScanSpeed.PropertyValueComboBox.Items.IndexOf("Fast");
            m_ControlScanSpeed.PropertyValueComboBox.SelectedIndex = idxOfFastEntry;
            this.ResumeLayout();
        }
    }
}
