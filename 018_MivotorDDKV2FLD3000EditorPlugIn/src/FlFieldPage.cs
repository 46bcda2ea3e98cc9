using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client.AccessorDescriptors;
using Mivotor.Chromeleon.DDK.V2.SharedComponents;
using Mivotor.Chromeleon.DDK.V2.SharedComponents.AdvancedControls;

namespace Mivotor.DDK.V2.FLD3000.EditorPlugIn
{
    public partial class FlFieldPage : UserControl, IInitPage
    {
        private readonly IDevice m_FlField;
        private readonly IDevice m_MainDevice;

        private IEditorComponent m_EditorComp;
        private IPage m_Page;

        private IEditMethod m_EditMethod;

        bool m_InternalTrigger;
        bool m_PageEnterHasCalledBefore;

        double[] m_ResponseTimeValues;

        string m_CurrentAcqMode;
        int? m_CurrentScanSpeed;
        double? m_ScanFilterWheelWavelength;

        SimpleNumericPropertyControl m_StartExcitationWlControl;
        SimpleNumericPropertyControl m_EndExcitationWlControl;
        SimpleNumericPropertyControl m_StartEmissionWlControl;
        SimpleNumericPropertyControl m_EndEmissionWlControl;
        SimpleNumericPropertyControl m_ScanOffsetWlControl;
        RestrictedLegalValuesPropertyControl m_ScanPmtControl;
        LegalValuesPropertyControl m_AcqModeControl;
        IEnumerable<IDiscreteValue<double>> m_RestrictedSetOfPmtModes;
        IEnumerable<IDiscreteValue<double>> m_FullSetOfPmtModes;

        private const string Excitation = "Excitation";
        private const string Emission = "Emission";
        private const string Synchronous = "Synchronous";

        private IChannelEditor m_3DChannelEditor;
        private readonly PlugIn m_PlugIn;

        private AdvancedControlsLayoutManager m_LayoutManager;

        public FlFieldPage(IDevice device, PlugIn plugIn )
        {
            // The device is required. m_MainDevice is taken from its parent and is used by every
            // control created below.
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }
            m_FlField = device;
            m_MainDevice = FlField.Parent as IDevice;

            InitializeComponent();
            // The warning provider uses its own 16×16 icon so that warnings look different from
            // errors on the same label.
            m_WarningProvider.Icon = new Icon(Properties.Resources.Exclamation, 16, 16);

            m_PlugIn = plugIn;

            m_WarningPictureBox.Image = Properties.Resources.Warning_16x16;
            // The picture is hidden until ClearCalculatedValuesAndDisplayWarning shows it.
            // ResetErrorsAndWarnings hides it again.
            m_WarningPictureBox.Visible = false;
      
            // The controls are created before Initialize is called, so the page and editor
            // component are not available yet. Setting m_Page and m_EditorComp is left to
            // Initialize.
            CreateControls();
        }

        public IDevice FlField => m_FlField;

        #region IInitPage Members

        /// <summary>
        /// Initializes the page.
        /// </summary>
        /// <param name="page">The editors page.</param>
        /// <param name="editMethod">The edited method.</param>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Page = page;

            m_Page.Component.PageEnterEvent += PageEnterEvent;
            m_Page.Component.PageLeaveEvent += PageLeaveEvent;
            m_Page.Component.PageValidationEvent += PageValidationEvent;
            m_EditorComp = page.Component;
            m_EditMethod = editMethod;
            // Stays true until the first PageEnterEvent, so no signal type reset happens while the
            // method is still loading.
            m_InternalTrigger = true;
            m_PageEnterHasCalledBefore = false;

            m_LayoutManager = new AdvancedControlsLayoutManager();

            (m_Page as IPageHelpSupport).TopicId = Chromeleon.Help.HelpTopicId.FlourescenceDetector_3D;
            if (m_FlField != null)
            {
                var pmtSymbol = m_MainDevice.Child("ScanPMT") as INumericProperty;
                if (pmtSymbol != null)
                {
                    // This control is built here, not in CreateControls, because it takes the
                    // editor component, and that is only known from Initialize onward. Because it
                    // is added to the flow panel after the controls created in the constructor, it
                    // appears last.
                    m_ScanPmtControl = new RestrictedLegalValuesPropertyControl(pmtSymbol, Properties.Resources.Label_ScanPmt, m_EditorComp);
                    m_ScanPmtControl.AttachToSelectedValueChanged(OnScanPmtChanged);
                    m_FlowPanelFlFieldProps.Controls.Add(m_ScanPmtControl);
                    // Excitation and synchronous modes offer every PMT value except "Both".
                    // Emission mode offers all named values, including "Both". Unnamed discrete
                    // values are dropped from both sets.
                    m_RestrictedSetOfPmtModes = pmtSymbol.DataType.DiscreteValues.Where(range => range.Name != "Both");
                    m_FullSetOfPmtModes = pmtSymbol.DataType.DiscreteValues.Where(range => !String.IsNullOrEmpty(range.Name));
                }

                m_3DChannelEditor = page.Component.SystemComponent.DataAcquisition.CreateChannelDescription(m_FlField).CreateChannelEditor(page.Component);
                m_3DChannelEditor.ActivatedChanged += ChannelEditorActivatedChanged;
            }
            else
                m_3DChannelEditor = null;

