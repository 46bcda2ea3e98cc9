/*
 * Hosts a method-editor page for one detector: a channel time grid and a combo box for the
 * baseline behavior mode. The host calls Init(PlugIn) to supply the plug-in that reads and writes
 * baseline-behavior steps, and Initialize(page, editMethod) to fill the grid and subscribe to
 * page, component, grid and detector events. One suspend flag is shared by all handlers. It is
 * raised around every programmatic change to the combo box, so that filling or re-selecting it
 * neither marks the method modified nor writes a step. Grid edits and page entry re-run the
 * wavelength-switching check, and its result appears as an error icon on the grid. On leaving a
 * device-view session, the chosen mode is written as a step, or the symbol's script is removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Brimerel.Vanquish.VWD;

using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.Help;

namespace Mivotor.DDK.V2.VVWD.EditorPlugIn
{
    #region class TimeTablePage

    public class TimeTablePage : UserControl, IInitPage
    {
        #region Members

        private const HelpTopicId TimetablePageHelpTopic = (HelpTopicId)35001300;
        /// <summary>
        /// Child symbol of the detector used in three ways: to fetch the combo box help text, to
        /// read the current mode in configure mode, and to remove its script when the detector is
        /// deselected.
        /// </summary>
        private const string BaselineBehaviorSymbolName = "BaselineBehavior";

        private PlugIn m_PlugIn;
        private IPage m_Page;
        private IEditMethod m_EditMethod;
        private readonly IDetector m_Detector;
        /// <summary>
        /// While true, the combo and grid handlers return at once; callers set it before and clear
        /// it after each programmatic update.
        /// </summary>
        private bool m_SuspendApplyAcquisitionParameters = false;
        /// <summary>
        /// Column descriptions handed unchanged to the time grid in Initialize.
        /// </summary>
        private readonly IList<ChannelGridColumnInfo> m_PropertiesToEdit;

        private IContainer components;
        private ChannelTimeGridComponent m_TimeGrid;
        private ErrorProvider m_ErrorProvider;
        private Panel panel1;
        private Label labelBaselineBehavior;
        private ComboBox m_ComboBoxBaselineBehavior;
        /// <summary>
        /// Second ErrorProvider, used only to show the symbol help text as a non-blinking icon
        /// beside the combo box.
        /// </summary>
        private ErrorProvider m_HelpTextProvider;

        #endregion Members

        #region Properties

        internal bool SuspendApplyAcquisitionParameters
        {
            get { return m_SuspendApplyAcquisitionParameters; }
            set { m_SuspendApplyAcquisitionParameters = value; }
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Only builds the controls; Initialize reads m_Detector and m_PropertiesToEdit, which only
        /// the other constructor sets.
        /// </summary>
        public TimeTablePage()
        {
            InitializeComponent();
        }

        public TimeTablePage(IDetector detector, IList<ChannelGridColumnInfo> propertyColumns)
        {
            m_Detector = detector;
            m_PropertiesToEdit = propertyColumns;

            InitializeComponent();
        }

        #endregion Constructor

        #region IInitPage Members

        /// <summary>
        /// The combo box is filled under suspension because assigning its DataSource can raise
        /// selection events, which would otherwise call SetModified and try to write a step.
        /// </summary>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Page = page;

            // Set the context sensitive help key.
            ((IPageHelpSupport)page).TopicId = TimetablePageHelpTopic;

            // The detector's channels are put into a new list that is passed to the grid together
            // with the column descriptions.
            List<IChannelDescription> channels = new List<IChannelDescription>();
            channels.AddRange(m_Detector.Channels);

            m_EditMethod = editMethod;
            m_TimeGrid.Init(m_Page.Component, channels, m_PropertiesToEdit);

            m_ErrorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;

            // Only in device configuration mode does the page's enabled state follow the
            // detector's selection.
            if (editMethod.Mode == EditMode.ConfigureDevice)
            {
                m_Detector.SelectedChanged += OnDetectorSelectedChanged;
            }

            m_Page.Component.DeviceViewSessionLeaveEvent += ComponentOnDeviceViewSessionLeaveEvent;
            m_Page.Component.DeviceViewSessionEnterEvent += ComponentOnDeviceViewSessionEnterEvent;
            m_Page.Component.EnabledChanged += ComponentEnabledChanged;
            m_Page.Component.PageEnterEvent += ComponentPageEnterEvent;

            m_TimeGrid.GridCellValueChanged += TimeGridOnGridCellValueChanged;
            m_TimeGrid.GridRowsRemoved += TimeGridOnGridRowsRemoved;

            SuspendApplyAcquisitionParameters = true;
            InitBaselineBehaviorControl();
            SuspendApplyAcquisitionParameters = false;
        }

        /// <summary>
        /// Re-syncs the combo box with the mode stored in the method, suppressing its change
        /// handlers so the re-selection is not treated as a user edit.
        /// </summary>
        private void ComponentOnDeviceViewSessionEnterEvent(object sender, SessionEventArgs sessionEventArgs)
        {
            // any changes in this page generates an immediate method upload and it then gets undone immediately.
            // the old solution was to apply the parameters when the user presses the "OK" or "Apply" button.
            // there was no reason to apply _immediately_ every time - it was just easier to implement.

            m_SuspendApplyAcquisitionParameters = true;
            SelectIndexBaselineBehaviorControl();
            m_SuspendApplyAcquisitionParameters = false;
        }

        /// <summary>
        /// Disabled page: the baseline behavior script is dropped only when the detector is also
        /// deselected. Enabled page with a modified method: the combo selection is written as a
        /// step. When nothing is selected or the method is unmodified, nothing happens.
        /// </summary>
        private void ComponentOnDeviceViewSessionLeaveEvent(object sender, SessionEventArgs sessionEventArgs)
        {
            if (!m_Page.Enabled)
            {
                if (!m_Detector.Selected)
                {
                    // some operation require more time, e.g. editting a 300 minutes
                    // the instrument is ok, but a error message is shown in the HU
                    // reason for that is that the method upload is timed out
                    Utils.ScriptRemoveSymbols(m_EditMethod, m_Detector.Symbol.Child(BaselineBehaviorSymbolName).Path);
                }
            }
            else if (m_Page.Component.EditMethod.Modified)
            {
                if (m_ComboBoxBaselineBehavior.SelectedItem != null)
                {
                    KeyValuePair<BaselineBehaviorMode, string> selectedModeAsKeyValuePair = (KeyValuePair<BaselineBehaviorMode, string>)m_ComboBoxBaselineBehavior.SelectedItem;
                    BaselineBehaviorMode selectedMode = selectedModeAsKeyValuePair.Key;
                    m_PlugIn.CreateOrReplaceStepBaselineBehavior(m_Page, (BaselineBehaviorMode)selectedMode);
                }
            }
         }

        /// <summary>
        /// Offers the modes Append, Free and Zero, each keyed by its enum value and shown by its
        /// name. DisplayMember and ValueMember name the Value and Key properties of the bound
        /// KeyValuePair entries.
        /// </summary>
        private void InitBaselineBehaviorControl()
        {
            Dictionary<BaselineBehaviorMode, string> baselineBehaviorModeValues = new Dictionary<BaselineBehaviorMode, string>();
            baselineBehaviorModeValues.Add(BaselineBehaviorMode.Append, BaselineBehaviorMode.Append.ToString());
            baselineBehaviorModeValues.Add(BaselineBehaviorMode.Free, BaselineBehaviorMode.Free.ToString());
            baselineBehaviorModeValues.Add(BaselineBehaviorMode.Zero, BaselineBehaviorMode.Zero.ToString());
            BindingSource baselineBehaviorModeSource = new BindingSource();
            baselineBehaviorModeSource.DataSource = baselineBehaviorModeValues;
            m_ComboBoxBaselineBehavior.DataSource = baselineBehaviorModeSource;
            m_ComboBoxBaselineBehavior.DisplayMember = "Value";
            m_ComboBoxBaselineBehavior.ValueMember = "Key";

            labelBaselineBehavior.Text = Properties.Resources.LabelTextBaselineBehavior;

            string helptext = Utils.SymbolGetHelpText(m_Detector, BaselineBehaviorSymbolName);
            m_HelpTextProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            m_HelpTextProvider.SetError(m_ComboBoxBaselineBehavior, helptext);
        }

        /// <summary>
        /// Restores the combo selection from the method, then recomputes the wavelength-switching
        /// error from the current grid contents.
        /// </summary>
        private void ComponentPageEnterEvent(object sender, PageEnterArgs e)
        {
            m_SuspendApplyAcquisitionParameters = true;
            SelectIndexBaselineBehaviorControl();
            m_SuspendApplyAcquisitionParameters = false;

            m_ErrorProvider.Clear();
            CheckWavelengthSwitching();
        }

        /// <summary>
        /// Returns without action if the event arrives while the page or its component is missing.
        /// </summary>
        private void ComponentEnabledChanged(object sender, EnabledChangedEventArgs enabledChangedEventArgs)
        {
            if (m_Page == null || m_Page.Component == null)
            {
                return;
            }

            if (m_Page.Component.Enabled == false)
            {
                // it is absolutely essential to pull the data here, percieved as 
                // a workaround for a CE defect (see tPR-46164 Missing steps of Pump E2936B)
                m_Page.Component.EditMethod.Stages.GetAllTimeSteps();
            }
        }

        #endregion IMethodPage Members

        #region Private members

        /// <summary>
        /// Removing rows can resolve or create a wavelength-switching conflict, so the check is
        /// re-run unless updates are suspended.
        /// </summary>
        private void TimeGridOnGridRowsRemoved(object sender, EventArgs eventArgs)
        {
            if (m_SuspendApplyAcquisitionParameters)
            {
                return;
            }

            CheckWavelengthSwitching();
        }

        /// <summary>
        /// Same check as for row removal, triggered by any cell edit in the grid.
        /// </summary>
        private void TimeGridOnGridCellValueChanged(
            object sender,
            GridCellValueChangedEventArgs gridCellValueChangedEventArgs)
        {
			if(m_SuspendApplyAcquisitionParameters)
			{
				return;
			}   

			CheckWavelengthSwitching();
		}


		#endregion Private members

        #region ComboBox

        /// <summary>
        /// Only marks the method modified; writing the step is left to the SelectedIndexChanged
        /// handler.
        /// </summary>
        private void comboBoxBaselineBehavior_SelectedValueChanged(object sender, EventArgs e)
        {
            if (SuspendApplyAcquisitionParameters)
            {
                return;
            }

            m_Page.Component.EditMethod.SetModified();
        }

        private void comboBoxBaselineBehavior_SelectedIndexChanged(object sender, EventArgs e)
        {
            // the status of the component must be on in order to set the step (CreateOrReplaceStepBaseline)
            if (SuspendApplyAcquisitionParameters)
            {
                return;
            }
            
            m_Page.Component.EditMethod.SetModified();

			// When the selection is cleared (index -1), SelectedItem is null, so no step is
			// written.
			if (m_Page.Enabled && m_ComboBoxBaselineBehavior.SelectedItem != null)
			{
                KeyValuePair<BaselineBehaviorMode, string> selectedModeAsKeyValuePair = (KeyValuePair<BaselineBehaviorMode, string>)m_ComboBoxBaselineBehavior.SelectedItem;
                BaselineBehaviorMode selectedMode = selectedModeAsKeyValuePair.Key;
                m_PlugIn.CreateOrReplaceStepBaselineBehavior(m_Page, (BaselineBehaviorMode)selectedMode);
			}
		}

        #endregion ComboBox

        /// <summary>
        /// Only the conflict of several channels with one using wavelength switching shows a
        /// message. The other two error ids and the OK result leave the grid without an icon,
        /// because the provider was cleared first.
        /// </summary>
        private void CheckWavelengthSwitching()
        {
            m_ErrorProvider.Clear();

            switch (Utils.CheckWavelengthSwitching(m_Detector, m_EditMethod))
            {
                case Utils.ErrorIdWavelengthSwitching.Err_OneChannel_WavelengthSwitchTimeDistance_TooLow:
                    break;
                case Utils.ErrorIdWavelengthSwitching.Err_MoreThanOneFirmwareChannel_Activated_RemoveMeasRefChannels:
                    break;
                case Utils.ErrorIdWavelengthSwitching.Err_MoreThanOneChannel_OneIncludedWavelengthSwitching:
                    m_ErrorProvider.SetError(m_TimeGrid, Properties.Resources.Err_WavelengthSwitching_For_SingleChannelOnly);
                    break;
                case Utils.ErrorIdWavelengthSwitching.Msg_GeneralOk:
                default:
                    break;
            }
        }

        /// <summary>
        /// Must run before any page or session event, because those handlers call into m_PlugIn.
        /// </summary>
        internal void Init(PlugIn plugin)
        {
            m_PlugIn = plugin;
        }

        /// <summary>
        /// Keeps the page and its component in the same enabled state as the detector's selection.
        /// </summary>
        private void OnDetectorSelectedChanged(object sender, EventArgs e)
        {
            // enable or disable the page.
            m_Page.Enabled = m_Detector.Selected;
            m_Page.Component.Enabled = m_Detector.Selected;
        }

        /// <summary>
        /// The mode comes from the method's first baseline behavior step. In configure mode with no
        /// such step, it falls back to the symbol's current numeric value, truncated to int and
        /// cast to the enum; for example, 2.0 selects the entry whose key has underlying value 2.
        /// </summary>
        private void SelectIndexBaselineBehaviorControl()
        {
            // whatever should not be null or else when quiting the Chromeleon method editor: CE invokes a new instance and id 'Append' is missing and null would be selectd. Pretty bad 
            BaselineBehaviorMode? mode = m_PlugIn.GetFirstStepBaselineBehavior(m_Page);

            if (m_EditMethod.Mode == EditMode.ConfigureDevice && mode == null)
            {
                INumericProperty baselineBehavior = m_Detector.Symbol.Child(BaselineBehaviorSymbolName) as INumericProperty;

                if (baselineBehavior.Value != null)
                {
                    mode = (BaselineBehaviorMode?)((int)baselineBehavior.Value);
                }
            }

            if (mode != null)
            {
                // Keys are unique, so at most one entry matches. A mode with no entry leaves the
                // previous selection unchanged.
                foreach (KeyValuePair<BaselineBehaviorMode, string> elem in m_ComboBoxBaselineBehavior.Items)
                {
                    if (elem.Key.Equals(mode))
                    {
                        m_ComboBoxBaselineBehavior.SelectedItem = elem;
                    }
                }
            }
            else
            {
                // the device tree getter does not return a valid index -> show user non selection
                m_ComboBoxBaselineBehavior.SelectedIndex = -1;
            }

        }

        /// <summary>
        /// The combo handlers are unhooked before its DataSource is cleared, so the selection
        /// events raised by the unbinding reach no handler that would mark the method modified.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
    
            m_ComboBoxBaselineBehavior.SelectedIndexChanged -= comboBoxBaselineBehavior_SelectedIndexChanged;
            m_ComboBoxBaselineBehavior.SelectedValueChanged -= comboBoxBaselineBehavior_SelectedValueChanged;
            m_ComboBoxBaselineBehavior.DataSource = null;

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// The combo box is a DropDownList, so only bound entries can be chosen. Its handlers are
        /// attached here, but no events fire until Initialize binds the data source. The table
        /// title label is kept only as a local variable.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimeTablePage));
            this.m_TimeGrid = new ChannelTimeGridComponent();
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_ComboBoxBaselineBehavior = new System.Windows.Forms.ComboBox();
            this.labelBaselineBehavior = new System.Windows.Forms.Label();
            this.m_HelpTextProvider = new System.Windows.Forms.ErrorProvider(this.components);
            System.Windows.Forms.Label m_LabelTableTitle = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_HelpTextProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_LabelTableTitle
            // 
            resources.ApplyResources(m_LabelTableTitle, "m_LabelTableTitle");
            m_LabelTableTitle.Name = "m_LabelTableTitle";
            // 
            // m_TimeGrid
            // 
            resources.ApplyResources(this.m_TimeGrid, "m_TimeGrid");
            this.m_TimeGrid.Name = "m_TimeGrid";
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.m_ComboBoxBaselineBehavior);
            this.panel1.Controls.Add(this.labelBaselineBehavior);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // m_ComboBoxBaselineBehavior
            // 
            this.m_ComboBoxBaselineBehavior.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboBoxBaselineBehavior.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxBaselineBehavior, "m_ComboBoxBaselineBehavior");
            this.m_ComboBoxBaselineBehavior.Name = "m_ComboBoxBaselineBehavior";
            this.m_ComboBoxBaselineBehavior.SelectedIndexChanged += new System.EventHandler(this.comboBoxBaselineBehavior_SelectedIndexChanged);
            this.m_ComboBoxBaselineBehavior.SelectedValueChanged += new System.EventHandler(this.comboBoxBaselineBehavior_SelectedValueChanged);
            // 
            // labelBaselineBehavior
            // 
            resources.ApplyResources(this.labelBaselineBehavior, "labelBaselineBehavior");
            this.labelBaselineBehavior.Name = "labelBaselineBehavior";
            // 
            // m_HelpTextProvider
            // 
            this.m_HelpTextProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.m_HelpTextProvider.ContainerControl = this;
            resources.ApplyResources(this.m_HelpTextProvider, "m_HelpTextProvider");
            // 
            // TimeTablePage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.m_TimeGrid);
            this.Controls.Add(m_LabelTableTitle);
            this.Name = "TimeTablePage";
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_HelpTextProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Component Designer generated code
    }

    #endregion class TimeTablePage
}
