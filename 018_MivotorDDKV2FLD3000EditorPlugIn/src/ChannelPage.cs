/*
 * Edits a detector's channels inside an instrument method: a channel grid where channels are
 * activated and their properties and acquisition times set, plus a data-collection panel that
 * links peak width, response time, data collection rate (DCR) and lamp mode. Initialize must run
 * before anything else, because every handler relies on the page, the edit method and the
 * controllers it creates. Each page enter rebuilds the list of active channels and picks the
 * layout: the DCR panel for exactly one channel, the multi-channel panel for more. It also
 * attaches validation handlers, which page validation detaches again. Acquisition on/off times are
 * kept equal across active channels through shared fields and a re-entrancy flag, and the lamp
 * mode is checked against DCR limits of 20 and 100.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.FLD3000.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.FLD3000.EditorPlugIn
{
    public partial class ChannelPage : UserControl, IInitPage
    {
        /// <summary>
        /// Snapshot of one active channel's grid row, built by GetChannelGridRawValues: the channel
        /// name and one numeric symbol value per edited property, in the order of the
        /// propertiesToEdit list.
        /// </summary>
        public class ChannelGridLineRowValues
        {
            internal string ChannelName;
            internal IList<INumericSymbolValue> SymbolValues;
        }

        private IPage m_Page;
        private readonly IDetector m_Detector;
        private INumericProperty m_ResponseTimeSymbol;
        private INumericProperty m_DcrSymbol;
        private DcrCalculator m_DcrCalculator;
        private IEditMethod m_EditMethod;
        /// <summary>
        /// Editors of the currently activated channels. GetActiveChannels rebuilds this list on
        /// page enter and ChannelActivationChanged keeps it current; whether it holds one entry or
        /// more decides which panel is shown.
        /// </summary>
        readonly List<IChannelEditor> m_ActiveChannels;
        /// <summary>
        /// Set while PageEnterEvent writes a computed peak width into the text box.
        /// UpdateProposedAcquisitionParameters then only compares the combos with the
        /// recommendation instead of overwriting them.
        /// </summary>
        bool m_UpdateOfDcrByProgram;
        readonly IList<ChannelGridColumnInfo> m_PropertiesToEdit;
        /// <summary>
        /// Shared acquisition on/off times that are copied to every active channel. The detector
        /// constructor starts both at 0.0.
        /// </summary>
        double? m_AcqOn;
        double? m_AcqOff;
        /// <summary>
        /// Re-entrancy guard. It is true while this class itself writes acquisition times into
        /// editors, and from ActivatedChanging until ActivatedChanged, so the acquisition
        /// PropertyChanged handlers ignore those changes.
        /// </summary>
        bool m_EventTriggeredByProgram;
        readonly bool m_IsRs;
        /// <summary>
        /// True while the multi-channel layout is shown. It makes repeated
        /// ChangeDataCollectionRateLayout calls for the same mode do nothing.
        /// </summary>
        bool m_DataCollectionRateControlsDisabled;
        readonly bool m_Is2NdPmtAvailable;
        /// <summary>
        /// True after UpdateProposedAcquisitionParameters has changed the lamp mode itself and
        /// marked the combo. CheckLampModeAgainstDcr then leaves the marking alone; a user
        /// lamp-mode selection or unchecking the recommendation box resets the flag.
        /// </summary>
        bool m_WarningSetByProgram;
        /// <summary>
        /// Lets the EditMethod-mode default activation of the first channel happen on the first
        /// page enter only.
        /// </summary>
        bool m_FirstTimePageEnterEvent;
        TimetablePage m_TimeTable;

        /// <summary>
        /// DCR above 20 is too high for the long-life lamp mode, and DCR above 100 is too high for
        /// standard. The three lamp mode constants are compared with the lamp mode controller's
        /// ValueAsDouble.
        /// </summary>
        const double MaxDcrByLongLifeLampMode = 20.0;
        const double MaxDcrByStandardLampMode = 100.0;
        const double LampModeLongLife = 3.0;
        const double LampModeStandard = 2.0;
        const double LampModeHighPower = 1.0;
        /// <summary>
        /// Display texts written into the lamp mode combo's Text when the lamp mode is changed by
        /// code.
        /// </summary>
        const string StandardLampMode = "Standard";
        const string HighPowerLampMode = "HighPower";

        readonly Color m_WarningColor;

        readonly PlugIn m_PlugIn;

        IList<IChannelDescription> m_ChannelDescriptions;
        /// <summary>
        /// The with-unit format fills the recommendation labels. The format without unit produces
        /// the text written into, and compared with, the DCR and response time combos.
        /// </summary>
        readonly NumericFormatInfo m_FormatInfoWithUnit;
        readonly FormatInfo m_FormatInfoWithoutUnit;

        PropertyStepTextController m_ResponseTimeController;
        PropertyStepTextController m_DcrController;

        /// <summary>
        /// Constraint errors of the response time and DCR symbol values.
        /// AttachToSymbolValueChangedEvents captures them and the validation handlers set or reset
        /// them.
        /// </summary>
        IConstraintError m_ResponseTimeConstraintError;
        IConstraintError m_DcrConstraintError;

        /// <summary>
        /// Throws ArgumentNullException for a null detector or property list. plugIn may be null,
        /// because PageValidationEvent checks it before use; isPmt records whether a second PMT is
        /// available.
        /// </summary>
        public ChannelPage(IDetector detector, IList<ChannelGridColumnInfo> propertiesToEdit, bool isRs, bool isPmt, PlugIn plugIn)
        {
            if (detector == null)
                throw new ArgumentNullException("detector");
            if (propertiesToEdit == null)
                throw new ArgumentNullException("propertiesToEdit");
            m_Detector = detector;
            m_PropertiesToEdit = propertiesToEdit;
            m_ActiveChannels = new List<IChannelEditor>();
            m_EventTriggeredByProgram = false;
            m_AcqOn = 0.0;
            m_AcqOff = 0.0;
            m_IsRs = isRs;
            m_Is2NdPmtAvailable = isPmt;

            InitializeComponent();

            // Gives lamp-mode warnings an exclamation icon so they look different from
            // m_ErrorProvider errors. This must follow InitializeComponent, which creates the
            // provider.
            m_WarningProvider.Icon = new Icon(Resources.Exclamation, 16, 16);

            m_WarningColor = Color.FromArgb(255, 255, 128);
            m_WarningSetByProgram = false;
            m_FirstTimePageEnterEvent = true;
            m_PlugIn = plugIn;
            m_FormatInfoWithUnit = new NumericFormatInfo { UseUnits = true, UseNames = false };
            m_FormatInfoWithoutUnit = FormatInfo.DefaultFormat;
        }

        /// <summary>
        /// Builds the controls only. Detector stays null, so Initialize throws
        /// InvalidOperationException on an instance made this way.
        /// </summary>
        public ChannelPage()
        {
            InitializeComponent();
        }
        public IDetector Detector
        {
            get { return m_Detector; }
        }

        /// <summary>
        /// Wires the page and edit method, then builds the DCR/response-time controllers, the
        /// channel grid and the page visibility, in that order. The page is cast to
        /// IPageHelpSupport and used without a null check, so it must implement that interface.
        /// </summary>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            // Add the page help topic id
            (page as IPageHelpSupport).TopicId = Mivotor.Chromeleon.Help.HelpTopicId.TheInstrumentComponentChannelsPage;

            if (Detector == null)
                throw new InvalidOperationException("page has no detector specified. Please use the constructor that takes a detector object");

            m_Page = page;
            m_EditMethod = editMethod;
            m_DataCollectionRateControlsDisabled = false;

            m_Page.Component.PageEnterEvent += PageEnterEvent;

            // Detector selection is tracked only in EditMethod mode. In other modes
            // UpdatePageVisible runs once below.
            if (editMethod.Mode == EditMode.EditMethod)
                Detector.SelectedChanged += DetectorSelectedChanged;

            m_Page.Component.PageValidationEvent += PageValidationEvent;

            if (editMethod.Mode == EditMode.EditMethod)
                m_Page.Enabled = true;

            InitDcrAndResponseTime();
            InitChannelsGrid();
            UpdatePageVisible();

            m_Page.Component.Symbol.Child("MultiChannelPerformance");

            // The RS variant hides the multi-channel panel and disables its editor component for
            // good. Later enable calls for it are also limited to RS-specific paths.
            if (m_IsRs)
            {
                m_PanelMultiChannel.Enabled = false;
                m_PanelMultiChannel.Visible = false;
                coboMultiChanPerfrom.Controller.EditorComponent.Enabled = false;
            }
        }

        /// <summary>
        /// Resolves the response time and DCR symbols, wraps their combos in
        /// PropertyStepTextControllers and fills the combos with the calculator's preferred values.
        /// The calculator must exist before the peak-width text is set, because setting that text
        /// raises TextChanged, which runs UpdateProposedAcquisitionParameters against
        /// m_DcrCalculator.
        /// </summary>
        void InitDcrAndResponseTime()
        {
            m_ResponseTimeSymbol = m_Page.Component.Symbol.Child("ResponseTime") as INumericProperty;
            m_DcrSymbol = m_Page.Component.Symbol.Child("Data_Collection_Rate.Nominal") as INumericProperty;

            m_ResponseTimeController = new PropertyStepTextController(m_Page.Component, m_ResponseTimeCobo, m_ResponseTimeSymbol);
            m_DcrController = new PropertyStepTextController(m_Page.Component, m_DataCollectionRateCobo, m_DcrSymbol);

            m_DcrCalculator = new DcrCalculator(m_ResponseTimeSymbol, m_DcrSymbol, m_IsRs);

            // The detector receives this same calculator instance, so code that works through the
            // detector uses the same symbols and RS setting.
            Detector.DcrCalculator = m_DcrCalculator;

            m_DcrCalculator.FillComboWithPreferredDcrValues(m_DataCollectionRateCobo);
            m_DcrCalculator.FillComboWithPreferredRetentionTimeValues(m_ResponseTimeCobo);

            m_TextBoxPeakwidth.Text = m_DcrCalculator.PeakWidthBindingValue;
            m_RangePeakWidth.Text = m_DcrCalculator.PeakWidthRangeBindingValue;
        }

        void InitChannelsGrid()
        {
            // the channel description list instance from the detector may not be modified, thus we have to clone it
            m_ChannelDescriptions = new List<IChannelDescription>(Detector.Channels);
            // During program session, all channels must be switched off
            if (m_ChannelDescriptions.Count > 0 && m_EditMethod.Mode == EditMode.EditMethod)
            {
                // In EditMethod mode every channel starts inactive before the grid is built. The
                // first page enter then activates channel 0 alone.
                for (int i = 0; i < m_ChannelDescriptions.Count; i++)
                {
                    m_ChannelDescriptions[i].InitiallyActivated = false;
                }
            }
            m_channelGridControl.Init(m_Page.Component, m_ChannelDescriptions, m_PropertiesToEdit);

            // Each editor reports activation in two steps: ActivatedChanging raises the guard and
            // ActivatedChanged updates the active list. Its acquisition on/off values also feed
            // the time-sync handlers.
            foreach (IChannelEditor editor in m_channelGridControl.ChannelsEditors)
            {
                editor.ActivatedChanged += ChannelActivationChanged;
                editor.ActivatedChanging += ChannelActivationIsChanging;
                editor.AcquisitionOnEditor.AcquisitionTimeValue.PropertyChanged += AcquisitionTimeOnValue_PropertyChanged;
                editor.AcquisitionOffEditor.AcquisitionTimeValue.PropertyChanged += AcquisitionTimeOffValue_PropertyChanged;
            }

            m_channelGridControl.PropertyValueChanged += ChannelGridControl_PropertyValueChanged;
            m_channelGridControl.AcquisitionTimesVisible = m_AcquisitionTimesVisible.Checked;

            // Only a timetable page set before this call gets the editors here. A later
            // SetTimetablePage call does not pass them on.
            if (m_TimeTable != null)
                m_TimeTable.ChannelEditors = m_channelGridControl.ChannelsEditors;
        }

        /// <summary>
        /// Stores the timetable page that this page activates, deactivates and checks for
        /// consistency when channels change.
        /// </summary>
        internal void SetTimetablePage(TimetablePage page)
        {
            m_TimeTable = page;
        }
        /// <summary>
        /// With exactly one active channel and recommended values in use, the peak width must
        /// parse, or validation fails on the text box. The timetable follows whether any channel is
        /// active, and in Device mode the plug-in creates commands. The validation handlers
        /// attached on page enter are detached last, so they live only from page enter to
        /// validation.
        /// </summary>
        void PageValidationEvent(object sender, PageValidationArgs e)
        {
            if (m_ActiveChannels.Count == 1 && m_CheckBoxUseRecommendedValues.Checked)
            {
                double peakWidth;
                Exception exceptPW = DcrCalculator.TryParsePeakWidth(m_TextBoxPeakwidth.Text, out peakWidth);
                if (exceptPW != null)
                {
                    e.Fail(exceptPW.Message, m_TextBoxPeakwidth);
                }
            }

            if (m_TimeTable != null)
            {
                if (m_ActiveChannels.Count > 0)
                    m_TimeTable.ActivatePage();
                else
                    m_TimeTable.DeactivatePage();
            }

            if (m_PlugIn != null && m_Page.Component.EditMethod.Mode == EditMode.Device)
                m_PlugIn.CreateCommands(m_Page);

            // Detach from the symbol events done in the PageEnterEvent
            DetachToSymbolValueChangedEvents();
        }

        void DetectorSelectedChanged(object sender, EventArgs e)
        {
            UpdatePageVisible();
        }

        /// <summary>
        /// Ignores changes made by this class, senders that are not numeric symbol values, and null
        /// values. Otherwise it stores the new off time and writes it into every active channel
        /// under the guard, so their own PropertyChanged events return early. For example, setting
        /// off = 10 on channel A while B and C are active gives B and C off = 10 and m_AcqOff = 10.
        /// </summary>
        void AcquisitionTimeOffValue_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (m_EventTriggeredByProgram)
                return;
            var val = sender as INumericSymbolValue;
            if (val == null)
                return;
            if (!val.Value.HasValue)
                return;
            m_EventTriggeredByProgram = true;
            m_AcqOff = val.Value;

            foreach (var editor in m_ActiveChannels)
            {
                editor.AcquisitionOffEditor.AcquisitionTimeValue.Value = m_AcqOff;
            }
            m_EventTriggeredByProgram = false;
            m_channelGridControl.Refresh();
        }

        /// <summary>
        /// Same propagation as the off-time handler, but for the acquisition start time and
        /// m_AcqOn.
        /// </summary>
        void AcquisitionTimeOnValue_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (m_EventTriggeredByProgram)
                return;
            var val = sender as INumericSymbolValue;
            if (val == null)
                return;
            if (!val.Value.HasValue)
                return;
            m_EventTriggeredByProgram = true;
            m_AcqOn = val.Value;

            foreach (var editor in m_ActiveChannels)
            {
                editor.AcquisitionOnEditor.AcquisitionTimeValue.Value = m_AcqOn;
            }
            m_EventTriggeredByProgram = false;
            m_channelGridControl.Refresh();
        }

        /// <summary>
        /// Raises the guard for the span of an activation change. ChannelActivationChanged clears
        /// it again at its start.
        /// </summary>
        void ChannelActivationIsChanging(object sender, EventArgs e)
        {
            m_EventTriggeredByProgram = true;
        }

        /// <summary>
        /// Runs the condition checks for the changed row in order and stops at the first one that
        /// returns false. The minimum emission wavelength check depends on RS, then the
        /// excitation/emission difference is checked. PMT limits are checked only when a second PMT
        /// exists, and filter-wheel limits only on RS.
        /// </summary>
        void ChannelGridControl_PropertyValueChanged(object sender, ChannelGridPropertyChangedArgs e)
        {
            if (!ConditionChecker.CheckEmWavelengthMinimum(m_channelGridControl.GetSymbolValue("EmWavelength", e.ChannelIndex) as INumericSymbolValue, m_IsRs))
                return;
            if (!ConditionChecker.CheckDifferenceExEmWavelength(m_channelGridControl.GetSymbolValue("ExWavelength", e.ChannelIndex) as INumericSymbolValue,
                                                               m_channelGridControl.GetSymbolValue("EmWavelength", e.ChannelIndex) as INumericSymbolValue, false))
                return;
            if (m_Is2NdPmtAvailable)
                if (!ConditionChecker.CheckPmtLimitations(m_channelGridControl.GetSymbolValue("EmWavelength", e.ChannelIndex) as INumericSymbolValue,
                                                m_channelGridControl.GetSymbolValue("PMT", e.ChannelIndex) as INumericSymbolValue))
                    return;
            if (m_IsRs)
                ConditionChecker.CheckFilterWheelLimitations(m_channelGridControl.GetSymbolValue("FilterWheel", e.ChannelIndex) as INumericSymbolValue,
                                                             m_channelGridControl.GetSymbolValue("EmWavelength", e.ChannelIndex) as INumericSymbolValue, false);
        }

        /// <summary>
        /// Clears errors and the lamp hint, then rebuilds the active list, which also switches the
        /// layout. In Device mode with one channel it derives the peak width from the current
        /// response time and DCR; a null result unchecks the recommendation box. With several
        /// channels it disables the DCR controls and enables the MCP controller. Validation
        /// handlers are attached at the end in every mode.
        /// </summary>
        void PageEnterEvent(object sender, PageEnterArgs e)
        {
            m_ErrorProvider.Clear();
            laRecommendedLampMode.Text = string.Empty;
            GetActiveChannels();
            if (m_EditMethod.Mode == EditMode.Device)
            {
                if (m_ActiveChannels.Count == 1)
                {
                    EnableDcrResponseTimeAndLampModeController(true);
                    if (m_IsRs)
                        EnableMcpController(false);

                    bool isRoundedValue = false;
                    var peakWitdh = m_DcrCalculator.GetPeakWidthFromDcrAndResponseTime(m_ResponseTimeController.ValueAsDouble, m_DcrController.ValueAsDouble, ref isRoundedValue);
                    if (peakWitdh == null)
                        m_CheckBoxUseRecommendedValues.Checked = false;
                    else
                    {
                        // The flag must be set before the text and the Checked assignment, since
                        // both raise handlers that reach UpdateProposedAcquisitionParameters.
                        // While it is set, that method only verifies the combos against the
                        // recommendation and unchecks the box on a mismatch.
                        m_UpdateOfDcrByProgram = true;
                        m_TextBoxPeakwidth.Text = peakWitdh;
                        m_CheckBoxUseRecommendedValues.Checked = isRoundedValue;
                        m_UpdateOfDcrByProgram = false;
                    }

                    CheckLampModeAgainstDcr();
                }
                else if (m_ActiveChannels.Count > 1)
                {
                    EnableDcrResponseTimeAndLampModeController(false);
                    EnableMcpController(true);
                }
            }
            else if (m_EditMethod.Mode == EditMode.EditMethod)
            {
                if (m_EditMethod.IsDeviceViewSessionOpen)
                {
                    if (m_IsRs)
                        coboMultiChanPerfrom.Controller.EditorComponent.Enabled = false;
                    CheckLampModeAgainstDcr();
                }

                // Runs once per page instance. It activates the first channel and gives it default
                // acquisition times, which ChannelActivationChanged then takes as the shared
                // values.
                if (m_FirstTimePageEnterEvent)
                {
                    m_FirstTimePageEnterEvent = false;
                    if (m_channelGridControl.ChannelsEditors != null && m_channelGridControl.ChannelsEditors.Count > 0)
                    {
                        m_channelGridControl.ChannelsEditors[0].Activated = true;
                        m_channelGridControl.ChannelsEditors[0].AcquisitionOnEditor.SetDefault();
                        m_channelGridControl.ChannelsEditors[0].AcquisitionOffEditor.SetDefault();
                    }
                }
            }
            AttachToSymbolValueChangedEvents();
        }

        /// <summary>
        /// Shows the signal-parameter help form modally, owned by this control.
        /// </summary>
        void picBu_HelpFormPeak_Click(object sender, System.EventArgs e)
        {
            var helpForm = new SignalParameterHelpForm();
            helpForm.ShowDialog(this);
        }


        /// <summary>
        /// Clears the guard first, so later acquisition-time changes propagate again. An editor
        /// already in the active list is forced inactive and removed. A newly activated editor is
        /// added: the first one gets default times that become the shared values, and later ones
        /// copy the shared values. For example, with A active at on = 0 and off = 30, activating B
        /// sets B to 0 and 30.
        /// </summary>
        void ChannelActivationChanged(object sender, EventArgs e)
        {
            var editor = sender as IChannelEditor;
            // Make sure to only work on the event triggered by the program
            m_EventTriggeredByProgram = false;

            if (editor != null && m_ActiveChannels.Find(elem => elem.ChannelDescription.Symbol == editor.ChannelDescription.Symbol) != null)
            {
                // Undo the new value => The check box has be changed by the program, as the user only can change it by a right mouse click
                editor.Activated = false;
                m_ActiveChannels.Remove(editor);
            }
            else if (editor != null && editor.Activated)
            {
                m_ActiveChannels.Add(editor);
                if (m_ActiveChannels.Count == 1)
                {
                    editor.AcquisitionOnEditor.SetDefault();
                    editor.AcquisitionOffEditor.SetDefault();
                    // Value.Value throws when a default leaves a time null. The exception is
                    // swallowed, so the shared fields keep whatever they already held, possibly
                    // with only m_AcqOn updated.
                    try
                    {
                        m_AcqOn = editor.AcquisitionOnEditor.AcquisitionTimeValue.Value.Value;
                        m_AcqOff = editor.AcquisitionOffEditor.AcquisitionTimeValue.Value.Value;
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    editor.AcquisitionOnEditor.AcquisitionTimeValue.Value = m_AcqOn;
                    editor.AcquisitionOffEditor.AcquisitionTimeValue.Value = m_AcqOff;
                }
            }
            // More than one channel switches to the multi-channel layout and exactly one restores
            // the DCR panel. None disables the DCR controls, and on RS also the MCP controller.
            if (m_ActiveChannels.Count > 1)
                ChangeDataCollectionRateLayout(true);
            else if (m_ActiveChannels.Count == 1)
            {
                ChangeDataCollectionRateLayout(false);
                EnableDcrResponseTimeAndLampModeController(true);
            }
            else
            {
                EnableDcrResponseTimeAndLampModeController(false);
                if (m_IsRs)
                    EnableMcpController(false);
            }
            if (m_TimeTable != null)
                m_TimeTable.CheckTableConsistency(m_channelGridControl.ChannelsEditors);
        }

        /// <summary>
        /// Acts only while a device view session is open. Checking the box locks the DCR and
        /// response time combos and applies the recommendation; unchecking it unlocks them and
        /// removes errors, the program-set lamp warning and its hint.
        /// </summary>
        void CheckBoxUseRecommendedValues_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_Page.Component.EditMethod.IsDeviceViewSessionOpen) 
                return;
            EnableDisableAcquisitionParameterFields();
            if (m_CheckBoxUseRecommendedValues.Checked)
                UpdateProposedAcquisitionParameters();
            else if (!m_CheckBoxUseRecommendedValues.Checked)
            {
                m_ErrorProvider.Clear();
                m_WarningSetByProgram = false;
                laRecommendedLampMode.Text = string.Empty;
                m_LampModeController.BackColor = Color.White;
            }
        }

        void TextBoxPeakwidth_TextChanged(object sender, EventArgs e)
        {
            UpdateProposedAcquisitionParameters();
        }

        /// <summary>
        /// The calculator's peak-width setter throws FormatException on unparsable text. In that
        /// case the error is shown and both recommendation labels are blanked. On success the
        /// labels show the recommended response time and DCR with units. Only when the box is
        /// checked are the combos compared or overwritten.
        /// </summary>
        void UpdateProposedAcquisitionParameters()
        {
            try
            {
                m_DcrCalculator.PeakWidthBindingValue = m_TextBoxPeakwidth.Text;
            }
            catch (FormatException ex)
            {
                m_ErrorProvider.SetError(m_TextBoxPeakwidth, ex.Message);
                m_LabelRecommendedDCR.Text = string.Empty;
                m_LabelRecommendedResponseTime.Text = string.Empty;
                return;
            }
            m_ErrorProvider.Clear();
            m_LabelRecommendedResponseTime.Text = string.Format(Resources.RecommendedValueRespTime, m_DcrCalculator.GetResponseTimeBindingValue(m_FormatInfoWithUnit));
            m_LabelRecommendedDCR.Text = string.Format(Resources.RecommendedValueDcr, m_DcrCalculator.GetDcrBindingValue(m_FormatInfoWithUnit));
            if (m_CheckBoxUseRecommendedValues.Checked)
            {
                // A program-driven update must not change the user's values. A mismatch between a
                // combo and the recommendation, with commas in the response time text replaced by
                // dots, only unchecks the box.
                if (m_UpdateOfDcrByProgram)
                {
                    if (m_DataCollectionRateCobo.Text != m_DcrCalculator.GetDcrBindingValue(m_FormatInfoWithoutUnit) ||
                        m_ResponseTimeCobo.Text != m_DcrCalculator.GetResponseTimeBindingValue(m_FormatInfoWithoutUnit).Replace(",", "."))
                        m_CheckBoxUseRecommendedValues.Checked = false;
                }
                else
                {
                    //Code added for getting default lamp mode
                    m_DataCollectionRateCobo.Text = m_DcrCalculator.GetDcrBindingValue(m_FormatInfoWithoutUnit);
                    m_ResponseTimeCobo.Text = m_DcrCalculator.GetResponseTimeBindingValue(m_FormatInfoWithoutUnit);
                    // The first matching case wins. No lamp mode and DCR in (20, 100] gives
                    // Standard; no lamp mode and DCR > 100 gives HighPower. DCR > 100 with a mode
                    // other than HighPower is raised to HighPower and marked, and DCR > 20 with
                    // LongLife is lowered to Standard and marked. The earlier cases ensure
                    // ValueAsDouble.Value is only read when a value exists. Example: DCR 50 with
                    // LongLife skips the first three cases and ends as Standard; DCR 10 changes
                    // nothing.
                    if (m_DcrCalculator.GetDcr() > MaxDcrByLongLifeLampMode && m_DcrCalculator.GetDcr() <= MaxDcrByStandardLampMode && !m_LampModeController.Controller.ValueAsDouble.HasValue)
                    {
                        m_LampModeController.Text = StandardLampMode;
                        return;
                    }
                    if (m_DcrCalculator.GetDcr() > MaxDcrByStandardLampMode && !m_LampModeController.Controller.ValueAsDouble.HasValue)
                    {
                        m_LampModeController.Text = HighPowerLampMode;
                        return;
                    }
                    if (m_DcrCalculator.GetDcr() > MaxDcrByStandardLampMode && m_LampModeController.Controller.ValueAsDouble.Value != LampModeHighPower)
                    {
                        m_LampModeController.Text = HighPowerLampMode;
                        m_LampModeController.BackColor = m_WarningColor;
                        laRecommendedLampMode.Text = Resources.ToolTipLampModeChangedToHighPower;
                        // The color, hint and flag are set after Text, so a lamp-mode change
                        // handler that resets the flag runs before them. The flag then keeps
                        // CheckLampModeAgainstDcr from clearing this marking.
                        m_WarningSetByProgram = true;
                        return;
                    }
                    if (m_DcrCalculator.GetDcr() > MaxDcrByLongLifeLampMode && m_LampModeController.Controller.ValueAsDouble.Value == LampModeLongLife)
                    {
                        m_LampModeController.Text = StandardLampMode;
                        m_LampModeController.BackColor = m_WarningColor;
                        laRecommendedLampMode.Text = Resources.ToolTipLampModeChangedToStandard;
                        m_WarningSetByProgram = true;
                    }
                }
            }
        }

        /// <summary>
        /// Shows or hides the acquisition on/off columns of the grid.
        /// </summary>
        private void AcquisitionTimesVisible_CheckedChanged(object sender, EventArgs e)
        {
            m_channelGridControl.AcquisitionTimesVisible = m_AcquisitionTimesVisible.Checked;
        }

        /// <summary>
        /// A DCR selection change can make the current lamp mode unsuitable, so the lamp mode is
        /// checked again.
        /// </summary>
        void m_DataCollectionRateController_SelectedValueChanged(object sender, EventArgs e)
        {
            //Checking lamp mode against Dcr.
            CheckLampModeAgainstDcr();
        }

        /// <summary>
        /// A user selection replaces any program-set lamp mode, so the flag is cleared before the
        /// check. This lets the check reset the marking.
        /// </summary>
        void LampModesSelectedValueChanged(object sender, EventArgs e)
        {
            m_WarningSetByProgram = false;
            CheckLampModeAgainstDcr();
        }

        /// <summary>
        /// Typed DCR text is checked against the lamp mode like a selection.
        /// </summary>
        private void m_DataCollectionRateController_TextChanged(object sender, EventArgs e)
        {
            //Checking lamp mode against Dcr.
            CheckLampModeAgainstDcr();
        }

        /// <summary>
        /// Accepts the DCR only if SelectRecordDcr returns it back within 0.001. For example, if
        /// 12.5 is entered and 10 is returned, the difference of 2.5 sets the invalid-value error.
        /// It does nothing until AttachToSymbolValueChangedEvents has captured the constraint
        /// error.
        /// </summary>
        void DcrPropertyValidating(object sender, ValidationEventArgs e)
        {
            if (m_DcrController.ValueAsDouble != null && m_DcrConstraintError != null)
            {
                double selectedDcr = m_DcrCalculator.SelectRecordDcr(m_DcrController.ValueAsDouble.Value);
                if (Math.Abs(m_DcrController.ValueAsDouble.Value - selectedDcr) > 0.001)
                    m_DcrConstraintError.SetError(Resources.Err_InvalidValue);
                else
                    m_DcrConstraintError.ResetError();
            }
        }

        /// <summary>
        /// Same check as for DCR, but with SelectRecordResponseTime and a tighter tolerance of
        /// 0.0001.
        /// </summary>
        void ResponseTimePropertyValidating(object sender, ValidationEventArgs e)
        {
            if (m_ResponseTimeController.ValueAsDouble != null && m_ResponseTimeConstraintError != null)
            {
                double selectedResponseTime = m_DcrCalculator.SelectRecordResponseTime(m_ResponseTimeController.ValueAsDouble.Value);
                if (Math.Abs(m_ResponseTimeController.ValueAsDouble.Value - selectedResponseTime) > 0.0001)
                    m_ResponseTimeConstraintError.SetError(Resources.Err_InvalidValue);
                else
                    m_ResponseTimeConstraintError.ResetError();
            }
        }

        /// <summary>
        /// true switches to the multi-channel layout and false back to the DCR panel. Switching to
        /// multi-channel unchecks the recommendation box first, which raises its CheckedChanged
        /// handler. Each panel is removed from the flow panel or appended at its end. Calls that do
        /// not change the layout do nothing.
        /// </summary>
        void ChangeDataCollectionRateLayout(bool mode)
        {
            if (mode && !m_DataCollectionRateControlsDisabled)
            {
                m_CheckBoxUseRecommendedValues.Checked = false;
                m_PanelDataCollection.Visible = false;
                m_PanelDataCollection.Enabled = false;
                m_FlowLayoutPanel.Controls.Remove(m_PanelDataCollection);
                m_PanelMultiChannel.Visible = true;
                m_PanelMultiChannel.Enabled = true;
                m_FlowLayoutPanel.Controls.Add(m_PanelMultiChannel);
                m_DataCollectionRateControlsDisabled = true;
                if (m_IsRs)
                    EnableMcpController(true);
                EnableDcrResponseTimeAndLampModeController(false);
            }
            else if (!mode && m_DataCollectionRateControlsDisabled)
            {
                m_DataCollectionRateControlsDisabled = false;
                m_PanelMultiChannel.Visible = false;
                m_PanelMultiChannel.Enabled = false;
                m_FlowLayoutPanel.Controls.Remove(m_PanelMultiChannel);
                m_PanelDataCollection.Visible = true;
                m_PanelDataCollection.Enabled = true;
                m_FlowLayoutPanel.Controls.Add(m_PanelDataCollection);
                if (m_IsRs)
                    EnableMcpController(false);
                EnableDcrResponseTimeAndLampModeController(true);
            }
        }

        /// <summary>
        /// The page and its component follow the detector's Selected state.
        /// </summary>
        void UpdatePageVisible()
        {
            m_Page.Visible = Detector.Selected;
            m_Page.Component.Enabled = Detector.Selected;
        }

        /// <summary>
        /// Recommended values replace manual entry: the combos are locked while the box is checked.
        /// In EditMethod mode the two symbol values may also stay null during that time.
        /// </summary>
        void EnableDisableAcquisitionParameterFields()
        {
            bool isEnabled = !m_CheckBoxUseRecommendedValues.Checked;
            m_DataCollectionRateCobo.Enabled = isEnabled;
            m_ResponseTimeCobo.Enabled = isEnabled;
            if (m_Page.Component.EditMethod.Mode == EditMode.EditMethod)
            {
                m_DcrController.SymbolValue.AllowNullValue = !isEnabled;
                m_ResponseTimeController.SymbolValue.AllowNullValue = !isEnabled;
            }
        }

        /// <summary>
        /// Rebuilds the active list in grid order and takes the shared times from the first active
        /// channel. With no active channel, the shared times and the layout stay as they were.
        /// </summary>
        void GetActiveChannels()
        {
            m_ActiveChannels.Clear();
            foreach (IChannelEditor editor in m_channelGridControl.ChannelsEditors)
            {
                if (editor.Activated)
                {
                    m_ActiveChannels.Add(editor);
                }
            }
            if (m_ActiveChannels.Count > 0)
            {
                m_AcqOn = m_ActiveChannels[0].AcquisitionOnEditor.AcquisitionTimeValue.Value;
                m_AcqOff = m_ActiveChannels[0].AcquisitionOffEditor.AcquisitionTimeValue.Value;
                if (m_ActiveChannels.Count > 1)
                    ChangeDataCollectionRateLayout(true);
                else
                    ChangeDataCollectionRateLayout(false);
            }
        }

        /// <summary>
        /// Always disables the page and deactivates the timetable. With updateScript it also
        /// disables the DCR controls, deactivates every channel, disables the component and removes
        /// this detector's steps from the method.
        /// </summary>
        internal void DeactivatePage(bool updateScript)
        {
            if (m_Page != null)
            {
                if(m_TimeTable != null)
                    m_TimeTable.DeactivatePage();
                m_Page.Enabled = false;
                if (updateScript)
                {
                    EnableDcrResponseTimeAndLampModeController(false);
                    foreach (IChannelEditor editor in m_channelGridControl.ChannelsEditors)
                    {
                        if (editor.Activated)
                            editor.Activated = false;
                    }
                    m_Page.Component.Enabled = false;
                    DeleteAllSteps();
                }
            }
        }

        /// <summary>
        /// Reads the grid directly, so it can differ from m_ActiveChannels, which is only rebuilt
        /// on page enter and activation events.
        /// </summary>
        internal bool IsActive
        {
            get
            {
                var list = m_channelGridControl.ChannelsEditors;
                return list != null && list.FirstOrDefault(elem => elem.Activated) != null;
            }
        }

        /// <summary>
        /// Enables the page, and with updateScript also its component, then focuses this control
        /// and reactivates the timetable.
        /// </summary>
        internal void ActivatePage(bool updateScript)
        {
            if (m_Page != null)
            {
                m_Page.Enabled = true;
                if (updateScript)
                {
                    m_Page.Component.Enabled = true;
                }

                //The folllowing codeline is added to ensure the focus given to the Channel editor[Channel Tab]
                this.Focus();
                if(m_TimeTable != null)
                    m_TimeTable.ActivatePage();
            }
        }

        /// <summary>
        /// Removes steps only while a device view session is open.
        /// </summary>
        void DeleteAllSteps()
        {
            if (m_EditMethod == null || !m_EditMethod.IsDeviceViewSessionOpen) 
                return;
            var steps = GetPageSteps();
            foreach (var step in steps)
                step.Remove();
        }

        /// <summary>
        /// Subscribes the DCR and response time validation handlers and captures their constraint
        /// errors. A NullReferenceException, for example when a symbol value is not an
        /// INumericSymbolValue, ends the attach silently, possibly after only the response time
        /// handler is attached.
        /// </summary>
        void AttachToSymbolValueChangedEvents()
        {
            try
            {
                var val = m_ResponseTimeController.SymbolValue as INumericSymbolValue;
                val.OnValidation += ResponseTimePropertyValidating;
                m_ResponseTimeConstraintError = ((ISupportConstraintError)val).ConstraintError;

                val = m_DcrController.SymbolValue as INumericSymbolValue;
                val.OnValidation += DcrPropertyValidating;
                m_DcrConstraintError = ((ISupportConstraintError)val).ConstraintError;
            }
            catch (NullReferenceException)
            {
            }
        }
        /// <summary>
        /// Undoes the subscriptions made on page enter and swallows a NullReferenceException in the
        /// same way.
        /// </summary>
        void DetachToSymbolValueChangedEvents()
        {
            try
            {
                var val = m_ResponseTimeController.SymbolValue as INumericSymbolValue;
                val.OnValidation -= ResponseTimePropertyValidating;

                val = m_DcrController.SymbolValue as INumericSymbolValue;
                val.OnValidation -= DcrPropertyValidating;
            }
            catch (NullReferenceException)
            {
            }
        }

        /// <summary>
        /// Returns null when no channel is active or any exception occurs. Otherwise it returns one
        /// entry per active channel, in active-list order, with the row looked up by its grid
        /// index. A property value that is not an INumericSymbolValue is stored as null.
        /// </summary>
        public IList<ChannelGridLineRowValues> GetChannelGridRawValues()
        {
            if (m_ActiveChannels.Count == 0)
                return null;
            try
            {
                var values = new List<ChannelGridLineRowValues>();

                for (int i = 0; i < m_ActiveChannels.Count; i++)
                {
                    var val = new ChannelGridLineRowValues
                    {
                        ChannelName = m_ActiveChannels[i].Name,
                        SymbolValues = new List<INumericSymbolValue>(m_PropertiesToEdit.Count)
                    };

                    int rowIndex = m_channelGridControl.ChannelsEditors.IndexOf(m_ActiveChannels[i]);
                    for (int j = 0; j < m_PropertiesToEdit.Count; j++)
                        val.SymbolValues.Add(m_channelGridControl.GetSymbolValue(m_PropertiesToEdit[j].PropertyName, rowIndex) as INumericSymbolValue);

                    values.Add(val);
                }
                return values;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the grid's own editor list, not a copy.
        /// </summary>
        internal IList<IChannelEditor> GetChannelGridData()
        {
            return m_channelGridControl.ChannelsEditors;
        }

        /// <summary>
        /// A controller whose IsActive is unknown or already equal to the request is left as it is,
        /// and so is its combo. The recommendation box and the peak-width text box are always set.
        /// </summary>
        void EnableDcrResponseTimeAndLampModeController(bool enable)
        {
            if (m_DcrController.EditorComponent.IsActive.HasValue)
                if (m_DcrController.EditorComponent.IsActive.Value != enable)
                {
                    m_DcrController.EditorComponent.Enabled = enable;
                    m_DataCollectionRateCobo.Enabled = enable;
                }
            if (m_ResponseTimeController.EditorComponent.IsActive.HasValue)
                if (m_ResponseTimeController.EditorComponent.IsActive.Value != enable)
                {
                    m_ResponseTimeController.EditorComponent.Enabled = enable;
                    m_ResponseTimeCobo.Enabled = enable;
                }
            if (m_LampModeController.Controller.EditorComponent.IsActive.HasValue)
                if (m_LampModeController.Controller.EditorComponent.IsActive.Value != enable)
                {
                    m_LampModeController.Controller.EditorComponent.Enabled = enable;
                    m_LampModeController.Enabled = enable;
                }
            m_CheckBoxUseRecommendedValues.Enabled = enable;
            m_TextBoxPeakwidth.Enabled = enable;
        }

        /// <summary>
        /// The MCP editor is toggled only when its IsActive state is known and differs from the
        /// request.
        /// </summary>
        void EnableMcpController(bool enable)
        {
            if (coboMultiChanPerfrom.Controller.EditorComponent.IsActive.HasValue)
                if (coboMultiChanPerfrom.Controller.EditorComponent.IsActive.Value != enable)
                {
                    coboMultiChanPerfrom.Controller.EditorComponent.Enabled = enable;
                }
        }

        /// <summary>
        /// Runs only with a DCR value and exactly one active channel. An unset lamp mode counts as
        /// -1, which matches no mode. Standard with DCR &gt; 100, or LongLife with DCR &gt; 20,
        /// shows a warning in place of the controller's own error and bubble. Otherwise everything
        /// is reset, unless the warning was set by code. For example, DCR 150 with Standard warns,
        /// while DCR 50 with Standard is cleared; HighPower never warns.
        /// </summary>
        void CheckLampModeAgainstDcr()
        {
            if (m_DcrController.ValueAsDouble != null)
            {
                if (m_DcrController.ValueAsDouble.HasValue && m_ActiveChannels.Count == 1)
                {
                    double lampModeValue = -1;
                    if (m_LampModeController.Controller.ValueAsDouble != null)
                        lampModeValue = m_LampModeController.Controller.ValueAsDouble.Value;
                    // Comparing against Double.Epsilon makes this an exact equality test with the
                    // lamp mode constants.
                    if (m_DcrController.ValueAsDouble.Value > MaxDcrByStandardLampMode && Math.Abs(lampModeValue - LampModeStandard) < Double.Epsilon)
                    {
                        m_LampModeController.Controller.ShowErrorProvider = false;
                        m_LampModeController.Controller.ShowHelpBubble = false;
                        m_WarningProvider.SetError(m_LampModeController, Resources.WarningLampModeStandard);
                        m_LampModeController.BackColor = m_WarningColor;
                        laRecommendedLampMode.Text = string.Empty;
                    }
                    else if (m_DcrController.ValueAsDouble.Value > MaxDcrByLongLifeLampMode && Math.Abs(lampModeValue - LampModeLongLife) < Double.Epsilon)
                    {
                        m_LampModeController.Controller.ShowErrorProvider = false;
                        m_LampModeController.Controller.ShowHelpBubble = false;
                        m_WarningProvider.SetError(m_LampModeController, Resources.WarningLampModeLongLife);
                        m_LampModeController.BackColor = m_WarningColor;
                        laRecommendedLampMode.Text = string.Empty;
                    }
                    else
                    {
                        if (!m_WarningSetByProgram)
                        {
                            m_LampModeController.Controller.ShowErrorProvider = true;
                            m_LampModeController.Controller.ShowHelpBubble = true;
                            m_LampModeController.BackColor = Color.White; //setting it back to default colour(White)
                            m_WarningProvider.Clear();
                            laRecommendedLampMode.Text = string.Empty; //clear the warning text
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects the symbol steps in every stage and time step whose symbol name equals a value
        /// of a public static field of ChannelProperties and whose parent is the detector or one of
        /// its channels. Returns null when there is no edit method or no names.
        /// </summary>
        IList<ISymbolStep> GetPageSteps()
        {
            if (m_EditMethod == null)
                return null;
            var propertyNames = GetPropertyNames(typeof(ChannelProperties));
            if (propertyNames == null || propertyNames.Count == 0)
                return null;

            var steps = new List<ISymbolStep>();
            foreach (var stage in m_EditMethod.Stages)
            {
                foreach (var step in stage.TimeSteps)
                {
                    foreach (var symbolStep in step.SymbolSteps)
                    {
                        var results = from item in propertyNames
                            where item == symbolStep.Symbol.Name && BelongsToDetector(symbolStep.Symbol.Parent)
                            select symbolStep;

                        if (results != null)
                            steps.AddRange(results);
                    }
                }
            }
            return steps;
        }

        /// <summary>
        /// Returns false when there is no parent, or before InitChannelsGrid has set the channel
        /// descriptions.
        /// </summary>
        bool BelongsToDetector(Mivotor.Chromeleon.DDK.V2.Symbols.Client.ISymbol propertyParent)
        {
            if (propertyParent != null && m_ChannelDescriptions != null)
            {
                if (propertyParent == m_Detector.Symbol || m_ChannelDescriptions.FirstOrDefault(elem => elem.Symbol == propertyParent) != null)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Uses reflection to read the ToString of every public static field value of the given
        /// type. A null type returns null.
        /// </summary>
        IList<string> GetPropertyNames(Type propertyContainerClassType)
        {
            if (propertyContainerClassType == null)
                return null;
            var names = new List<string>();
            var fields = propertyContainerClassType.GetFields(BindingFlags.Static | BindingFlags.Public);
            foreach (var field in fields)
            {
                names.Add(field.GetValue(null).ToString());
            }
            return names;
        }
    }
}