            // In setup mode the page starts disabled. Later activation of the channel editor
            // enables it through ChannelEditorActivatedChanged.
            if (editMethod.Mode == EditMode.Setup)
            {
                    m_Page.Enabled = false;
            }

            m_CurrentAcqMode = String.Empty;
        }

        void PageLeaveEvent(object sender, PageLeaveArgs e)
        {
            m_InternalTrigger = true;
        }

        void PageEnterEvent(object sender, PageEnterArgs e)
        {
            m_InternalTrigger = false;
            ConnectToSymbolValueChangedEvent();

            // show defaults during component creation
            if (m_EditorComp.EditMethod.Mode == EditMode.Setup && !m_PageEnterHasCalledBefore)
            {
                
                m_PageEnterHasCalledBefore = true;
                SetSignalTypeToStandard();
                // default for response time is 0s
                var responseTimeSymbol = propComboResponseTime.Controller.SymbolValue as INumericSymbolValue;
                if (responseTimeSymbol != null)
                    responseTimeSymbol.Value = 0;
            }

            // Labels are realigned after each entry, and after each mode change, because the set
            // of enabled controls may have changed.
            m_LayoutManager.AlignControlsAccordingToLabels(m_TableLayoutPanel);

            DetermineAndExecuteChecks();
        }

        void PageValidationEvent(object sender, PageValidationArgs e)
        {
            DetermineAndExecuteChecks();

            // create the commands of the device
            if (m_PlugIn != null && m_Page.Component.EditMethod.Mode == EditMode.EditMethod)
            {
                m_PlugIn.CreateCommands(m_Page);
            }
        }


        /// <summary>
        /// Will determine the right checks to perform for the currently selected <see cref="m_CurrentAcqMode"/>
        /// </summary>
        void DetermineAndExecuteChecks()
        {
            // Only one of these comparisons can match. If no mode is selected yet, nothing is
            // checked and the page state is left unchanged.
            if (m_CurrentAcqMode == Emission)
            {
                DoEmissionModeChecks();
            }
            if (m_CurrentAcqMode == Synchronous)
            {
                DoSynchronousModeChecks();
            }
            if (m_CurrentAcqMode == Excitation)
            {
                DoExcitaionModeChecks();
            }
        }

        /// <summary>
        /// Needs to be called upon Acquisition mode change in order to gather which fields need to be set into enable state.
        /// </summary>
        /// <param name="sender">the sending control</param>
        /// <param name="e">additional arguments(if required)</param>
        void OnAcqModeChanged(object sender, EventArgs e)
        {
            ComboBox comboAcqMode = sender as ComboBox;

            if (comboAcqMode == null || comboAcqMode.SelectedItem == null || m_Page == null)
                return;

            // The displayed item text is compared against the mode constants. Any other text,
            // including an empty string, runs no mode checks.
            m_CurrentAcqMode = comboAcqMode.SelectedItem.ToString();

            if (m_CurrentAcqMode == Excitation)
            {
                SetSignalTypeState(true);
                // The PMT control exists only if the device exposes "ScanPMT".
                if (m_ScanPmtControl != null)
                    m_ScanPmtControl.Update(m_RestrictedSetOfPmtModes);
                DoExcitaionModeChecks();
            }
            if (m_CurrentAcqMode == Emission)
            {
                SetSignalTypeState(false);
                if (m_ScanPmtControl != null)
                    m_ScanPmtControl.Update(m_FullSetOfPmtModes);
                DoEmissionModeChecks();
            }
            if (m_CurrentAcqMode == Synchronous)
            {
                SetSignalTypeState(true);
                if (m_ScanPmtControl != null)
                    m_ScanPmtControl.Update(m_RestrictedSetOfPmtModes);
                DoSynchronousModeChecks();
            }
            else if (String.IsNullOrEmpty(m_CurrentAcqMode))
            {
                // Reached when no mode is selected. Stale calculated values are cleared and the
                // warning is shown.
                ClearCalculatedValuesAndDisplayWarning();
            }

            m_LayoutManager.AlignControlsAccordingToLabels(m_TableLayoutPanel);
        }

        void OnScanPmtChanged(object sender, EventArgs e)
        {
            DetermineAndExecuteChecks();
        }

        void OnScanSpeedChanged(object sender, EventArgs e)
        {
            ComboBox comboScanSpeed = sender as ComboBox;
            // The value is reset before the guard, so a cleared selection stops duration
            // calculations until a speed is chosen again.
            m_CurrentScanSpeed = null;

            if (comboScanSpeed == null || comboScanSpeed.SelectedIndex < 0)
                return;

            // The combo index, not the displayed speed, is what CheckScanDuration receives as the
            // scan speed.
            m_CurrentScanSpeed = comboScanSpeed.SelectedIndex;

            DetermineAndExecuteChecks();
        }

        void OnFilterWheelWlChanged(object sender, EventArgs e)
        {
            ComboBox comboFilterWheelWl = sender as ComboBox;
            m_ScanFilterWheelWavelength = null;

            if (comboFilterWheelWl == null || comboFilterWheelWl.SelectedIndex < 0)
                return;

            m_ScanFilterWheelWavelength = comboFilterWheelWl.SelectedIndex;
            
            DetermineAndExecuteChecks();
        }

        /// <summary>
        /// This method lead to the real algorithm by following a strict order.
        /// </summary>
        void DoEmissionModeChecks()
        {
            // The checks run in a fixed order, and each failing check returns early. An early
            // return skips ResetErrorsAndWarnings, so any error or warning already on the page
            // stays as it was. The duration estimate is only refreshed once every limit check has
            // passed.
            if (m_StartEmissionWlControl != null && m_EndEmissionWlControl != null &&      // Test "Scan Range Limitations is limiting"
                    !ConditionChecker.CheckScanRange(m_StartEmissionWlControl.GetSymbolValue(), m_EndEmissionWlControl.GetSymbolValue()))
                return;

            // In emission mode the excitation wavelength stays at its start value while emission
            // is scanned. The Ex/Em difference is therefore tested against both the start and the
            // end emission wavelength.
            if (m_StartExcitationWlControl != null && m_StartEmissionWlControl != null &&            // Test "Difference EX/EM is limiting"
                    !ConditionChecker.CheckDifferenceExEmWavelength(m_StartExcitationWlControl.GetSymbolValue(), m_StartEmissionWlControl.GetSymbolValue(), extendedErrMsg: false))
                return;

            if (m_StartExcitationWlControl != null && m_EndEmissionWlControl != null &&            // Test "Difference EX/EM is limiting"
                    !ConditionChecker.CheckDifferenceExEmWavelength(m_StartExcitationWlControl.GetSymbolValue(), m_EndEmissionWlControl.GetSymbolValue(), extendedErrMsg: false))
                return;

            if (m_EndEmissionWlControl != null && m_ScanPmtControl != null &&              // Test "PMT Limitations is limiting"
                    !ConditionChecker.CheckScanPmtLimitations(m_EndEmissionWlControl.GetSymbolValue(), m_ScanPmtControl.GetSymbolValue()))
                return;

            if (m_ScanFilterWheelWavelength != null &&
            (m_StartEmissionWlControl != null) &&                                          // Test "Wavelength/Filter Range Limitations are limiting"
            !ConditionChecker.CheckScanFilterWheelLimitations(m_ScanFilterWheelWavelength, m_StartEmissionWlControl.GetSymbolValue()))
                return;

            // no errors: reset potential error or warning vibe
            ResetErrorsAndWarnings();

            if (m_StartEmissionWlControl != null && m_EndEmissionWlControl != null && m_CurrentScanSpeed != null) // Test "Number of Scans is too large" or "too small"
            {
                Int64 duration;
                string message;
                // GMEM mode empty difference
                bool result = ConditionChecker.CheckScanDuration(m_StartEmissionWlControl.GetSymbolValue(), null, m_EndEmissionWlControl.GetSymbolValue(),
                    m_ScanPmtControl != null ? m_ScanPmtControl.GetSymbolValue() : null,
                    m_CurrentScanSpeed.Value, ScanTimeCalculator.ScanModes.Gmem, Get3DAcquisitionTime(), out duration, out message);
                SetScanDurationErrorAndUpdateTextFields(result, duration, message);
            }
        }

        void DoExcitaionModeChecks()
        {
            if (m_StartExcitationWlControl != null && m_EndExcitationWlControl != null &&      // Test "Scan Range Limitations is limiting"
                    !ConditionChecker.CheckScanRange(m_StartExcitationWlControl.GetSymbolValue(), m_EndExcitationWlControl.GetSymbolValue()))
                return;

            // In excitation mode emission stays at its start value. The highest excitation
            // wavelength, the end value, is the one tested against it.
            if (m_EndExcitationWlControl != null && m_StartEmissionWlControl != null &&            // Test "Difference Ex/Em is limiting"
                    !ConditionChecker.CheckDifferenceExEmWavelength(m_EndExcitationWlControl.GetSymbolValue(), m_StartEmissionWlControl.GetSymbolValue(), extendedErrMsg: false))
                return;

            if (m_StartEmissionWlControl != null && m_ScanPmtControl != null &&              // Test "PMT Limitations is limiting"
                     (!ConditionChecker.CheckScanPmtLimitations(m_StartEmissionWlControl.GetSymbolValue(), m_ScanPmtControl.GetSymbolValue()) ))
                return;

            if (m_ScanFilterWheelWavelength != null &&
            (m_StartEmissionWlControl != null) &&                                          // Test "Wavelength/Filter Range Limitations are limiting"
            !ConditionChecker.CheckScanFilterWheelLimitations(m_ScanFilterWheelWavelength, m_StartEmissionWlControl.GetSymbolValue()))
                return;
            // no errors: reset potential error or warning vibe
            ResetErrorsAndWarnings();

            if (m_StartExcitationWlControl != null && m_EndExcitationWlControl != null && m_CurrentScanSpeed != null) // Test "Number of Scans is too large" or "too small"
            {
                Int64 duration;
                string message;
                // GMEM mode, and an unimportant wavelength
                bool result = ConditionChecker.CheckScanDuration(m_StartExcitationWlControl.GetSymbolValue(), null , m_EndExcitationWlControl.GetSymbolValue(),
                    m_ScanPmtControl != null ? m_ScanPmtControl.GetSymbolValue() : null,
                    m_CurrentScanSpeed.Value, ScanTimeCalculator.ScanModes.Gmex, Get3DAcquisitionTime(), out duration, out message);
                SetScanDurationErrorAndUpdateTextFields(result, duration, message);
            }
        }

        void DoSynchronousModeChecks()
        {
            if (m_StartExcitationWlControl != null && m_EndExcitationWlControl != null &&      // Test "Scan Range Limitations is limiting"
                    !ConditionChecker.CheckScanRange(m_StartExcitationWlControl.GetSymbolValue(), m_EndExcitationWlControl.GetSymbolValue()))
                return;

            if (m_StartExcitationWlControl != null && m_ScanPmtControl != null &&              // Test "both PMT Limitations is limiting"
                    !ConditionChecker.CheckScanPmtLimitations(m_StartExcitationWlControl.GetSymbolValue(), m_ScanPmtControl.GetSymbolValue()))
                return;

            // This three-argument overload checks the PMT using the end excitation wavelength
            // together with the synchronous offset.
            if (m_EndExcitationWlControl != null && m_ScanOffsetWlControl != null &&           // Test "both PMT Limitations is limiting"
                    m_ScanPmtControl != null &&
                    !ConditionChecker.CheckScanPmtLimitations(m_EndExcitationWlControl.GetSymbolValue(),
                        m_ScanOffsetWlControl.GetSymbolValue(), m_ScanPmtControl.GetSymbolValue()))
                return;

            if (m_ScanOffsetWlControl != null &&                                              // Test "ScanOffset Limitations is limiting"
                    !ConditionChecker.CheckScanOffset(m_ScanOffsetWlControl.GetSymbolValue()))
                return;

            // Arguably unnecessary check
            if (m_ScanFilterWheelWavelength != null &&
            (m_StartExcitationWlControl != null && m_ScanOffsetWlControl != null) &&            // Test "Wavelength/Filter Range Limitations are limiting"
                !ConditionChecker.CheckScanFilterWheelLimitations(m_ScanFilterWheelWavelength,
                    m_StartExcitationWlControl.GetSymbolValue(), m_ScanOffsetWlControl.GetSymbolValue()))
                return;

            // no errors: reset potential error or warning vibe
            ResetErrorsAndWarnings();

            // Unlike the other modes, the synchronous duration also needs the offset control.
            // Without it, the calculated labels keep their previous text.
            if (m_StartExcitationWlControl != null && m_EndExcitationWlControl != null && m_CurrentScanSpeed != null && m_ScanOffsetWlControl != null) // Test "Number of Scans is too large" or "too small"
            {
                Int64 duration;
                string message;
                // GMEM mode
                bool result = ConditionChecker.CheckScanDuration(m_StartExcitationWlControl.GetSymbolValue(), m_ScanOffsetWlControl.GetSymbolValue() , m_EndExcitationWlControl.GetSymbolValue(),
                    m_ScanPmtControl != null ? m_ScanPmtControl.GetSymbolValue() : null,
                    m_CurrentScanSpeed.Value, ScanTimeCalculator.ScanModes.Sync, Get3DAcquisitionTime(), out duration, out message);
                SetScanDurationErrorAndUpdateTextFields(result, duration, message);
            }
        }

        /// <summary>
        /// Resets the error and warning providers, so texts will be hidden. Also, remove pictureBox behind warning provider
        /// </summary>
        void ResetErrorsAndWarnings()
        {
            m_ErrorProvider.Clear();
            m_WarningPictureBox.Visible = false;
            m_WarningProvider.Clear();
        }

        /// <summary>
        /// Helper function to avoid further code duplication
        /// Will set scn duration warnings and error messages, depending on <paramref name="result"/>
        /// </summary>
        /// <param name="result">boolean result of scan duration checks</param>
        /// <param name="duration">(computed) scan duration</param>
        /// <param name="message">the message the check returns</param>
        void SetScanDurationErrorAndUpdateTextFields(bool result, Int64 duration, string message)
        {
            if (result == false)
            {
                m_ErrorProvider.SetError(laExpectedNumberOfScan, message);
            }
            else if (string.IsNullOrEmpty(message) == false)
            {
                m_WarningProvider.SetError(laExpectedNumberOfScan, message);
            }
            UpdateScanDurationAndNumberOfScansText(duration);
        }

        /// <summary>
        /// will compute the acquisition time in seconds
        /// </summary>
        /// <returns>acquisition time, or 0 in case of errors</returns>
        double Get3DAcquisitionTime()
        {
            if (m_3DChannelEditor != null)
            {
                try
                {
                    double? startAcquisition = m_3DChannelEditor.AcquisitionOffEditor.AcquisitionTimeValue.Value;
                    double? endAcquisition = m_3DChannelEditor.AcquisitionOnEditor.AcquisitionTimeValue.Value;
                    // The result is the acquisition-off time minus the acquisition-on time, times
                    // 60 to give seconds, so the editor values are taken as minutes. For example,
                    // on at 0.5 and off at 10.5 gives 600 s. If either value is null, the lifted
                    // arithmetic yields null and the method returns 0.
                    return ((startAcquisition - endAcquisition) * 60 ?? 0);
                }
                catch
                {
                    return 0;
                }
            }
            else
                return 0;
        }

        /// <summary>
        /// Updates the values of scan duration and number of scans (both: visible and temporary values)
        /// </summary>
        /// <param name="duration">(computed) scan duration</param>
        void UpdateScanDurationAndNumberOfScansText(Int64 duration)
        {
            // in ms and must be divided by 1000 to get seconds
            double scanDurationSeconds = duration / 1000.0;

            // display the calculated scan duration
            if (ComputeDcr(scanDurationSeconds) != null)
            {
                laCalculatedScanDuration.Text = ConvertToString("F2", Math.Round(scanDurationSeconds, 2)) + Properties.Resources.Label_Unit_Sec;
            }

            // display the expected number of scanDuration
            if (duration > 0)
            {
                // The quotient is rounded half up by adding 0.5 before the truncating cast. For
                // example, 600 s of acquisition at 2.5 s per scan gives 240 scans, and 601 s gives
                // 240.4 + 0.5, which truncates to 240. If the acquisition time is 0, the count
                // shown is 0. The guard above ensures the divisor is never zero.
                laExpectedNumberOfScan.Text = ConvertToString( (Int32)((Get3DAcquisitionTime() / scanDurationSeconds) + 0.5) );
            }
            else
            {
                 ClearCalculatedValuesAndDisplayWarning();
            }
        }

        internal void DeactivatePage(bool updateScript)
        {
            if (updateScript)
            {
                // When updateScript is true, the mode combo, the channel, the layout panel and the
                // editor component are all disabled. The page itself is disabled in every case.
                if (m_AcqModeControl != null)
                    m_AcqModeControl.Enabled = false;

                if (m_3DChannelEditor != null && m_3DChannelEditor.Activated)
                    m_3DChannelEditor.Activated = false;

                m_TableLayoutPanel.Enabled = false;

                if (m_EditorComp != null)
                    m_EditorComp.Enabled = false;
            }

            if (m_Page != null)
            {
                m_Page.Enabled = false;
            }
        }

        internal void ActivatePage(bool updateScript)
        {
            if (updateScript)
            {
                if (m_AcqModeControl != null)
                    m_AcqModeControl.Enabled = true;

                if (m_EditorComp != null)
                    m_EditorComp.Enabled = true;

                if (m_3DChannelEditor != null && !m_3DChannelEditor.Activated)
                    m_3DChannelEditor.Activated = true;

                m_TableLayoutPanel.Enabled = true;

                // Evaluates the property "Response Time"
                if (((propComboResponseTime.Controller != null)) )
                {
                    // The response time editor is re-enabled only when its IsActive state is
                    // known.
                    if (propComboResponseTime.Controller.EditorComponent.IsActive.HasValue)
                    {
                      propComboResponseTime.Controller.EditorComponent.Enabled = true;
                    }
                }
            }
  
            if (m_Page != null)
            {
                m_Page.Enabled = true;

                this.Focus();
            }
        }

        internal bool IsActive => m_3DChannelEditor != null && m_3DChannelEditor.Activated;
        #endregion

        #region helpers
        // I have to do all changes AFTER the PageEnterEvent has been fired.
        // Why? The signaling isn't reporting it before, so I have to set an indicator if I want to disable the properties.

        /// <summary>
        /// Create the symbol controls
        /// </summary>
        void CreateControls()
        {
            m_AcqModeControl = new LegalValuesPropertyControl(m_FlField, "ScanMode", Properties.Resources.Label_ScanMode);
            m_AcqModeControl.AttachToSelectedValueChanged(OnAcqModeChanged);
            m_AcqModeControl.Dock = DockStyle.Fill;
            m_FlowPanelFlFieldProps.Controls.Add(m_AcqModeControl);

            InitAcqModeProps();
            InitCommonPropsFlowPanel();
            FillResponseTimeValues();

            SetupModes();
        }
        /// <summary>
        /// Sets up which controls are to be enabled under which acquisition mode respectively
        /// </summary>
        void SetupModes()
        {
            // The mode names are mapped to the numeric legal values of "ScanMode", because the
            // enable conditions receive the numeric symbol value, not the text.
            double excitationMode = AdvancedControlsHelper.GetNumericValueFormLegalValue(Excitation, m_FlField, "ScanMode");
            double emissionMode = AdvancedControlsHelper.GetNumericValueFormLegalValue(Emission, m_FlField, "ScanMode");
            double syncMode = AdvancedControlsHelper.GetNumericValueFormLegalValue(Synchronous, m_FlField, "ScanMode");

            // Enable rules per scan mode: the start excitation wavelength is used in all three
            // modes. The end excitation wavelength is used in excitation and synchronous modes.
            // The start emission wavelength is used in excitation and emission modes. The end
            // emission wavelength is used only in emission mode, and the offset only in
            // synchronous mode.
            m_AcqModeControl.AddEnableCondition((double item) => item == excitationMode || item == syncMode, new List<Control> { m_EndExcitationWlControl });
            m_AcqModeControl.AddEnableCondition((double item) => item == excitationMode || item == emissionMode, new List<Control> { m_StartEmissionWlControl });
            m_AcqModeControl.AddEnableCondition((double item) => item == emissionMode, new List<Control> { m_EndEmissionWlControl });
            m_AcqModeControl.AddEnableCondition((double item) => item == syncMode, new List<Control> { m_ScanOffsetWlControl });
            m_AcqModeControl.AddEnableCondition((double item) => item == syncMode || item == excitationMode || item == emissionMode, new List<Control> { m_StartExcitationWlControl });
        }
        /// <summary>
        /// wrapper function for converting doubles
        /// </summary>
        /// <param name="format">the String literal for value conversion</param>
        /// <param name="value">value to convert</param>
        /// <returns></returns>
        string ConvertToString(string format, double value)
        {
            string convertString;
            if (string.IsNullOrEmpty(format))
            {
                // Formatting falls back to the invariant culture if formatting with the current
                // culture throws.
                try
                {
                    convertString = value.ToString(CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                    convertString = value.ToString(CultureInfo.InvariantCulture);
                }
                return convertString;
            }
            try
            {
                convertString = value.ToString(format, CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
                convertString = value.ToString(format, CultureInfo.InvariantCulture);
            }
            return convertString;
        }

        string ConvertToString(int value)
        {
            try
            {
                return value.ToString(CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
                return value.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// scan sensitivity, scan speed and filter wheel controls
        /// </summary>
        void InitCommonPropsFlowPanel()
        {
            LegalValuesPropertyControl ctrl = AdvancedControlFactory.CreateLegalValuesPropertyControl(m_MainDevice, "ScanSensitivity", Properties.Resources.Label_ScanSensitivity);
            if (ctrl != null)
                m_FlowPanelFlFieldProps.Controls.Add(ctrl);

            // If the factory returns null, no handler is attached and m_CurrentScanSpeed stays
            // null. In that case the duration and scan count are never computed.
            ctrl = AdvancedControlFactory.CreateLegalValuesPropertyControl(m_MainDevice, "ScanSpeed", Properties.Resources.Label_ScanSpeed);
            if (ctrl != null)
            {
                m_FlowPanelFlFieldProps.Controls.Add(ctrl);
                ctrl.AttachToSelectedValueChanged(OnScanSpeedChanged);
            }

            ctrl = AdvancedControlFactory.CreateLegalValuesPropertyControl(m_MainDevice, "ScanFilterWheel", Properties.Resources.Label_ScanFilterWheel);
            if (ctrl != null)
            {
                m_FlowPanelFlFieldProps.Controls.Add(ctrl);
                ctrl.AttachToSelectedValueChanged(OnFilterWheelWlChanged);
            }
        }

        /// <summary>
        /// subroutine(s) for excitation, emission and sync wavelengths
        /// </summary>
        void InitAcqModeProps()
        {
            var ctrl = AdvancedControlFactory.CreateSimpleNumericPropertyControl(m_MainDevice, "ScanStartExWavelength", Properties.Resources.Label_ScanStartExWavelength);
            m_StartExcitationWlControl = ctrl;
            if (ctrl != null)
                m_FlowPanelFlFieldProps.Controls.Add(m_StartExcitationWlControl);

            ctrl = AdvancedControlFactory.CreateSimpleNumericPropertyControl(m_MainDevice, "ScanEndExWavelength", Properties.Resources.Label_ScanEndExWavelength);
            m_EndExcitationWlControl = ctrl;
            if (ctrl != null)
                m_FlowPanelFlFieldProps.Controls.Add(m_EndExcitationWlControl);


            ctrl = AdvancedControlFactory.CreateSimpleNumericPropertyControl(m_MainDevice, "ScanStartEmWavelength", Properties.Resources.Label_ScanStartEmWavelength);
            m_StartEmissionWlControl = ctrl;
            if (ctrl != null)
                m_FlowPanelFlFieldProps.Controls.Add(m_StartEmissionWlControl);

            ctrl = AdvancedControlFactory.CreateSimpleNumericPropertyControl(m_MainDevice, "ScanEndEmWavelength", Properties.Resources.Label_ScanEndEmWavelength);
            m_EndEmissionWlControl = ctrl;
            if (ctrl != null)
                m_FlowPanelFlFieldProps.Controls.Add(m_EndEmissionWlControl);

            ctrl = AdvancedControlFactory.CreateSimpleNumericPropertyControl(m_MainDevice, "ScanSyncOffset", Properties.Resources.Label_ScanSyncOffset);
            m_ScanOffsetWlControl = ctrl;
            if (ctrl != null)
                m_FlowPanelFlFieldProps.Controls.Add(m_ScanOffsetWlControl);
        }

        /// <summary>
        /// initialize the possible response times 
        /// </summary>
        void FillResponseTimeValues()
        {
            var rtVal = m_MainDevice.Child("ResponseTime3D") as INumericProperty;
            if (rtVal != null)
            {
                // If the symbol or its discrete values are missing, m_ResponseTimeValues stays
                // null.
                if (rtVal.DataType != null && rtVal.DataType.DiscreteValues != null)
                {
                    m_ResponseTimeValues = new double[rtVal.DataType.DiscreteValues.Count];
                    var i = 0;
                    foreach (var discreteValue in rtVal.DataType.DiscreteValues)
                    {
                        m_ResponseTimeValues[i++] = discreteValue.Value;
                    }
                    //Since DiscreteValues returns unsorted values you have to sort them yourself
                    Array.Sort(m_ResponseTimeValues);
                }
            }
        }
        /// <summary>
        /// Connects and attaches required controls to their appropriate Event Handlers.
        /// </summary>
        void ConnectToSymbolValueChangedEvent()
        {
            if (m_StartEmissionWlControl != null)
                m_StartEmissionWlControl.AttachToSymbolValueChangedEvent(EmissionWlChanged);

            if (m_EndEmissionWlControl != null)
                m_EndEmissionWlControl.AttachToSymbolValueChangedEvent(EmissionWlChanged);

            if (m_ScanOffsetWlControl != null)
                m_ScanOffsetWlControl.AttachToSymbolValueChangedEvent(ScanOffsetWlChanged);

            if (m_EndExcitationWlControl != null)
                m_EndExcitationWlControl.AttachToSymbolValueChangedEvent(ExcitationWlChanged);

            if (m_StartExcitationWlControl != null)
                m_StartExcitationWlControl.AttachToSymbolValueChangedEvent(ExcitationWlChanged);
        }


        /// <summary>
        /// Compute and return the currently expected acquisition rate (in Hz)
        /// </summary>
        /// <param name="scanDuration">scan duration in seconds</param>
        /// <returns>calculated DCR, or <c>null</c> if an error occurs</returns>
        double? ComputeDcr(double scanDuration)
        {
            // For zero or negative durations no rate is computed and the DCR label is left
            // unchanged.
            if (scanDuration > 0)
            {
                double value = Math.Round(1 / scanDuration, 2);
                laCalculatedDcr.Text = ConvertToString("F2", value) + Properties.Resources.Label_Hz;
                return value;
            }
            return null;
        }

        /// <summary>
        /// Handles the change of the start or end emission wavelength
        /// </summary>
        /// <param name="sender">the sender object</param>
        /// <param name="e">event arguments</param>
        void EmissionWlChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            DetermineAndExecuteChecks();
        }

        /// <summary>
        /// Handles the change if the end- or start excitation wavelength
        /// </summary>
        /// <param name="sender">the sender object</param>
        /// <param name="e">event arguments</param>
        void ExcitationWlChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            DetermineAndExecuteChecks();
        }

        /// <summary>
        /// Handles the change if the offset is changed
        /// </summary>
        /// <param name="sender">the sender object</param>
        /// <param name="e">event arguments</param>
        void ScanOffsetWlChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            DetermineAndExecuteChecks();
        }

        /// <param name="sender">the sender object</param>
        /// <param name="e">event arguments</param>
        void ChannelEditorActivatedChanged(object sender, EventArgs e)
        {
            // The page follows the 3D channel's activation. The full activate or deactivate pass
            // runs only for a method that has been modified.
            m_Page.Enabled = m_3DChannelEditor.Activated;

            if ((m_EditMethod != null) && m_EditMethod.Modified)
            {
                if (m_3DChannelEditor.Activated)
                {
                    // Here m_Page.Enabled is true, so the controls, the editor component and the
                    // channel are enabled as well.
                    ActivatePage(m_Page.Enabled);
                }
                else
                {
                    // At this point m_Page.Enabled has just been set to false, so this only
                    // disables the page and leaves the controls inside it as they are.
                    DeactivatePage(m_Page.Enabled);
                }
            }
        }

        /// <summary>
        /// Will enable (or disable) the signal type combo box (and a label) based on the value of <paramref name="enable"/>
        /// </summary>
        /// <param name="enable">enabled mode or not</param>
        void SetSignalTypeState(bool enable)
        {
            // only set to standard when disabling
            if ((m_coboScanSignalType?.Controller != null) && (!m_InternalTrigger) && (!enable))
            {
                SetSignalTypeToStandard();
            }

            // perform actual enabling action
            if (m_coboScanSignalType != null)
                m_coboScanSignalType.Enabled = enable;

            laScanSignal.Enabled = enable;
        }

        /// <summary>
        /// Helper method that will trigger the action to set Signal type to standard 
        /// </summary>
        void SetSignalTypeToStandard()
        {
            if ((m_coboScanSignalType.Controller != null) && 
                (m_coboScanSignalType.Controller.SymbolValue != null) && 
                (m_coboScanSignalType.Controller.SymbolValue is INumericSymbolValue))
                ((m_coboScanSignalType.Controller.SymbolValue as INumericSymbolValue) as ISymbolValue)
                    .BindingValue = "Standard";

        }

        /// <summary>
        /// Clears the computed DCR, scan duration and expected number of scans and shows the warning.
        /// </summary>
        void ClearCalculatedValuesAndDisplayWarning()
        {
            this.laCalculatedDcr.Text
                = laExpectedNumberOfScan.Text
                = laCalculatedScanDuration.Text
                = String.Empty;
            m_WarningPictureBox.Visible = true;
            // After clearing, the DCR label is reused to carry the warning text, next to the
            // picture box that is now shown.
            laCalculatedDcr.Text = Properties.Resources.Warning_ComputedValuesNoUpdate;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
