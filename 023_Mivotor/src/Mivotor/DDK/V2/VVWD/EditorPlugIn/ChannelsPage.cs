/*
 * A WinForms page of an instrument method editor that edits a detector's channels together with
 * three linked acquisition values: data collection rate, response time and peak width. Initialize
 * binds each value's text control to its symbol through a PropertyStepTextController, fills the
 * channel grid and the rate list, and subscribes to page and method events. Init supplies the
 * plug-in, which the validation, wizard-finish and default-applying paths call into. Entering the
 * page picks Easy or Advanced display mode and applies it. While "link all parameters" is checked,
 * editing one value recomputes the other two through DcrCalculatorVVWD; otherwise
 * ValidateDCR_ResponseTime only sets warnings. The shared flag SuspendApplyAcquisitionParameters
 * mutes the text handlers whenever the code writes those controls itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Brimerel.Vanquish.VWD;
namespace Mivotor.DDK.V2.VVWD.EditorPlugIn
{
    public partial class ChannelsPage : UserControl, IInitPage
    {
        /// <summary>
        /// Minimum gap used by ExceedsMinWavelengthRange: the first wavelength must be at least 20
        /// above the second.
        /// </summary>
        private const double MinWavelengthDiff = 20;
        /// <summary>
        /// Minimum gap used by ExceedsMinWavelengthTimeStepRange: the first value must be at least
        /// 1 above the second.
        /// </summary>
        private const double MinWavelengthTimeStepDiff = 1;
        /// <summary>
        /// Default rate. CheckNonDefaultReason compares the parsed combo text against it, and
        /// ApplyDefaults writes it back into the combo box.
        /// </summary>
        private const double DefaultDcr = 20;
        /// <summary>
        /// Set by Initialize. Supplies the edit mode (Create or Edit), the stages that GetPageSteps
        /// scans, and whether a device view session is open.
        /// </summary>
        private IEditMethod m_EditMethod;
        private IPage m_Page;
        /// <summary>
        /// Stays null until Init is called. EnableTimeTablePage and EnableScanPage check for null;
        /// ApplyDefaults and the auxiliary channel check call into it directly.
        /// </summary>
        private PlugIn m_PlugIn;
        /// <summary>
        /// Null only when the parameterless constructor was used, and Initialize refuses to run in
        /// that case.
        /// </summary>
        private readonly IDetector m_Detector;
        private INumericProperty m_ResponseTimeSymbol;
        private INumericProperty m_PeakWidthSymbol;
        private INumericProperty m_DcrSymbol;
        /// <summary>
        /// ModelType symbol. Its value, cast to ModelSelectorModelType in Initialize, sets the
        /// channel limit and the rate limit used by the maximum-rate calculation.
        /// </summary>
        private INumericProperty m_ModelTypeSymbol;
        private ModelSelectorModelType m_ModelType;
        /// <summary>
        /// Each controller ties one text control to one symbol. The page reads SymbolValue from
        /// them to set and reset constraint errors, so they must exist before any validation runs.
        /// </summary>
        private PropertyStepTextController m_ResponseTimeController;
        private PropertyStepTextController m_DcrController;
        private PropertyStepTextController m_PeakWidthController;

        /// <summary>
        /// Reflection in GetPropertyNames reads the public constants here. Any constant added to
        /// this class widens the set of step symbol names that GetPageSteps collects and that Apply
        /// Defaults may delete.
        /// </summary>
        internal static class ChannelProperties
        {
            #region Channel Properties

            public const string Wavelength = "Wavelength";
            #endregion
        }

        /// <summary>
        /// Child symbol names resolved in Initialize. They match the SymbolPath strings given to
        /// the range labels in InitializeComponent.
        /// </summary>
        internal static class DetectorProperties
        {
            #region Detector Properties

            public const string ResponseTime = "ResponseTime";
            public const string DataCollectionRate = "Data_Collection_Rate";
            public const string PeakWidth = "PeakWidth";

            #endregion
        }

        /// <summary>
        /// Grid column descriptions handed unchanged to ChannelGridControl.Init.
        /// </summary>
        private readonly IList<ChannelGridColumnInfo> m_PropertiesToEdit;
        /// <summary>
        /// Created in InitDcrAndResponseTime during Initialize. Every method that calls into it
        /// must run after Initialize.
        /// </summary>
        private DcrCalculatorVVWD m_DcrCalculator;
        /// <summary>
        /// The constructors set this to true right after InitializeComponent. It stays true until
        /// ComponentPageEnterEvent finishes, so text events raised while the page is being set up
        /// do not recompute values.
        /// </summary>
        private bool m_SuspendApplyAcquisitionParameters = false;
        /// <summary>
        /// Starts true, so rabu_CheckedChanged and Channel_ActivationChanged do nothing until
        /// DetectDisplayMode clears it on the first page enter. It is set again around any radio
        /// change the code makes itself.
        /// </summary>
        private bool m_SuspendApplyCheckedChanged = true;
        /// <summary>
        /// Read by UpdateControls to show or hide the advanced controls, and by InitChannelsGrid to
        /// set acquisition-time visibility. At Initialize time it is still false.
        /// </summary>
        private bool m_ShowAdvancedControls;
        /// <summary>
        /// Mode currently applied. SetDisplayMode sets it, and DetectDisplayMode may change it on
        /// page enter.
        /// </summary>
        private DisplayMode m_DisplayMode;
        /// <summary>
        /// Starts as Undefined, the enum's zero value. In Create mode, ComponentPageEnterEvent
        /// treats Undefined as "no mode chosen yet" and forces Easy.
        /// </summary>
        private DisplayMode m_DisplayModePrevious;
        /// <summary>
        /// Cleared at the end of the first DetectDisplayMode. Only on that call can an Easy result
        /// replace the current mode.
        /// </summary>
        bool m_IsFirstCall = true;
        /// <summary>
        /// Set to 2 for the dual-channel model and 4 otherwise. Passed to CalculateMaxDCR.
        /// </summary>
        private int m_MaxNumberOfUvChannels;

        /// <summary>
        /// Easy_IgnoreBaselineBehavior behaves like Easy, except that SetDisplayMode applies
        /// defaults with a pattern that leaves the baseline behavior step alone. It is used when an
        /// existing method is opened in Edit mode.
        /// </summary>
        public enum DisplayMode
        {
            Undefined,
            Easy,
            Easy_IgnoreBaselineBehavior,
            Advanced
        }

        /// <summary>
        /// Each bit marks one way the current settings differ from the defaults.
        /// CheckNonDefaultReason builds the value, and ApplyDefaults and
        /// GetUserMessageNonDefaultFields act only on bits that are also present in a pattern mask.
        /// </summary>
        [Flags]
        internal enum NonDefaultReason
        {
            None = 0,
            DefaultDcr = 1,
            DcrRecord = 2,
            AcqOn = 4,
            AcqOff = 8,
            FirstChannelOnly = 16,
            TimeTableSteps = 32,
            ScanParameters = 64,
            DefaultBaselineBehavior = 128,
            /// <summary>
            /// The OR of the eight single bits: 1+2+4+…+128 = 255.
            /// </summary>
            All = 255
        }

        /// <summary>
        /// TimeTableOnly makes GetPageSteps skip the stage named "InstrumentSetup", so only
        /// run-time steps are collected.
        /// </summary>
        internal enum StepType
        {
            All,
            TimeTableOnly
        }

        /// <summary>
        /// Fields the Apply Defaults button may reset. TimeTableSteps and ScanParameters are left
        /// out, so the button never deletes time table steps or scan parameters.
        /// </summary>
        internal static NonDefaultReason DefaultsButtonPattern =
            NonDefaultReason.DefaultDcr |
            NonDefaultReason.DcrRecord |
            NonDefaultReason.AcqOn |
            NonDefaultReason.AcqOff |
            NonDefaultReason.FirstChannelOnly |
            NonDefaultReason.DefaultBaselineBehavior;

        /// <summary>
        /// Fields reset when switching from Advanced to Easy. DefaultDcr is left out, so a
        /// non-default rate survives the switch; only its response time and peak width are
        /// recomputed when DcrRecord is set.
        /// </summary>
        internal static NonDefaultReason SelectSingleModePattern =
            NonDefaultReason.DcrRecord |
            NonDefaultReason.AcqOn |
            NonDefaultReason.AcqOff |
            NonDefaultReason.FirstChannelOnly |
            NonDefaultReason.TimeTableSteps |
            NonDefaultReason.ScanParameters |
            NonDefaultReason.DefaultBaselineBehavior;

        /// <summary>
        /// Same as SelectSingleModePattern without DefaultBaselineBehavior. Used when an existing
        /// method enters Easy mode on page enter, so its baseline step is kept.
        /// </summary>
        internal static NonDefaultReason SelectSingleModeIgnoreBaselinePattern =
            NonDefaultReason.DcrRecord |
            NonDefaultReason.AcqOn |
            NonDefaultReason.AcqOff |
            NonDefaultReason.FirstChannelOnly |
            NonDefaultReason.TimeTableSteps |
            NonDefaultReason.ScanParameters;

        /// <summary>
        /// Exposes the designer-created grid to other classes in the assembly.
        /// </summary>
        internal ChannelGridControl ChannelsGrid
        {
            get
            {
                return m_ChannelsGrid;
            }
        }

        /// <summary>
        /// Use to avoid unnecessary updates while the UI is initialized
        /// </summary>
        internal bool SuspendApplyAcquisitionParameters
        {
            get { return m_SuspendApplyAcquisitionParameters; }
            set { m_SuspendApplyAcquisitionParameters = value; }
        }

        /// <summary>
        /// Both arguments are required. The display mode is set to Easy before InitializeComponent
        /// runs.
        /// </summary>
        public ChannelsPage(IDetector detector, IList<ChannelGridColumnInfo> propertiesToEdit)
        {
            if (detector == null)
            {
                throw new ArgumentNullException("detector");
            }
            if (propertiesToEdit == null)
            {
                throw new ArgumentNullException("propertiesToEdit");
            }

            m_Detector = detector;
            m_PropertiesToEdit = propertiesToEdit;
            m_DisplayMode = DisplayMode.Easy;
            InitializeComponent();

            // while initializing Data Acquisition Rate, Response Time and Peak Width 
            // will fire the Textchanged events and so the according value changed
            // needs to be suspended
            SuspendApplyAcquisitionParameters = true;
        }

        /// <summary>
        /// Leaves the detector and column list null. Initialize throws InvalidOperationException on
        /// a page built this way.
        /// </summary>
        public ChannelsPage()
        {
            m_DisplayMode = DisplayMode.Easy;
            InitializeComponent();
            SuspendApplyAcquisitionParameters = true;
        }

        #region IInitPage Members

        /// <summary>
        /// Must be called once before the page is shown. It resolves the symbols first, then builds
        /// the controllers that need them, then the grid and the rate calculator, and only then
        /// hooks grid and selection events, so no handler runs against missing objects.
        /// </summary>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            // while initializing Data Acquisition Rate, Response Time and Peak Width 
            // will fire the Textchanged events and so the according value changed
            // needs to be suspended

            SuspendApplyAcquisitionParameters = true;

            ((Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions.IPageHelpSupport)page).TopicId = Mivotor.Chromeleon.Help.HelpTopicId.DD_DLGD_MainPage_Channels_VM;

            // Checked after the help topic is set, because the cast above does not need the
            // detector.
            if (m_Detector == null)
            {
                throw new InvalidOperationException(
                    "page has no detector specified. Please use the constructor that takes a detector object");
            }

            m_EditMethod = editMethod;
            m_Page = page;
            // Page lifecycle handlers: session leave stores the radio mode, enter applies the
            // mode, leave suspends updates, page validation rechecks the rate, and wizard finish
            // adds the default steps.
            m_Page.Component.DeviceViewSessionLeaveEvent += ComponentOnDeviceViewSessionLeaveEvent;
            m_Page.Component.PageEnterEvent += ComponentPageEnterEvent;
            m_Page.Component.PageLeaveEvent += ComponentPageLeaveEvent;
            m_Page.Component.PageValidationEvent += ComponentPageValidationEvent;
            m_Page.Component.WizardFinishEvent += ComponentOnWizardFinishEvent;
            // Method-wide validation, where errors found on this page block saving.
            m_EditMethod.MethodValidationEvent += EditMethodOnMethodValidationEvent;

            m_DcrSymbol = m_Page.Component.Symbol.Child(DetectorProperties.DataCollectionRate) as INumericProperty;
            m_ResponseTimeSymbol = m_Page.Component.Symbol.Child(DetectorProperties.ResponseTime) as INumericProperty;
            m_PeakWidthSymbol = m_Page.Component.Symbol.Child(DetectorProperties.PeakWidth) as INumericProperty;
            m_ModelTypeSymbol = m_Page.Component.Symbol.Child("ModelType") as INumericProperty;
            // Assumes the component has a numeric ModelType symbol with a value. The cast of a
            // missing symbol or value fails here.
            m_ModelType = (ModelSelectorModelType)m_ModelTypeSymbol.Value.Value;

            // The controllers are created only after all three symbols are resolved, because each
            // one binds its control to one of them.
            m_DcrController = new PropertyStepTextController(m_Page.Component, m_ComboBoxDcr, m_DcrSymbol);
            m_PeakWidthController = new PropertyStepTextController(m_Page.Component, m_TextBoxPeakWidth,
                m_PeakWidthSymbol);
            m_ResponseTimeController = new PropertyStepTextController(m_Page.Component, m_TextBoxResponseTime,
                m_ResponseTimeSymbol);

            // Overrides the designer's checked state. The suspend flag set in the constructor
            // keeps CheckBoxLinkAllParameters_CheckedChanged from acting on this change.
            m_CheckBoxLinkAllParameters.CheckState = CheckState.Unchecked;
            m_ErrorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;

            // The channel limit feeds CalculateMaxDCR. A dual-channel model allows 2 UV channels;
            // every other model allows 4.
            if (m_ModelType == ModelSelectorModelType.DualChannelDetector)
            {
                m_MaxNumberOfUvChannels = 2;
            }
            else
            {
                m_MaxNumberOfUvChannels = 4;
            }

            // The grid is built before the calculator. InitChannelsGrid also subscribes the
            // per-channel activation handler and m_ChannelGridControl_CellValueChanged.
            InitChannelsGrid();
            InitDcrAndResponseTime();

            // A second CellValueChanged subscription. A cell change therefore runs both this
            // handler and m_ChannelGridControl_CellValueChanged, and each ends in
            // ValidateDCR_ResponseTime.
            m_ChannelsGrid.CellValueChanged += ChannelsGridOnCellValueChanged;

            // if detector is selected/deselected - enable/disable the page            
            if (m_EditMethod.Mode == EditMode.Create)
            {
                m_Detector.SelectedChanged += OnDetectorSelectedChanged;
            }

            // Visibility is set once from the selection at initialization. Afterwards only Enabled
            // follows SelectedChanged.
            UpdatePageVisible();

            // Updates stay suspended until ComponentPageEnterEvent clears the flag at its end.
            SuspendApplyAcquisitionParameters = true;            
        }

        #endregion

        /// <summary>
        /// Records the mode the radio buttons show when the session ends. On the next page enter in
        /// Create mode, any value other than Undefined lets a detected Advanced mode stay Advanced.
        /// </summary>
        private void ComponentOnDeviceViewSessionLeaveEvent(object sender, SessionEventArgs sessionEventArgs)
        {
            m_DisplayModePrevious = m_rabuAdvanced.Checked ? DisplayMode.Advanced : DisplayMode.Easy;
        }

        /// <summary>
        /// Runs only when the page is enabled, the plug-in is set and the detector is selected. It
        /// adds an Append baseline behavior step if the script has none, then adds an autozero
        /// step.
        /// </summary>
        private void ComponentOnWizardFinishEvent(object sender, EventArgs eventArgs)
        {
            if (m_Page != null && m_Page.Enabled && m_PlugIn != null && m_Detector.Selected)
            {
                if (!Utils.ScriptHasBaselineBehavior(m_Detector, m_EditMethod))
                {
                    m_PlugIn.CreateOrReplaceStepBaselineBehavior(m_Page, BaselineBehaviorMode.Append);
                }

                m_PlugIn.CreateAutozero(m_Page);
            }
        }

        /// <summary>
        /// Checks run in a fixed order. The first failing check adds one message, disallows saving
        /// with errors and returns, so later checks are skipped. Order: grid wavelength-switching
        /// error, auxiliary channels, rate, general wavelength switching.
        /// </summary>
        private void EditMethodOnMethodValidationEvent(object sender, MethodValidationArgs methodValidationArgs)
        {
            // Refreshes the grid error first, so the GetError call below sees the current state
            // rather than one left over from earlier edits.
            CheckWavelengthSwitchingNumberOfChannels();
            string errorMessage = m_ErrorProvider.GetError(m_ChannelsGrid);

            if (!string.IsNullOrEmpty(errorMessage))
            {
                methodValidationArgs.AddErrorMessage(errorMessage);
                methodValidationArgs.AllowSavingMethodWithErrors = false;
                return;
            }

            List<ISymbol> channelsToRemove;
            // Lists the channels that must be removed when wavelength switching runs on a single
            // firmware channel.
            Utils.ErrorIdWavelengthSwitching result = CheckWavelengthSwitchingAuxillaryChannels(m_Detector, m_EditMethod, out channelsToRemove);
            if (result != Utils.ErrorIdWavelengthSwitching.Msg_GeneralOk)
            {
                string channelNames = string.Empty;
                foreach (var symbol in channelsToRemove)
                {
                    // Builds a space-separated list of channel names, e.g. "A B ", which is
                    // inserted into the resource message.
                    channelNames = channelNames + symbol.Name + " ";
                }

                errorMessage = string.Format(CultureInfo.CurrentCulture,
                    Properties.Resources.Err_WavelengthSwitching_For_SingleChannelOnly_RemoveFollowingChannels,
                    channelNames);
                errorMessage += "\n";
                methodValidationArgs.AddErrorMessage(errorMessage);
                methodValidationArgs.AllowSavingMethodWithErrors = false;
                return;      
            } 
            
            // Resets and re-evaluates the rate against the proposed maximum for the active
            // wavelengths. Any result is stored on the rate symbol's constraint error.
            CheckDcr(true);
            errorMessage = m_ErrorProvider.GetError(m_ChannelsGrid);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                methodValidationArgs.AddErrorMessage(errorMessage);
                methodValidationArgs.AllowSavingMethodWithErrors = false;
                return;
            }

            // General wavelength-switching check. Only the two results handled in the switch get
            // their own resource text.
            result = Utils.CheckWavelengthSwitching(m_Detector, m_EditMethod);
            if (result != Utils.ErrorIdWavelengthSwitching.Msg_GeneralOk)
            {
                switch (result)
                {
                    case Utils.ErrorIdWavelengthSwitching.Err_OneChannel_WavelengthSwitchTimeDistance_TooLow:
                        errorMessage = string.Format(CultureInfo.CurrentCulture,
                        Properties.Resources.Err_WavelengthSwitching_TimeDistance_TooLow);
                        errorMessage += "\n";                        
                        break;
                    case Utils.ErrorIdWavelengthSwitching.Err_MoreThanOneChannel_OneIncludedWavelengthSwitching:
                        errorMessage = string.Format(CultureInfo.CurrentCulture,
                        Properties.Resources.Err_WavelengthSwitching_For_SingleChannelOnly);
                        errorMessage += "\n";
                        break;
                }
            }

            // Any result other than Msg_GeneralOk blocks saving.
            if (result != Utils.ErrorIdWavelengthSwitching.Msg_GeneralOk)
            {
                methodValidationArgs.AddErrorMessage(errorMessage);
                methodValidationArgs.AllowSavingMethodWithErrors = false;
            }
        }

        /// <summary>
        /// Parses the mapped to firmware channel from the additional information of a channel.
        /// </summary>
        /// <param name="additionalInfo">The additional information of the channel.</param>
        /// <returns>MappedToFirmwareChannel value</returns>
        private int ParseMappedToFirmwareChannel(string additionalInfo)
        {
            // Only the first ';'-separated segment is examined. "MappedToFirmwareChannel=2;x"
            // gives 2; an empty first segment or a segment without that prefix gives -1. A number
            // that fails to parse gives 0, because TryParse writes 0 on failure. additionalInfo
            // must not be null.
            int mappedFwChannel = -1;
            string[] channelInfos = additionalInfo.Split(';');
            if (string.IsNullOrEmpty(channelInfos[0]))
            {
                return mappedFwChannel;
            }

            if (channelInfos[0].StartsWith("MappedToFirmwareChannel="))
            {
                int.TryParse(channelInfos[0].Replace("MappedToFirmwareChannel=", ""), out mappedFwChannel);
                return mappedFwChannel;
            }
            
            return mappedFwChannel;
        }

        /// <summary>
        /// Acts only when exactly one channel has acquisition on and exactly one channel has
        /// wavelength switching in the run stage. If that acquiring channel is one for which
        /// IsRefMeasChannel is true and its firmware mapping differs from the switching channel's,
        /// it is listed and an error id is returned. Otherwise the result is Msg_GeneralOk. Needs
        /// m_PlugIn.
        /// </summary>
        private Utils.ErrorIdWavelengthSwitching CheckWavelengthSwitchingAuxillaryChannels(IDetector detector, IEditMethod editMethod, out List<ISymbol> listChannelsToRemove)
        {
            listChannelsToRemove = new List<ISymbol>();
            List<IChannelDescription> wlSwitchingOnChannels =
                Utils.GetChannelOfWavelengthSwitchInRunStage(detector, editMethod);
            List<IChannelDescription> acqOnChannels = Utils.GetChannelsWithAcqOn(detector, editMethod);

            // With no channel acquiring there is nothing to compare, so the check passes.
            if (acqOnChannels.Count < 1)
            {
                return Utils.ErrorIdWavelengthSwitching.Msg_GeneralOk;
            }

            if ((acqOnChannels.Count == 1) && (wlSwitchingOnChannels.Count == 1))
            {
                // The loop body runs once, since the list holds exactly one channel here.
                foreach (var channel in acqOnChannels)
                {
                    int fwChannelNumb = ParseMappedToFirmwareChannel(channel.Symbol.GetAdditionalInformation());                    
                    if (m_PlugIn.IsRefMeasChannel(channel.Symbol))
                    {
                        int refChannelNumb = ParseMappedToFirmwareChannel(wlSwitchingOnChannels[0].Symbol.GetAdditionalInformation());                        
                        if ((fwChannelNumb != refChannelNumb))
                        {
                            listChannelsToRemove.Add(channel.Symbol);
                        }
                    }

                    if (listChannelsToRemove.Count > 0)
                    {
                        return Utils.ErrorIdWavelengthSwitching.Err_MoreThanOneFirmwareChannel_Activated_RemoveMeasRefChannels;
                    }
                }
            }
           
            return Utils.ErrorIdWavelengthSwitching.Msg_GeneralOk;
        }

        /// <summary>
        /// Any grid cell edit re-runs the rate, response time and peak width warnings.
        /// </summary>
        private void ChannelsGridOnCellValueChanged(object sender, GridCellValueChangedEventArgs gridCellValueChangedEventArgs)
        {
            ValidateDCR_ResponseTime();            
        }

        /// <summary>
        /// Does nothing until Init has supplied the plug-in.
        /// </summary>
        private void EnableTimeTablePage(bool enable)
        {
            if(m_PlugIn != null)
            {
                m_PlugIn.EnableTimeTablePage(enable);
            }
        }

        /// <summary>
        /// Does nothing until Init has supplied the plug-in.
        /// </summary>
        private void EnableScanPage(bool enable)
        {
            if (m_PlugIn != null)
            {
                m_PlugIn.EnableScanPage(enable);
            }
        }
        /// <summary>
        /// Only subscribed in Create mode. It enables the page while the detector is selected.
        /// </summary>
        private void OnDetectorSelectedChanged(object sender, EventArgs e)
        {
            m_Page.Enabled = m_Detector.Selected;
        }

        private void UpdatePageVisible()
        {
            m_Page.Visible = m_Detector.Selected;
        }

        /// <summary>
        /// Clears all three constraint errors. Warnings are computed only while the values are
        /// unlinked, because linked values come from the calculator's records. Text that does not
        /// parse counts as 0. A response time of 0 skips the ratio checks. Afterwards, in every
        /// case, it refreshes the grid error, checks the rate without clearing the warnings just
        /// set, and flags a rate that is not a record.
        /// </summary>
        private void ValidateDCR_ResponseTime()
        {
            ResetErrors();

            if (!m_CheckBoxLinkAllParameters.Checked)
            {
                double dcr = 0;
                double rt = 0;
                double.TryParse(m_ComboBoxDcr.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out dcr);
                double.TryParse(m_TextBoxResponseTime.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out rt);

                // The product of response time and rate must stay within 2 to 20. For example, 0.5
                // and 20 give 10, with no warning. 0.05 and 20 give 1, which warns that the
                // product is too small.
                if (rt != 0)
                {
                    if ((rt * dcr) < 2 && m_ResponseTimeController != null && m_ResponseTimeController.SymbolValue != null)
                    {
                        m_ResponseTimeController.SymbolValue.ConstraintError.SetError(Properties.Resources.Err_RT_DCR_mismatch_small, ConstraintErrorSeverity.Warning);
                    }

                    if ((rt * dcr) > 20 && m_ResponseTimeController != null && m_ResponseTimeController.SymbolValue != null)
                    {
                        m_ResponseTimeController.SymbolValue.ConstraintError.SetError(Properties.Resources.Err_RT_DCR_mismatch_exceed, ConstraintErrorSeverity.Warning);
                    }
                }

                // Thresholds for the peak-width checks. Ratio of scaled peak width to response
                // time: 2.4 to 15. Rate times scaled peak width: 12 to 60.
                const double minPw = 2.4;
                const double minPwWarning = 15;
                const double minDcrWarning = 12;
                const double maxDcrWarning = 60;

                if (!string.IsNullOrEmpty(m_TextBoxPeakWidth.Text))
                {
                    double pw = 0;
                    double.TryParse(m_TextBoxPeakWidth.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out pw);

                    // Clamps the peak width to at least 0.001 (0.06 after scaling) so that zero or
                    // unparsed text still gives a positive ratio.
                    if (pw < 0.001)
                    {
                        pw = 0.001;
                    }
                    // Example: peak width 0.05 becomes 3. With response time 0.5 the ratio is 6,
                    // inside 2.4 to 15. With rate 20 the product is 60, which is not above 60, so
                    // no warning is set.
                    pw *= 60;

                    if (rt != 0)
                    {
                        if (pw / rt > minPwWarning && m_PeakWidthController != null && m_PeakWidthController.SymbolValue != null)
                        {
                            m_PeakWidthController.SymbolValue.ConstraintError.SetError(Properties.Resources.Err_RT_short, ConstraintErrorSeverity.Warning);
                        }


                        if (pw / rt < minPw && m_PeakWidthController != null && m_PeakWidthController.SymbolValue != null)
                        {
                            m_PeakWidthController.SymbolValue.ConstraintError.SetError(Properties.Resources.Err_RT_long, ConstraintErrorSeverity.Warning);
                        }

                        if ((dcr * pw < minDcrWarning) && m_DcrController != null && m_DcrController.SymbolValue != null)
                        {
                            m_DcrController.SymbolValue.ConstraintError.SetError(Properties.Resources.Err_DCR_low, ConstraintErrorSeverity.Warning);
                        }
                        if ((dcr * pw > maxDcrWarning) && m_DcrController != null && m_DcrController.SymbolValue != null)
                        {
                            m_DcrController.SymbolValue.ConstraintError.SetError(Properties.Resources.Err_DCR_high, ConstraintErrorSeverity.Warning);
                        }
                    }
                }
            }

            // CheckDcr(false) keeps the warnings set above, and ValidateDcrTextBoxValue then flags
            // a rate that is not a record.
            CheckWavelengthSwitchingNumberOfChannels();
            CheckDcr(false);
            ValidateDcrTextBoxValue();
        }

        /// <summary>
        /// Page-level validation repeats the grid and rate checks with the rate error freshly
        /// reset.
        /// </summary>
        private void ComponentPageValidationEvent(object sender, PageValidationArgs e)
        {
            CheckWavelengthSwitchingNumberOfChannels();

            CheckDcr(true);
        }

        /// <summary>
        /// Rebuilds the rate list for the current active wavelengths. The suspend flag is saved and
        /// restored around the rebuild, so refilling the combo box does not recompute linked
        /// values. The typed text is put back afterwards. If no maximum can be calculated, the list
        /// stays empty and the text is not restored.
        /// </summary>
        private void UpdatePreferredDcrList()
        {
            bool oldHangLockState = SuspendApplyAcquisitionParameters;
            SuspendApplyAcquisitionParameters = true;
            string selected = m_ComboBoxDcr.Text;
            m_ComboBoxDcr.Items.Clear();
            double? dcrDefault = GetMaxDcr();
            if (dcrDefault != null)
            {
                // A maximum below 0.01 is treated as unusable and replaced by the calculator's
                // overall maximum.
                if (dcrDefault < 0.01)
                {
                    dcrDefault = m_DcrCalculator.GetMaxPossibleDcr();
                }
                m_DcrCalculator.FillComboWithPreferredDcrValues(m_ComboBoxDcr, (double)dcrDefault);
                m_ComboBoxDcr.Text = selected;
            }
            SuspendApplyAcquisitionParameters = oldHangLockState;
        }

        /// <summary>
        /// The calculator gets all four symbols plus the method and detector. The combo box is
        /// filled without an upper limit here; UpdatePreferredDcrList later refills it with a
        /// limit.
        /// </summary>
        private void InitDcrAndResponseTime()
        {
            m_DcrCalculator = new DcrCalculatorVVWD(m_DcrSymbol, m_ResponseTimeSymbol, m_PeakWidthSymbol, m_ModelTypeSymbol, m_EditMethod, m_Detector);

            // Fill list of available DCR values in the Data Collection Rate combobox of the channels page.
            // The calculator class has an exhaustive list of Data Collection Rates and related 
            // RT and PW values

            m_DcrCalculator.FillComboWithPreferredDcrValues(m_ComboBoxDcr);
           
        }

        /// <summary>
        /// Example: (254, 230) gives true because 254 ≥ 250; (254, 240) gives false.
        /// </summary>
        public static bool ExceedsMinWavelengthRange(double first, double second)
        {
            return first >= second + MinWavelengthDiff;
        }

        /// <summary>
        /// Example: (10.5, 9.5) gives true; (10, 9.5) gives false.
        /// </summary>
        public static bool ExceedsMinWavelengthTimeStepRange(double first, double second)
        {
            return first >= second + MinWavelengthTimeStepDiff;
        }

        /// <summary>
        /// Works on a copy of the detector's channel list. SetDisplayMode relies on the grid's
        /// editor order matching m_Detector.Channels when it indexes rows by position.
        /// </summary>
        private void InitChannelsGrid()
        {
            IList<IChannelDescription> channels = new List<IChannelDescription>(m_Detector.Channels);
            m_ChannelsGrid.AcquisitionTimesVisible = m_ShowAdvancedControls;
            m_ChannelsGrid.Init(m_Page.Component, channels, m_PropertiesToEdit);

            foreach (var channelEditor in m_ChannelsGrid.ChannelsEditors)
            {
                // Every channel editor reports activation changes to Channel_ActivationChanged,
                // which manages the time table page.
                channelEditor.ActivatedChanged += Channel_ActivationChanged;
            }

            m_ChannelsGrid.CellValueChanged += m_ChannelGridControl_CellValueChanged;
        }

        /// <summary>
        /// Leaving the page suspends updates until the next page enter re-enables them.
        /// </summary>
        private void ComponentPageLeaveEvent(object sender, PageLeaveArgs e)
        {
            SuspendApplyAcquisitionParameters = true;
        }

        /// <summary>
        /// Decides the mode to show. A new method on its first visit is always Easy. Otherwise the
        /// result is Advanced if any of these hold: channel 1 is inactive, more than one channel is
        /// active, channel 1 has non-default acquisition times, wavelength switching or scan
        /// parameters exist, the three values do not form a rate record, or a baseline behavior
        /// other than Append is set. An Easy result is adopted only on the first call, so a later
        /// Easy result keeps the current mode.
        /// </summary>
        private void DetectDisplayMode()
        {
            if (m_IsFirstCall && m_EditMethod.Mode == EditMode.Create)
            {
                m_DisplayMode = DisplayMode.Easy;
            }
            else
            {
                bool isModeEasy = true;
                bool isMatchingDcrItemFromRecord = false;
                bool moreActivatedChannels = Utils.GetActiveChannels(m_ChannelsGrid).Count > 1;
                // Assumes the grid has at least one channel editor.
                bool isChannel1Activated = m_ChannelsGrid.ChannelsEditors[0].Activated;
                BaselineBehaviorMode? currentBaseline = Utils.GetBaselineBehavior(m_Detector, m_EditMethod);
                bool scriptHasScanParameters = Utils.ScriptHasScanParameters(m_Detector, m_EditMethod);
                bool scriptHasWavelengthTable = Utils.IsWavelengthSwitchingOnAnyChannel(m_Detector, m_EditMethod);
                isMatchingDcrItemFromRecord = m_DcrCalculator.IsMatchingDcrListItem(m_ComboBoxDcr.Text, m_TextBoxResponseTime.Text, m_TextBoxPeakWidth.Text);
                
                if (isChannel1Activated)
                {
                    // Acquisition on and off times are only judged when channel 1 is active. An
                    // inactive channel 1 already forces Advanced below.
                    var reason = CheckNonDefaultReason();
                    if ((reason & NonDefaultReason.AcqOn) > 0 || (reason & NonDefaultReason.AcqOff) > 0)
                    {
                        isModeEasy = false;
                    }
                }                                                                               

                DisplayMode dispMode = (!isModeEasy || scriptHasWavelengthTable || moreActivatedChannels || !isChannel1Activated || scriptHasScanParameters || !isMatchingDcrItemFromRecord ||
                    (currentBaseline.HasValue && currentBaseline != BaselineBehaviorMode.Append)) ? DisplayMode.Advanced : DisplayMode.Easy;
                if (dispMode == DisplayMode.Advanced)
                {
                    m_DisplayMode = dispMode;
                }
                else if (dispMode == DisplayMode.Easy && m_IsFirstCall)
                {
                    m_DisplayMode = dispMode;
                }               
            }

            // Refreshes the grid error while channel events are muted. Clearing the flag
            // afterwards is what first enables the radio and activation handlers.
            m_SuspendApplyCheckedChanged = true;
            CheckWavelengthSwitchingNumberOfChannels();
            m_SuspendApplyCheckedChanged = false;
            m_IsFirstCall = false;
        }

        /// <summary>
        /// Resets errors, detects the mode, then sets the radio buttons. Each button is unchecked
        /// and re-checked after the mute flag is cleared, so CheckedChanged fires and
        /// RadioButtonChange applies the mode even when the button was already checked. At the end,
        /// updates are resumed.
        /// </summary>
        private void ComponentPageEnterEvent(object sender, PageEnterArgs e)
        {
            ResetErrors();

            DetectDisplayMode();

            if (m_EditMethod.Mode == EditMode.Create)
            {
                // In Create mode, a first visit (previous mode still Undefined) shows Easy even
                // when Advanced was detected.
                if ((m_DisplayModePrevious == DisplayMode.Undefined) || (m_DisplayMode == DisplayMode.Easy))
                {
                    m_rabuEasy.Checked = false;
                    m_SuspendApplyCheckedChanged = false;
                    m_rabuEasy.Checked = true;
                }
                else if (m_DisplayMode == DisplayMode.Advanced)
                {
                    m_rabuAdvanced.Checked = false;
                    m_SuspendApplyCheckedChanged = false;
                    m_rabuAdvanced.Checked = true;
                }
            }
            else if (m_EditMethod.Mode == EditMode.Edit)
            {
                // An existing method opened in Easy mode uses RadioButtonChangeEnterPage, which
                // applies defaults without asking and keeps the baseline step.
                if ((m_DisplayMode == DisplayMode.Easy) || (m_DisplayMode == DisplayMode.Easy_IgnoreBaselineBehavior))
                {
                    RadioButtonChangeEnterPage();
                }
                else if (m_DisplayMode == DisplayMode.Advanced)
                {
                    m_rabuAdvanced.Checked = false;
                    m_SuspendApplyCheckedChanged = false;
                    m_rabuAdvanced.Checked = true;
                }
            }

            m_ErrorProvider.Clear();

            // When an edited method opens in Advanced mode and the calculator finds no peak width
            // for its rate and response time pair, the values are unlinked so they are kept
            // instead of being recomputed.
            if ((m_Page.Component.EditMethod.Mode == EditMode.Edit) && (m_DisplayMode == DisplayMode.Advanced))
            {
                if (m_DcrCalculator.GetPeakWidthFromDcrAndResponseTime(m_DcrController.ValueAsDouble, m_ResponseTimeController.ValueAsDouble) == null)
                {
                    m_CheckBoxLinkAllParameters.Checked = false;
                }
            }

            ValidateDCR_ResponseTime();
            UpdatePreferredDcrList();
            // From here on, text changes made by the user update linked values again.
            SuspendApplyAcquisitionParameters = false;               
        }
    
        /// <summary>
        /// Sets which of the three value editors are enabled and which show help bubbles, based on
        /// the number of active channels and the mode. With several active channels, all three are
        /// enabled and the link box visibility is left as it was. With one active channel, all are
        /// enabled and only Advanced shows the link box. With none active, Easy disables response
        /// time and peak width.
        /// </summary>
        private void UpdateDataCollectionRateLayout()
        {          
            SuspendLayout();
            if (Utils.GetActiveChannels(m_ChannelsGrid).Count() > 1)
            {
                m_DcrController.EditorComponent.SetEnabled(true, synchronizeValue: true);
                m_ResponseTimeController.EditorComponent.SetEnabled(true, synchronizeValue: true);
                m_PeakWidthController.EditorComponent.SetEnabled(true, synchronizeValue: true);
                m_PeakWidthController.ShowHelpBubble = true;
                m_ResponseTimeController.ShowHelpBubble = true;
                m_DcrController.ShowHelpBubble = true;

            }
            else if (Utils.GetActiveChannels(m_ChannelsGrid).Count() == 1)
            {                
                // Visible only in Advanced mode. The Easy branch below sets the same value again.
                m_CheckBoxLinkAllParameters.Visible = m_DisplayMode == DisplayMode.Advanced ? true : false;
                if (m_DisplayMode == DisplayMode.Advanced)
                {
                    m_DcrController.EditorComponent.SetEnabled(true, synchronizeValue: true);
                    m_ResponseTimeController.EditorComponent.SetEnabled(true, synchronizeValue: true);
                    m_PeakWidthController.EditorComponent.SetEnabled(true, synchronizeValue: true);
                    m_PeakWidthController.ShowHelpBubble = true;
                    m_ResponseTimeController.ShowHelpBubble = true;
                    m_DcrController.ShowHelpBubble = true;
                }
                else if ((m_DisplayMode == DisplayMode.Easy) || (m_DisplayMode == DisplayMode.Easy_IgnoreBaselineBehavior))
                {
                    m_CheckBoxLinkAllParameters.Visible = false;
                    m_CheckBoxLinkAllParameters.Enabled = true;
                    m_DcrController.EditorComponent.SetEnabled(true, synchronizeValue: true);
                    m_ResponseTimeController.EditorComponent.SetEnabled(true, synchronizeValue: true);
                    m_PeakWidthController.EditorComponent.SetEnabled(true, synchronizeValue: true);
                    m_PeakWidthController.ShowHelpBubble = false;
                    m_ResponseTimeController.ShowHelpBubble = false;
                    m_DcrController.ShowHelpBubble = true;
                }
             }
            else if (m_DisplayMode == DisplayMode.Advanced)
            {
                m_CheckBoxLinkAllParameters.Visible = true;
                m_CheckBoxLinkAllParameters.Enabled = true;
                m_DcrController.EditorComponent.SetEnabled(true, synchronizeValue: true);
                m_ResponseTimeController.EditorComponent.SetEnabled(true, synchronizeValue: true);
                m_PeakWidthController.EditorComponent.SetEnabled(true, synchronizeValue: true);
                m_PeakWidthController.ShowHelpBubble = true;
                m_ResponseTimeController.ShowHelpBubble = true;
                m_DcrController.ShowHelpBubble = true;
            }
            else if ((m_DisplayMode == DisplayMode.Easy) || (m_DisplayMode == DisplayMode.Easy_IgnoreBaselineBehavior))
            {
                m_CheckBoxLinkAllParameters.Visible = false;
                m_CheckBoxLinkAllParameters.Enabled = true;
                m_DcrController.EditorComponent.SetEnabled(true, synchronizeValue: true);
                m_ResponseTimeController.EditorComponent.SetEnabled(false, synchronizeValue: true);
                m_PeakWidthController.EditorComponent.SetEnabled(false, synchronizeValue: true);
                m_PeakWidthController.ShowHelpBubble = false;
                m_ResponseTimeController.ShowHelpBubble = false;
                m_DcrController.ShowHelpBubble = true;
            }

            ResumeLayout();
        }

        /// <summary>
        /// Ignored while updates are suspended or no device view session is open. Checking the box
        /// recomputes response time and peak width from the rate; the finally block clears the
        /// suspend flag, which the helper sets. Unchecking only re-runs the warnings.
        /// </summary>
        private void CheckBoxLinkAllParameters_CheckedChanged(object sender, EventArgs e)
        {
            if (SuspendApplyAcquisitionParameters)
            {
                return;
            }
            if (!m_Page.Component.EditMethod.IsDeviceViewSessionOpen)
            {
                return;
            }

            if (m_CheckBoxLinkAllParameters.Checked)
            {
                try
                {
                    UpdateProposedAcquisitionParameters();
                }
                finally
                {
                    SuspendApplyAcquisitionParameters = false;
                }
            }

            ValidateDCR_ResponseTime();
        }        

        /// <summary>
        /// Changed wavelengths or activations change the allowed maximum rate, so the list is
        /// rebuilt before the values are validated.
        /// </summary>
        private void m_ChannelGridControl_CellValueChanged(object sender, EventArgs e)
        {
            UpdatePreferredDcrList();
            ValidateDCR_ResponseTime();
        }

        private void m_ComboBoxDcr_SelectedValueChanged(object sender, EventArgs e)
        {
            ValidateDCR_ResponseTime();
        }

        /// <summary>
        /// Skipped while suspended or before the controller has connected its property step. When
        /// linked, the other two values are recomputed from the selected rate; otherwise only
        /// warnings are updated.
        /// </summary>
        private void m_ComboBoxDcr_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (SuspendApplyAcquisitionParameters)
            {
                return;
            }

            if (!m_DcrController.IsPropertyStepConnected)
            {
                //No controller assigned or initialized values transfered yet.
                return;
            }

            ResetErrors();

            if (!m_CheckBoxLinkAllParameters.Checked)
            {
                ValidateDCR_ResponseTime();
                return;
            }

            DcrChangedLinkAllParametersChecked();
            ValidateDCR_ResponseTime();
        }

        /// <summary>
        /// Writes the derived values while suspended, so the text handlers of the two boxes return
        /// at once instead of recomputing in the other direction. The flag always ends false, not
        /// at its earlier value.
        /// </summary>
        private void DcrChangedLinkAllParametersChecked()
        {
            try
            {
                SuspendApplyAcquisitionParameters = true;
                m_DcrCalculator.CalcFromDcr(m_ComboBoxDcr.Text);
                m_TextBoxPeakWidth.Text = m_DcrCalculator.GetPeakWidthBindingValue(FormatInfo.DefaultFormat);
                m_TextBoxResponseTime.Text = m_DcrCalculator.GetResponseTimeBindingValue(FormatInfo.DefaultFormat);
            }
            finally
            {
                SuspendApplyAcquisitionParameters = false;
            }
        }

        /// <summary>
        /// The mirror of the rate handler with peak width as the source. It recomputes response
        /// time and rate, then validates while still suspended. ValidateDCR_ResponseTime does not
        /// read the suspend flag.
        /// </summary>
        private void TextBoxPeakwidth_TextChanged(object sender, EventArgs e)
        {
            // propagate PeakWidth 
            if (SuspendApplyAcquisitionParameters)
            {
                return;
            }

            if (!m_PeakWidthController.IsPropertyStepConnected)
            {
                //No controller assigned or initialized values transfered yet.
                return;
            }

            ResetErrors();

            if (!m_CheckBoxLinkAllParameters.Checked)
            {
                ValidateDCR_ResponseTime();
                return;
            }

            try
            {
                SuspendApplyAcquisitionParameters = true;
                m_DcrCalculator.CalcFromPeakWidth(m_TextBoxPeakWidth.Text);
                m_TextBoxResponseTime.Text = m_DcrCalculator.GetResponseTimeBindingValue(FormatInfo.DefaultFormat);
                m_ComboBoxDcr.Text = m_DcrCalculator.GetDcrBindingValue(FormatInfo.DefaultFormat);
                ValidateDCR_ResponseTime();
            }
            finally
            {
                SuspendApplyAcquisitionParameters = false;
            }
        }

        /// <summary>
        /// Same pattern as the peak width handler, with response time as the source and peak width
        /// and rate derived from it.
        /// </summary>
        private void TextBoxResponseTime_TextChanged(object sender, EventArgs e)
        {
            // propagate ResponseTime 
            if (SuspendApplyAcquisitionParameters)
            {
                return;
            }

            if (!m_ResponseTimeController.IsPropertyStepConnected)
            {
                //No controller assigned or initialized values transfered yet.
                return;
            }

            ResetErrors();

            if (!m_CheckBoxLinkAllParameters.Checked)
            {
                ValidateDCR_ResponseTime();
                return;
            }

            try
            {
                SuspendApplyAcquisitionParameters = true;
                m_DcrCalculator.CalcFromResponseTime(m_TextBoxResponseTime.Text);
                m_TextBoxPeakWidth.Text = m_DcrCalculator.GetPeakWidthBindingValue(FormatInfo.DefaultFormat);
                m_ComboBoxDcr.Text = m_DcrCalculator.GetDcrBindingValue(FormatInfo.DefaultFormat);
                ValidateDCR_ResponseTime();
            }
            finally
            {
                SuspendApplyAcquisitionParameters = false;
            }
        }

        /// <summary>
        /// Opens the help topic for the channel page.
        /// </summary>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Mivotor.Chromeleon.Help.HelpManager helpManager = new Mivotor.Chromeleon.Help.HelpManager();
            helpManager.DisplayTopicId(this, Chromeleon.Help.HelpTopicId.DD_21LD_ChannelPage_LearnMore_CMD);
        }

        /// <summary>
        /// Each radio button raises CheckedChanged for both unchecking and checking. Acting only
        /// when the sender becomes checked runs RadioButtonChange once per user switch.
        /// </summary>
        private void rabu_CheckedChanged(object sender, EventArgs e)
        {
            var checkBoxControl = sender as RadioButton;

            if ((m_SuspendApplyCheckedChanged) || (checkBoxControl == null) || (!checkBoxControl.Checked))
            {
                return;
            }

            RadioButtonChange();
        }

        /// <summary>
        /// Forces Easy on page enter without a prompt. It applies
        /// SelectSingleModeIgnoreBaselinePattern through Easy_IgnoreBaselineBehavior and disables
        /// the time table and scan pages, all while radio events are muted.
        /// </summary>
        private void RadioButtonChangeEnterPage()
        {
            m_SuspendApplyCheckedChanged = true;
            m_rabuEasy.Checked = true;
            m_rabuAdvanced.Checked = false;

            SuspendLayout();

            SetDisplayMode(DisplayMode.Easy_IgnoreBaselineBehavior);
            UpdatePreferredDcrList();
            ValidateDcrTextBoxValue();
            m_DisplayModePrevious = DisplayMode.Easy;

            EnableTimeTablePage(false);
            EnableScanPage(false);

            ResumeLayout();
            m_SuspendApplyCheckedChanged = false;
        }

        /// <summary>
        /// This action should be reached, when radio button is changed.
        /// </summary>
        private void RadioButtonChange()
        {
            SuspendLayout();

            if (m_rabuEasy.Checked)
            {
                if (m_DisplayModePrevious == DisplayMode.Advanced)
                {
                    NonDefaultReason reason = CheckNonDefaultReason();
                    if (((reason & SelectSingleModePattern) > 0) &&
                        (MessageBox.Show(GetUserMessageNonDefaultFields(reason, SelectSingleModePattern),
                            Mivotor.DDK.V2.VVWD.EditorPlugIn.Properties.Resources.ModeSwitchTitle,
                            System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No))
                    {
                        m_SuspendApplyCheckedChanged = true;
                        m_rabuAdvanced.Checked = true;
                        m_SuspendApplyCheckedChanged = false;
                        ResumeLayout();
                        return;
                    }
                }

                SetDisplayMode(DisplayMode.Easy);
                UpdatePreferredDcrList();
                ValidateDcrTextBoxValue();
                m_DisplayModePrevious = DisplayMode.Easy;

                EnableTimeTablePage(false);
                EnableScanPage(false);
            }
            else
            {
                SetDisplayMode(DisplayMode.Advanced);
                m_DisplayModePrevious = DisplayMode.Advanced;

                bool scriptHasWavelengthTable = Utils.IsWavelengthSwitchingOnAnyChannel(m_Detector, m_EditMethod);
                
                // In Advanced mode the time table is offered only with exactly one active channel
                // or when the script already switches wavelengths. The scan page is always
                // enabled.
                EnableTimeTablePage(CountActivatedChannels() == 1 || scriptHasWavelengthTable);
                EnableScanPage(true);
            }

            ResumeLayout();
        }       

        /// <summary>
        /// Returns the reasons why the current settings differ from the defaults
        /// </summary>
        /// <returns></returns>
        internal NonDefaultReason CheckNonDefaultReason()
        {
            NonDefaultReason reason = NonDefaultReason.None;

            var dcrString = m_ComboBoxDcr.Text;

            // check defaultDcr
            double dataRateDefault = 0;
            double.TryParse(dcrString, NumberStyles.Float, CultureInfo.CurrentCulture, out dataRateDefault);
            // Text that does not parse reads as 0 and therefore counts as a non-default rate. The
            // comparison is an exact double match with 20.
            if (dataRateDefault != DefaultDcr)
            {
                reason |= NonDefaultReason.DefaultDcr;
            }

            // check DcrRecord
            if (!m_DcrCalculator.IsMatchingDcrListItem(m_ComboBoxDcr.Text, m_TextBoxResponseTime.Text,
                                                    m_TextBoxPeakWidth.Text))
            {
                reason |= NonDefaultReason.DcrRecord;
            }

            // TimeTable Steps
            if (GetPageSteps(StepType.TimeTableOnly).Count > 0)
            {
                reason |= NonDefaultReason.TimeTableSteps;
            }

            // check BaselineBehavior
            BaselineBehaviorMode? currentBaseline = Utils.GetBaselineBehavior(m_Detector, m_EditMethod);
            if (currentBaseline != BaselineBehaviorMode.Append)
            {
                reason |= NonDefaultReason.DefaultBaselineBehavior;
            }

            // check Scan parameters
            if (Utils.ScriptHasScanParameters(m_Detector, m_EditMethod))
            {
                reason |= NonDefaultReason.ScanParameters;
            }

            // check AcqOn / AcqOff / FirstChannel
            IList<IChannelEditor> channelEditors = m_ChannelsGrid.ChannelsEditors;
            if (channelEditors != null)
            {
                // FirstChannelOnly is set when channel 1 is off or any later channel is on.
                // Acquisition on and off defaults are judged only on active channels.
                for (int i = 0; i < channelEditors.Count; i++)
                {
                    if (i == 0 && !channelEditors[i].Activated)
                    {
                        reason |= NonDefaultReason.FirstChannelOnly;
                    }
                    else if (i > 0 && channelEditors[i].Activated)
                    {
                        reason |= NonDefaultReason.FirstChannelOnly;
                    }

                    if (channelEditors[i].Activated)
                    {
                        if (!channelEditors[i].AcquisitionOnEditor.Default)
                        {
                            reason |= NonDefaultReason.AcqOn;
                        }

                        if (!channelEditors[i].AcquisitionOffEditor.Default)
                        {
                            reason |= NonDefaultReason.AcqOff;
                        }
                    }
                }
            }

            return reason;
        }

        /// <summary>
        /// Applies a mode under suspended updates. The reasons are computed before any change, so
        /// ApplyDefaults works from the state the user left. Easy modes hide the advanced controls,
        /// link the values, apply defaults with their pattern and show only the first channel row.
        /// Advanced shows every row. At the end, updates are resumed and the grid is repainted.
        /// </summary>
        internal void SetDisplayMode(DisplayMode mode)
        {
            SuspendLayout();
            SuspendApplyAcquisitionParameters = true;

            m_ErrorProvider.Clear();
            m_DisplayModePrevious = m_DisplayMode;
            m_DisplayMode = mode;

            m_ChannelsGrid.Visible = true;

            NonDefaultReason reason = CheckNonDefaultReason();

            switch (mode)
            {
                case DisplayMode.Easy_IgnoreBaselineBehavior:
                    m_ShowAdvancedControls = false;
                    UpdateControls();
                    // dcr, acq on / off, first Channel
                    m_CheckBoxLinkAllParameters.Checked = true;
                    m_CheckBoxLinkAllParameters.Visible = false;
                    m_ChannelsGrid.AcquisitionTimesVisible = false;
                    ApplyDefaults(reason, SelectSingleModeIgnoreBaselinePattern);
                    for (int index = 0; index < m_ChannelsGrid.ChannelsEditors.Count; index++)
                    {
                        // Rows are matched by position. Row 0 stays visible and the others are
                        // hidden, which assumes the grid's editors follow m_Detector.Channels in
                        // order.
                        m_ChannelsGrid.SetChannelRowVisible(m_Detector.Channels[index], (index == 0));
                    }

                    UpdateDataCollectionRateLayout();
                    break;

                case DisplayMode.Easy:
                    m_ShowAdvancedControls = false;
                    UpdateControls();
                    // dcr, acq on / off, first Channel
                    m_CheckBoxLinkAllParameters.Checked = true;
                    m_CheckBoxLinkAllParameters.Visible = false;
                    m_ChannelsGrid.AcquisitionTimesVisible = false;
                    ApplyDefaults(reason, SelectSingleModePattern);
                    for (int index = 0; index < m_ChannelsGrid.ChannelsEditors.Count; index++)
                    {
                        m_ChannelsGrid.SetChannelRowVisible(m_Detector.Channels[index], (index == 0));
                    }

                    UpdateDataCollectionRateLayout();
                    break;

                case DisplayMode.Advanced:
                    m_ShowAdvancedControls = true;
                    UpdateControls();
                    for (int index = 0; index < m_ChannelsGrid.ChannelsEditors.Count; index++)
                    {
                        m_ChannelsGrid.SetChannelRowVisible(m_Detector.Channels[index], true);
                    }

                    // Linked when the three values form a rate record, or when all three boxes are
                    // empty so there is nothing to preserve. Example: rate, response time and peak
                    // width "20", "0.5", "0.1" that do not form a record leave the box unchecked.
                    bool linkAllParamsChecked = ((reason & NonDefaultReason.DcrRecord) == 0);
                    linkAllParamsChecked |= ((m_ComboBoxDcr.Text == string.Empty) &&
                                             (m_TextBoxPeakWidth.Text == string.Empty) &&
                                             (m_TextBoxResponseTime.Text == string.Empty));
                    m_CheckBoxLinkAllParameters.Checked = linkAllParamsChecked;
                    m_ChannelsGrid.AcquisitionTimesVisible = true;

                    ((ISupportConstraintError)m_DcrController.SymbolValue).ConstraintError.ResetError();
                    ((ISupportConstraintError)m_ResponseTimeController.SymbolValue).ConstraintError.ResetError();
                    ((ISupportConstraintError)m_PeakWidthController.SymbolValue).ConstraintError.ResetError();

                    if (!m_CheckBoxLinkAllParameters.Checked)
                    {
                        ValidateDCR_ResponseTime();
                    }

                    UpdateDataCollectionRateLayout();
                    break;
            }

            SuspendApplyAcquisitionParameters = false;
            ResumeLayout();
            m_ChannelsGrid.Invalidate(true); // Can't seem to find a more selective way to make this update! Getting funy rendering after changing values and swithc to other tab and back.
        }

        /// <summary>
        /// Shows a Yes/No prompt listing the fields in DefaultsButtonPattern that differ. With
        /// nothing to reset, the message is empty and no prompt appears. Yes resets those fields,
        /// re-validates and repaints the grid. Updates are resumed whichever way the prompt goes.
        /// </summary>
        private void m_btnApplyDefaults_Click(object sender, EventArgs e)
        {
            SuspendApplyAcquisitionParameters = true;

            NonDefaultReason reason = CheckNonDefaultReason();
            string questionMessage = GetUserMessageNonDefaultFields(reason, DefaultsButtonPattern);

            if (!string.IsNullOrEmpty(questionMessage) &&
                MessageBox.Show(questionMessage, Mivotor.DDK.V2.VVWD.EditorPlugIn.Properties.Resources.ApplyDefaultsTitle,
                    System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
            {
                SuspendLayout();
                ApplyDefaults(reason, DefaultsButtonPattern);
                ResumeLayout();

                ValidateDCR_ResponseTime();
                m_ChannelsGrid.Invalidate(true);
            }

            SuspendApplyAcquisitionParameters = false;
        }

        /// <summary>
        /// Ignored while channel events are muted. In Advanced mode it manages the time table page.
        /// Turning a channel on or off so that exactly one remains active enables it. Zero active
        /// (after turning one off) or several active (after turning one on) disables it, unless
        /// wavelength switching exists; then the user is asked first. The grid and rate checks run
        /// in both modes.
        /// </summary>
        private void Channel_ActivationChanged(object sender, EventArgs e)
        {
            if (m_SuspendApplyCheckedChanged)
            {
                return;
            }

            IChannelEditor channelEditor = sender as IChannelEditor;
            if (channelEditor == null)
            {
                return;
            }

            if (!m_rabuEasy.Checked)
            {
                if (!channelEditor.Activated)
                {
                    if (CountActivatedChannels() == 1)
                    {
                        // we need the Time Table to make sure that the chromatograms start and 
                        // end at the right time rather then earlier or later
                        EnableTimeTablePage(true);
                    }

                    if (CountActivatedChannels() == 0)
                    {
                        if (!Utils.IsWavelengthSwitchingOnAnyChannel(m_Detector, m_EditMethod))
                        {
                            EnableTimeTablePage(false);
                            UpdatePreferredDcrList();
                        }
                        else
                        {
                            UserRequestedDisableTimeTable(channelEditor);
                        }
                    }
                }

                if (channelEditor.Activated)
                {
                    if (CountActivatedChannels() == 1)
                    {
                        // we need the Time Table to make sure that the chromatograms start and 
                        // end at the right time rather then earlier or later
                        EnableTimeTablePage(true);
                    }

                    if (CountActivatedChannels() > 1)
                    {
                        if (!Utils.IsWavelengthSwitchingOnAnyChannel(m_Detector, m_EditMethod))
                        {
                            EnableTimeTablePage(false);
                            UpdatePreferredDcrList();
                        }
                        else
                        {
                            UserRequestedDisableTimeTable(channelEditor);
                        }
                    }
                }
            }

            CheckWavelengthSwitchingNumberOfChannels();
            CheckDcr();

        }

        /// <summary>
        /// Acts only when run-time wavelength steps exist. No deactivates the channel that raised
        /// the event and keeps the steps. Yes removes the run-stage wavelength steps, disables the
        /// time table, rebuilds the rate list and re-validates. Without such steps, nothing
        /// changes.
        /// </summary>
        private void UserRequestedDisableTimeTable(IChannelEditor channelEditor)
        {
            NonDefaultReason reason = CheckNonDefaultReason();

            if ((reason & NonDefaultReason.TimeTableSteps) != 0)
            {
                if (MessageBox.Show(GetUserMessageNonDefaultFields(reason, NonDefaultReason.TimeTableSteps),
                        Mivotor.DDK.V2.VVWD.EditorPlugIn.Properties.Resources.ModeSwitchTitle,
                        System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
                {
                    // Deactivate the channel and return
                    foreach (IChannelEditor iter in m_ChannelsGrid.ChannelsEditors)
                    {
                        if (iter == channelEditor)
                        {
                            if (iter.Activated)
                            {
                                iter.Activated = false;
                            }
                            break;
                        }
                    }

                    return;
                }

                Utils.ScriptRemoveStageRunWavelengths(m_Detector, m_EditMethod);
                EnableTimeTablePage(false);
                UpdatePreferredDcrList();                
                ValidateDCR_ResponseTime();             
            }
        }

        /// <summary>
        /// Validate the DataRate table parameters
        /// </summary>
        /// <param name="resetConstraintError">optional parameter: if false then do not reset error for Proposed Data Collection rate.</param>
        /// <returns></returns>
        private double? CheckDcr(bool resetConstraintError = true)
        {
            if (resetConstraintError)
            {
                ResetErrorDcr();
            }

            double? dcrDefault = 0;
            List<Brimerel.Vanquish.VWD.DcrCalculation.EntryWavelength> tableWavelengths = new List<Brimerel.Vanquish.VWD.DcrCalculation.EntryWavelength>() { new Brimerel.Vanquish.VWD.DcrCalculation.EntryWavelength(null), new Brimerel.Vanquish.VWD.DcrCalculation.EntryWavelength(null), new Brimerel.Vanquish.VWD.DcrCalculation.EntryWavelength(null), new Brimerel.Vanquish.VWD.DcrCalculation.EntryWavelength(null) };
            INumericSymbolValue[] wlSymbols = new INumericSymbolValue[m_ChannelsGrid.Channels.Count];
            for (int channelIndex = 0; channelIndex < m_ChannelsGrid.Channels.Count; channelIndex++)
            {
                wlSymbols[channelIndex] = m_ChannelsGrid.GetSymbolValue(ChannelProperties.Wavelength, channelIndex) as INumericSymbolValue;
                var wlSymbol = wlSymbols[channelIndex];
                if (wlSymbol != null)
                {
                    if (m_ChannelsGrid.ChannelsEditors[channelIndex].Activated)
                    {
                        tableWavelengths[channelIndex].Value = wlSymbols[channelIndex].Value;
                        tableWavelengths[channelIndex].EnabledChannelUvVis = true;
                    }
                    wlSymbol.ConstraintError.ResetError();
                }
            }

            if (MultiWavelengthModeRequired)
            {
                double dcrRecent;
                if (double.TryParse(m_ComboBoxDcr.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out dcrRecent))
                {
                    Brimerel.Vanquish.VWD.DcrCalculation.MaxDcrCalculationSettings settings = GenerateMaxDcrCalculationSettings();
                    dcrDefault = CheckForProposedDataRate(tableWavelengths, dcrRecent, settings);
                }
                else
                {
                    return null;
                }
            }

            return dcrDefault;
        }

        /// <summary>
        /// Builds the same wavelength table as CheckDcr. With several wavelengths active, the
        /// proposed rate comes from the library calculation, which is null on failure; otherwise it
        /// is the calculator's overall maximum. UpdatePreferredDcrList uses the result as the
        /// list's upper limit.
        /// </summary>
        private double? GetMaxDcr()
        {
            double? dcrDefault = 0;
            List<Brimerel.Vanquish.VWD.DcrCalculation.EntryWavelength> tableWavelengths = new List<Brimerel.Vanquish.VWD.DcrCalculation.EntryWavelength>() { new Brimerel.Vanquish.VWD.DcrCalculation.EntryWavelength(null), new Brimerel.Vanquish.VWD.DcrCalculation.EntryWavelength(null), new Brimerel.Vanquish.VWD.DcrCalculation.EntryWavelength(null), new Brimerel.Vanquish.VWD.DcrCalculation.EntryWavelength(null) };
            INumericSymbolValue[] wlSymbols = new INumericSymbolValue[m_ChannelsGrid.Channels.Count];
            for (int channelIndex = 0; channelIndex < m_ChannelsGrid.Channels.Count; channelIndex++)
            {
                wlSymbols[channelIndex] = m_ChannelsGrid.GetSymbolValue(ChannelProperties.Wavelength, channelIndex) as INumericSymbolValue;
                var wlSymbol = wlSymbols[channelIndex];
                if (wlSymbol != null)
                {
                    if (m_ChannelsGrid.ChannelsEditors[channelIndex].Activated)
                    {
                        tableWavelengths[channelIndex].Value = wlSymbols[channelIndex].Value;
                        tableWavelengths[channelIndex].EnabledChannelUvVis = true;
                    }
                    wlSymbol.ConstraintError.ResetError();
                }
            }

            if (MultiWavelengthModeRequired)
            {
                Brimerel.Vanquish.VWD.DcrCalculation.MaxDcrCalculationSettings settings = GenerateMaxDcrCalculationSettings();
                dcrDefault = GetProposedDataRate(m_ModelType, tableWavelengths, settings);
            }
            else
            {
                dcrDefault = m_DcrCalculator.GetMaxPossibleDcr();
            }

            return dcrDefault;
        }

        /// <summary>
        /// Returns null unless the maximum-rate calculation succeeds, and otherwise converts the
        /// calculated maximum to the proposed rate for the model.
        /// </summary>
        private double? GetProposedDataRate(ModelSelectorModelType modelSelector, List<Brimerel.Vanquish.VWD.DcrCalculation.EntryWavelength> tableWavelengths, Brimerel.Vanquish.VWD.DcrCalculation.MaxDcrCalculationSettings maxDcrCalculationSettings)
        {
            Brimerel.Vanquish.VWD.DcrCalculation.CalculationResult calculatedDCR = Brimerel.Vanquish.VWD.DcrCalculation.CalculateMaxDCR(modelSelector, m_MaxNumberOfUvChannels, maxDcrCalculationSettings, tableWavelengths);
            if (calculatedDCR.code != Brimerel.Vanquish.VWD.DcrCalculation.CalculationResultEnum.Success)
            {
                return null;
            }
            return Brimerel.Vanquish.VWD.DcrCalculation.GetProposedDCRFromCalculatedDCR((double)calculatedDCR.value, modelSelector);
        }

        /// <summary>
        /// Sets an error on the rate symbol when the proposed maximum is below the entered rate.
        /// Example: proposed 50 and entered 100 give the "too high" message formatted with 50.
        /// Equal values pass.
        /// </summary>
        private double? CheckForProposedDataRate(List<Brimerel.Vanquish.VWD.DcrCalculation.EntryWavelength> tableWavelengths, double? dcrRecent, Brimerel.Vanquish.VWD.DcrCalculation.MaxDcrCalculationSettings maxDcrCalculationSettings)
        {
            INumericSymbolValue dcrValue = m_DcrController.SymbolValue as INumericSymbolValue;
            Brimerel.Vanquish.VWD.DcrCalculation.CalculationResult calculatedDCR = Brimerel.Vanquish.VWD.DcrCalculation.CalculateMaxDCR(m_ModelType, m_MaxNumberOfUvChannels, maxDcrCalculationSettings, tableWavelengths);
            if (calculatedDCR.code != Brimerel.Vanquish.VWD.DcrCalculation.CalculationResultEnum.Success)
            {
                return null;
            }
            double? dcrDefault = Brimerel.Vanquish.VWD.DcrCalculation.GetProposedDCRFromCalculatedDCR((double)calculatedDCR.value, m_ModelType);

            if (dcrDefault < dcrRecent)
            {
                string errorString = string.Format(CultureInfo.CurrentCulture, Mivotor.DDK.V2.VVWD.EditorPlugIn.Properties.Resources.ErrorPreflight_DCR_Too_High, dcrDefault);
                errorString += "\n";
                dcrValue.ConstraintError.SetError(errorString);
            }

            return dcrDefault;
        }

        /// <summary>
        /// Settings for the maximum-rate calculation. The rate limit is 125, raised to 250 for the
        /// multi-channel model. The grating values are passed through unchanged.
        /// </summary>
        private Brimerel.Vanquish.VWD.DcrCalculation.MaxDcrCalculationSettings GenerateMaxDcrCalculationSettings()
        {
            Brimerel.Vanquish.VWD.DcrCalculation.MaxDcrCalculationSettings settings = new Brimerel.Vanquish.VWD.DcrCalculation.MaxDcrCalculationSettings();
            settings.GratingConstantGrid = 1800;
            settings.GratingConstantTransmissionRatio = 4.2;
            settings.DcrLimit = 125;            
            if (m_ModelType == ModelSelectorModelType.MultiChannelDetector)
            {
                settings.DcrLimit = 250;
            }

            return settings;
        }

        /// <summary>
        /// Clears every error on the provider first, then sets the grid error only for the
        /// "wavelength switching on more than one channel" result. Other results leave the provider
        /// empty.
        /// </summary>
        private void CheckWavelengthSwitchingNumberOfChannels()
        {
            m_ErrorProvider.Clear();
            Utils.ErrorIdWavelengthSwitching result = Utils.CheckWavelengthSwitching(m_Detector, m_EditMethod);
            if (result != Utils.ErrorIdWavelengthSwitching.Err_MoreThanOneChannel_OneIncludedWavelengthSwitching)
            {
                return;
            }
            m_ErrorProvider.SetError(m_ChannelsGrid, Properties.Resources.Err_WavelengthSwitching_For_SingleChannelOnly);
        }

        /// <summary>
        /// Supplies the plug-in used for time table and scan page control, baseline and autozero
        /// steps, scan parameter removal and the reference channel test.
        /// </summary>
        internal void Init(PlugIn plugin)
        {
            m_PlugIn = plugin;
        }

        /// <summary>
        /// Counts active editors. CountActivatedChannels() == 1 in Channel_ActivationChanged relies
        /// on this count being up to date when the event fires.
        /// </summary>
        private uint CountActivatedChannels()
        {
            uint activatedChannel = 0;
            foreach (var channel in m_ChannelsGrid.ChannelsEditors)
            {
                if (channel.Activated)
                {
                    ++activatedChannel;
                }
            }
            return activatedChannel;
        }

        /// <summary>
        /// Uses the largest listed rate when the rate symbol has an error-severity constraint or
        /// the combo box is empty; otherwise it uses the current rate. A FormatException from
        /// unparsable text is swallowed. Updates are resumed and all errors cleared whichever path
        /// ran.
        /// </summary>
        private void UpdateProposedAcquisitionParameters()
        {
            NumericFormatInfo formatInfo = new NumericFormatInfo();
            formatInfo.UseUnits = true;
            try
            {
                if ((m_DcrController.SymbolValue.ConstraintError.HasError &&
                     (m_DcrController.SymbolValue.ConstraintError.Severity == ConstraintErrorSeverity.Error)) ||
                    (string.IsNullOrEmpty(m_ComboBoxDcr.Text)))
                {
                    UpdateProposedAcquisitionParametersToMaxPossibleDcr();
                }
                else
                {
                    UpdateProposedAcquisitionParametersToCurrentSelectedDcr();
                }
            }
            catch (FormatException)
            {
                // can happen, if user types wrong stuff in combo box
            }
            finally
            {
                SuspendApplyAcquisitionParameters = false;
            }

            ResetErrors();
            m_ErrorProvider.Clear();
        }

        private void UpdateProposedAcquisitionParametersToCurrentSelectedDcr()
        {
            SuspendApplyAcquisitionParameters = true;

            m_DcrCalculator.CalcFromDcr(m_ComboBoxDcr.Text);
            m_TextBoxPeakWidth.Text = m_DcrCalculator.GetPeakWidthBindingValue(FormatInfo.DefaultFormat);
            m_TextBoxResponseTime.Text = m_DcrCalculator.GetResponseTimeBindingValue(FormatInfo.DefaultFormat);
        }

        /// <summary>
        /// Takes the last item in the rate list and derives response time and peak width from it.
        /// With an empty list the index becomes -1, which clears the selection.
        /// </summary>
        private void UpdateProposedAcquisitionParametersToMaxPossibleDcr()
        {
            SuspendApplyAcquisitionParameters = true;

            m_ComboBoxDcr.SelectedIndex = m_ComboBoxDcr.Items.Count - 1;
            m_DcrCalculator.CalcFromDcr(m_ComboBoxDcr.Text);
            m_TextBoxPeakWidth.Text = m_DcrCalculator.GetPeakWidthBindingValue(FormatInfo.DefaultFormat);
            m_TextBoxResponseTime.Text = m_DcrCalculator.GetResponseTimeBindingValue(FormatInfo.DefaultFormat);
        }

        /// <summary>
        /// The null checks let this run before Initialize has created the controllers.
        /// </summary>
        private void ResetErrorPeakWidth()
        {
            if (m_PeakWidthController != null && m_PeakWidthController.SymbolValue != null)
            {
                m_PeakWidthController.SymbolValue.ConstraintError.ResetError();
            }
        }

        private void ResetErrorResponseTime()
        {
            if (m_ResponseTimeController != null && m_ResponseTimeController.SymbolValue != null)
            {
                m_ResponseTimeController.SymbolValue.ConstraintError.ResetError();
            }
        }

        private void ResetErrorDcr()
        {
            if (m_DcrController != null && m_DcrController.SymbolValue != null)
            {
                m_DcrController.SymbolValue.ConstraintError.ResetError();
            }
        }        

        /// <summary>
        /// Clears the constraint errors of all three acquisition values.
        /// </summary>
        private void ResetErrors()
        {
            ResetErrorDcr();
            ResetErrorResponseTime();
            ResetErrorPeakWidth();
        }

        /// <summary>
        /// Shows or hides the response time, peak width, link, defaults and help controls together
        /// with the grid's acquisition times, all from one flag.
        /// </summary>
        private void UpdateControls()
        {
            m_LabelResponseTime.Visible = m_ShowAdvancedControls;
            m_TextBoxResponseTime.Visible = m_ShowAdvancedControls;
            m_RangeLabelResponseTime.Visible = m_ShowAdvancedControls;

            m_lblNarrowestPeakWidth.Visible = m_ShowAdvancedControls;
            m_TextBoxPeakWidth.Visible = m_ShowAdvancedControls;
            m_RangeLabelPeakWidth.Visible = m_ShowAdvancedControls;

            m_CheckBoxLinkAllParameters.Visible = m_ShowAdvancedControls;
            m_LabelDisabledLink.Visible = m_ShowAdvancedControls;

            m_btnApplyDefaults.Visible = m_ShowAdvancedControls;
            m_linkLabelLearnMore.Visible = m_ShowAdvancedControls;

            m_ChannelsGrid.AcquisitionTimesVisible = m_ShowAdvancedControls;
        }

        /// <summary>
        /// Deletes steps only while the method's device view session is open; otherwise nothing is
        /// removed.
        /// </summary>
        private void DeleteAllSteps(StepType stepType)
        {
            if ((m_EditMethod != null) && (m_EditMethod.IsDeviceViewSessionOpen))
            {
                IList<ISymbolStep> symbolSteps = GetPageSteps(stepType);

                foreach (ISymbolStep symbolStep in symbolSteps)
                {
                    symbolStep.Remove();
                }
            }
        }

        /// <summary>
        /// A field changes only when its bit is set in both the reasons and the pattern. Turning on
        /// channel 1 also marks its acquisition times for reset, because activation does not set
        /// them. The rate is reset only for DefaultDcr, or for DcrRecord with an empty box.
        /// Response time and peak width are then recomputed from whatever rate remains. Baseline
        /// and scan changes need m_PlugIn.
        /// </summary>
        private void ApplyDefaults(NonDefaultReason reason, NonDefaultReason fieldsToChange)
        {            
            ResetErrors();

            // Acq on off, first channel
            IList<IChannelEditor> channelEditors = m_ChannelsGrid.ChannelsEditors;

            for (int i = 0; i < channelEditors.Count; i++)
            {
                if (IsFlagSet(reason, fieldsToChange, NonDefaultReason.FirstChannelOnly))
                {
                    if (i == 0 && !channelEditors[i].Activated)
                    {
                        channelEditors[i].Activated = true;
                        // If First is switched on, AcqOn and AcqOff seem to be switched off unexpected, because it is not connected to Activated.
                        reason |= NonDefaultReason.AcqOn | NonDefaultReason.AcqOff;
                    }
                    else if (i > 0)
                    {
                        // Every channel after the first is switched off.
                        channelEditors[i].Activated = false;
                    }
                }

                if (channelEditors[i].Activated)
                {
                    if (IsFlagSet(reason, fieldsToChange, NonDefaultReason.AcqOn))
                    {
                        channelEditors[i].AcquisitionOnEditor.SetDefault();
                    }

                    if (IsFlagSet(reason, fieldsToChange, NonDefaultReason.AcqOff))
                    {
                        channelEditors[i].AcquisitionOffEditor.SetDefault();
                    }
                }
            }

            // DCR, Response Time, Peak Width
            if (IsFlagSet(reason, fieldsToChange, NonDefaultReason.DefaultDcr) ||
                (IsFlagSet(reason, fieldsToChange, NonDefaultReason.DcrRecord) && m_ComboBoxDcr.Text == string.Empty))
            {
                ITypeNumeric dcrTypeNumeric = m_DcrSymbol.ValueType as ITypeNumeric;

                if (dcrTypeNumeric != null)
                {
                    // This sequence has to be in the order below!
                    // Set m_ComboBoxDcr.Text to default
                    m_ComboBoxDcr.Text = dcrTypeNumeric.ToString(DefaultDcr, FormatInfo.DefaultFormat);
                }
            }

            if ((IsFlagSet(reason, fieldsToChange, NonDefaultReason.DcrRecord)) ||
                (IsFlagSet(reason, fieldsToChange, NonDefaultReason.DefaultDcr)))
            {
                // update ResponseTime and PeakWidth
                m_DcrCalculator.CalcFromDcr(m_ComboBoxDcr.Text);
                m_TextBoxPeakWidth.Text = m_DcrCalculator.GetPeakWidthBindingValue(FormatInfo.DefaultFormat);
                m_TextBoxResponseTime.Text = m_DcrCalculator.GetResponseTimeBindingValue(FormatInfo.DefaultFormat);
            }

            // TimeTables
            if (IsFlagSet(reason, fieldsToChange, NonDefaultReason.TimeTableSteps))
            {
                DeleteAllSteps(StepType.TimeTableOnly);
            }

            // Baseline Behavior
            if (IsFlagSet(reason, fieldsToChange, NonDefaultReason.DefaultBaselineBehavior))
            {
                m_PlugIn.CreateOrReplaceStepBaselineBehavior(m_Page, BaselineBehaviorMode.Append);
            }

            // Scan Parameters
            if (IsFlagSet(reason, fieldsToChange, NonDefaultReason.ScanParameters))
            {
                m_PlugIn.DeleteAllScanParameters();
            }
        }

        /// <summary>
        /// Builds the prompt for the fields present in both masks. Listed settings are wrapped in
        /// the "this will reset" header and the "to their defaults" footer. The first-channel
        /// notice is added outside that wrapper. Returns an empty string when neither applies, and
        /// callers treat that as "nothing to ask".
        /// </summary>
        internal string GetUserMessageNonDefaultFields(NonDefaultReason reason, NonDefaultReason fieldsToCheck)
        {
            StringBuilder settings = new StringBuilder();

            if (IsFlagSet(reason, fieldsToCheck, NonDefaultReason.DefaultDcr))
            {
                settings.AppendLine(Mivotor.DDK.V2.VVWD.EditorPlugIn.Properties.Resources.Change_Dcr);
            }

            if (IsFlagSet(reason, fieldsToCheck, NonDefaultReason.DcrRecord))
            {
                settings.AppendLine(Mivotor.DDK.V2.VVWD.EditorPlugIn.Properties.Resources.Change_DcrRecord);
            }

            if (IsFlagSet(reason, fieldsToCheck, NonDefaultReason.AcqOn))
            {
                settings.AppendLine(Mivotor.DDK.V2.VVWD.EditorPlugIn.Properties.Resources.Change_AcqOn);
            }

            if (IsFlagSet(reason, fieldsToCheck, NonDefaultReason.AcqOff))
            {
                settings.AppendLine(Mivotor.DDK.V2.VVWD.EditorPlugIn.Properties.Resources.Change_AcqOff);
            }

            if (IsFlagSet(reason, fieldsToCheck, NonDefaultReason.TimeTableSteps))
            {
                settings.AppendLine(Mivotor.DDK.V2.VVWD.EditorPlugIn.Properties.Resources.Change_TimeTableSteps);
            }

            if (IsFlagSet(reason, fieldsToCheck, NonDefaultReason.DefaultBaselineBehavior))
            {
                settings.AppendLine(Mivotor.DDK.V2.VVWD.EditorPlugIn.Properties.Resources.Change_DefaultBaselineBehavior);
            }

            if (IsFlagSet(reason, fieldsToCheck, NonDefaultReason.ScanParameters))
            {
                settings.AppendLine(Mivotor.DDK.V2.VVWD.EditorPlugIn.Properties.Resources.Change_ScanParameters);
            }

            StringBuilder message = new StringBuilder();
            if (settings.Length > 0)
            {
                message.AppendLine(Mivotor.DDK.V2.VVWD.EditorPlugIn.Properties.Resources.ApplyDefaultThisWillReset);
                message.Append(settings);
                message.AppendLine(Mivotor.DDK.V2.VVWD.EditorPlugIn.Properties.Resources.ApplyDefaultPropertiesToTheirDefaults);
            }

            if (IsFlagSet(reason, fieldsToCheck, NonDefaultReason.FirstChannelOnly))
            {
                message.AppendLine(Mivotor.DDK.V2.VVWD.EditorPlugIn.Properties.Resources.ApplyDefaultOnlyFirstChannelActivated);
            }

            if (settings.Length > 0 || IsFlagSet(reason, fieldsToCheck, NonDefaultReason.FirstChannelOnly))
            {
                message.AppendLine(Mivotor.DDK.V2.VVWD.EditorPlugIn.Properties.Resources.ApplyDefaultDoYouWantToProceed);
                return message.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// True only when the flag is set in both values. Example: reasons AcqOn|DcrRecord with
        /// DefaultsButtonPattern give true for AcqOn and false for TimeTableSteps, which the
        /// pattern lacks.
        /// </summary>
        private bool IsFlagSet(NonDefaultReason variable1, NonDefaultReason variable2, NonDefaultReason flag)
        {
            return ((variable1 & flag) == flag) && ((variable2 & flag) == flag);
        }

        /// <summary>
        /// True when any channel after the first is active. Example: only channel 1 gives false;
        /// channels 1 and 3, or channel 2 alone, give true.
        /// </summary>
        public bool MultiWavelengthModeRequired
        {
            get
            {
                for (int i = 0; i < m_ChannelsGrid.ChannelsEditors.Count; i++)
                {
                    if (m_ChannelsGrid.ChannelsEditors[i].Activated && i > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True when the symbol is the detector itself or one of its channels. False for null input
        /// or a detector without channels.
        /// </summary>
        private bool BelongsToDetector(ISymbol propertyParent)
        {
            if ((propertyParent != null) && (m_Detector != null) && (m_Detector.Channels != null))
            {
                if ((propertyParent == m_Detector.Symbol) ||
                    (m_Detector.Channels.FirstOrDefault(elem => elem.Symbol == propertyParent) != null))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads the public static fields of the given type; const fields are included. With
        /// ChannelProperties this gives the list {"Wavelength"}. Returns null for a null type.
        /// </summary>
        private IList<string> GetPropertyNames(Type propertyContainerClassType)
        {
            if (propertyContainerClassType == null)
            {
                return null;
            }

            List<string> names = new List<string>();
            FieldInfo[] fieldsInfo = propertyContainerClassType.GetFields(BindingFlags.Public | BindingFlags.Static);
            foreach (FieldInfo fieldInfo in fieldsInfo)
            {
                names.Add(fieldInfo.GetValue(null).ToString());
            }
            return names;
        }

        /// <summary>
        /// Collects steps in any stage whose symbol name is listed in ChannelProperties and whose
        /// parent is the detector or one of its channels. TimeTableOnly skips the "InstrumentSetup"
        /// stage. Returns an empty list when there is no method.
        /// </summary>
        private IList<ISymbolStep> GetPageSteps(StepType stepType)
        {
            List<ISymbolStep> symbolSteps = new List<ISymbolStep>();
            if (m_EditMethod == null)
            {
                return symbolSteps;
            }

            IList<string> propertyNames = GetPropertyNames(typeof(ChannelProperties));
            if (propertyNames == null || propertyNames.Count == 0)
            {
                return symbolSteps;
            }

            foreach (IStage stage in m_EditMethod.Stages)
            {
                if (stepType == StepType.TimeTableOnly && stage.Name == "InstrumentSetup")
                {
                    continue;
                }

                foreach (ITimeStep timeStep in stage.TimeSteps)
                {
                    foreach (ISymbolStep symbolStep in timeStep.SymbolSteps)
                    {
                        var selectedSteps =
                            from item in propertyNames
                            where item == symbolStep.Symbol.Name && BelongsToDetector(symbolStep.Symbol.Parent)
                            select symbolStep;

                        symbolSteps.AddRange(selectedSteps);
                    }
                }
            }

            return symbolSteps;
        }

        /// <summary>
        /// False when any of the three values has an error-severity constraint, or the grid has a
        /// provider error. Warnings alone leave it true.
        /// </summary>
        private bool ErrorProvidersHaveOnlyWarnings()
        {
            bool returnValue = true;
            if ((m_DcrController.SymbolValue.ConstraintError.HasError && (m_DcrController.SymbolValue.ConstraintError.Severity == ConstraintErrorSeverity.Error))
                || (m_ResponseTimeController.SymbolValue.ConstraintError.HasError && (m_ResponseTimeController.SymbolValue.ConstraintError.Severity == ConstraintErrorSeverity.Error))
                || (m_PeakWidthController.SymbolValue.ConstraintError.HasError && (m_PeakWidthController.SymbolValue.ConstraintError.Severity == ConstraintErrorSeverity.Error))
                || (!string.IsNullOrEmpty(m_ErrorProvider.GetError(m_ChannelsGrid))))
            {
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// When the rate box validates and only warnings are present, the three constraint errors
        /// are cleared. e.Cancel is never set, so focus always moves on.
        /// </summary>
        private void m_ComboBoxDcr_Validating(object sender, CancelEventArgs e)
        {
            if (ErrorProvidersHaveOnlyWarnings())
            {
                ResetErrors();
            }
        }       

        /// <summary>
        /// While typing, linked values are recomputed only when the text parses to a rate that
        /// exactly matches a record. For example, typing "2" on the way to "20" recomputes only if
        /// 2 is itself a record. Warnings are re-run on every change.
        /// </summary>
        private void m_ComboBoxDcr_TextChanged(object sender, EventArgs e)
        {
            if (SuspendApplyAcquisitionParameters)
            {
                return;
            }

            double dcr;
            if (m_CheckBoxLinkAllParameters.Checked &&
                (double.TryParse(m_ComboBoxDcr.Text, NumberStyles.Float, CultureInfo.CurrentCulture.NumberFormat, out dcr)) && IsDcrInRecordList(dcr))
            {
                DcrChangedLinkAllParametersChecked();
            }

            ValidateDCR_ResponseTime();
        }        

        /// <summary>
        /// Exact double comparison against each record's rate.
        /// </summary>
        private bool IsDcrInRecordList(double dcr)
        {
            foreach (var iter in m_DcrCalculator.DcrRecordsEx)
            {
                if (iter.DataCollectionRate == dcr)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sets the "invalid value" error on the rate symbol when the text parses but matches no
        /// record. Text that does not parse is not flagged here.
        /// </summary>
        private void ValidateDcrTextBoxValue()
        {
            // flag a data collection rate that is not in the list of records
            double responseTime;
            if (double.TryParse(m_ComboBoxDcr.Text, NumberStyles.Float, CultureInfo.CurrentCulture.NumberFormat, out responseTime))
            {
                if (IsDcrInRecordList(responseTime) == false)
                {
                    m_DcrController.SymbolValue.ConstraintError.SetError(Properties.Resources.Err_Dcr_Invalid_Value);
                }
            }
        }
    }
}
