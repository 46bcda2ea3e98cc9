/*
 * Edits an instrument's general settings in a method editor: flow cell temperature, ready
 * temperature delta, temperature control, and a choice of 2D, 3D or no data acquisition. The
 * constructor binds the temperature controls to child properties of the flow cell symbol, and
 * Initialize then hooks page events and wires range and enable controllers. The radio buttons
 * decide which of the optional channel page (2D) and field page (3D) is active through
 * UpdatePageVisibility, and instrument-method mode asks for a Yes/No confirmation first.
 * m_InternalTrigger and m_IgnorePendingEvent stop prompts and page switches while the code changes
 * radio states itself. Validation and wizard finish ask the plug-in to create commands or remove
 * steps.
 */
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.DDK.V2.FLD3000.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.FLD3000.EditorPlugIn
{
    public partial class GeneralSettingsPage : UserControl, IInitPage
    {
        /// <summary>
        /// Child symbol names, looked up relative to the flow cell symbol passed to the
        /// constructor.
        /// </summary>
        private const string FlowCellTemperature = "Temperature.Nominal";
        private const string FlowCellReadyDeltaTemp = "ReadyTempDelta";
        private const string FlowCellTempCtrl = "TempCtrl";
        private const HelpTopicId GeneralSettingsTopicId = (HelpTopicId)15700100;
        private readonly ChannelPage m_ChannelPage;
        private readonly FlFieldPage m_FlFieldPage;
        private IPage m_Page;
        private IEditMethod m_EditMethod;
        private readonly ISymbol m_FlowCellSymbol;
        /// <summary>
        /// While true, radio CheckedChanged handlers neither prompt nor switch pages, and
        /// UpdatePageVisibility does nothing. It starts true so that radio changes made during
        /// construction and Initialize are silent, and PageEnterEvent sets it false at its end.
        /// </summary>
        private bool m_InternalTrigger;
        /// <summary>
        /// Track which acquisition mode is chosen. Both true is a conflict that PageEnterEvent
        /// shows and PageValidationEvent rejects.
        /// </summary>
        private bool m_3DOn;
        private bool m_2DOn;
        /// <summary>
        /// Set after a declined confirmation so that the next user-driven CheckedChanged is
        /// consumed without effect; consuming it clears the flag again.
        /// </summary>
        private bool m_IgnorePendingEvent;
        private readonly PlugIn m_PlugIn;
        public GeneralSettingsPage(ChannelPage cp, FlFieldPage ffp, ISymbol flowCellChannel, PlugIn plugIn)
        {
            InitializeComponent();
            m_ChannelPage = cp;
            m_FlFieldPage = ffp;
            m_FlowCellSymbol = flowCellChannel;
            m_InternalTrigger = true;
            m_PlugIn = plugIn;
            // Runs after the fields are set because it reads m_FlowCellSymbol and m_PlugIn.
            InitFlowCellControls();
        }

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            // The handlers below read m_Page and m_EditMethod, which are assigned a few lines
            // later; they are assumed not to fire before Initialize returns.
            page.Component.PageEnterEvent += PageEnterEvent;
            page.Component.PageValidationEvent += PageValidationEvent;
            page.Component.WizardFinishEvent += WizardFinishEvent;

            (page as IPageHelpSupport).TopicId = GeneralSettingsTopicId;
            m_Page = page;
            m_EditMethod = editMethod;

            INumericProperty property = null;
            // A range controller is attached only while the text box reports Visible.
            // InitFlowCellControls hides it when the symbol lacks the matching child property.
            if (tebo_flowCellReadyTempDelta.Visible)
            {
                property = m_FlowCellSymbol.Child(FlowCellReadyDeltaTemp) as INumericProperty;
                new PropertyRangeTextController(m_Page.Component, la_FlowCellReadyTemperature, property);
            }
            else
            {
                tebo_flowCellReadyTempDelta.Visible = false;
            }

            if (tebo_flowCellTemp.Visible)
            {
                property = m_FlowCellSymbol.Child(FlowCellTemperature) as INumericProperty;
                new PropertyRangeTextController(m_Page.Component, la_FlowCellTemperature, property);
            }
            else
            {
                tebo_flowCellTemp.Visible = false;
            }

            if (m_tempCtrlCheckBo.Visible)
            {
                // Ties the enabled state of both temperature text boxes to the temperature control
                // check box.
                new EnableController(page.Component, m_tempCtrlCheckBo.Controller).ControlledItems.AddRange(new Control[] { tebo_flowCellTemp, tebo_flowCellReadyTempDelta });
            }
            else
            {
                m_tempCtrlCheckBo.Visible = false;
            }

            // Disable the 3D option if the section does not exist.
            if (m_FlFieldPage == null)
            {
                rb3dData.Checked = false;
                rb3dData.Enabled = false;
            }

            // Disable the 2D option if the section does not exist.
            if (m_ChannelPage == null)
            {
                rb2dData.Checked = false;
                rb2dData.Enabled = false;
            }

            if (m_EditMethod.Mode == EditMode.Monitor && m_ChannelPage != null)
            {
                // In Monitor mode the page follows the detector's selection. This dereferences
                // m_ChannelPage, so it applies only when a 2D section exists.
                m_ChannelPage.Detector.SelectedChanged += Detector_SelectedChanged;
            }

            // With neither section present, no acquisition choice exists, so the no-data option is
            // disabled too.
            if (m_ChannelPage == null && m_FlFieldPage == null)
            {
                rbNoDataAcq.Checked = false;
                rbNoDataAcq.Enabled = false;
            }
            else
            {
                // In Monitor mode 2D is preselected: the field page is deactivated and the channel
                // page activated.
                if (m_Page.Component.EditMethod.Mode == EditMode.Monitor)
                {
                    rb2dData.Checked = true;
                    m_2DOn = true;
                    if (m_FlFieldPage != null)
                    {
                        m_FlFieldPage.DeactivatePage(true);
                    }
                    if (m_ChannelPage != null)
                    {
                        m_ChannelPage.ActivatePage(true);
                    }
                }
            }
        }

        /// <summary>
        /// Makes the page, both optional pages and the three flow cell editors follow the
        /// detector's Selected state. The field page is activated along with the channel page when
        /// the detector is selected.
        /// </summary>
        private void Detector_SelectedChanged(object sender, EventArgs e)
        {
            if (m_ChannelPage != null)
            {
                m_Page.Enabled = m_ChannelPage.Detector.Selected;

                if (m_Page.Enabled)
                {
                    m_ChannelPage.ActivatePage(m_Page.Enabled);
                }
                else
                {
                    m_ChannelPage.DeactivatePage(true);
                }
            }

            if (m_FlFieldPage != null)
            {
                if (m_Page.Enabled)
                {
                    m_FlFieldPage.ActivatePage(m_Page.Enabled);
                }
                else
                {
                    m_FlFieldPage.DeactivatePage(true);
                }
            }

            if (tebo_flowCellTemp.EditorComponent != null)
            {
                tebo_flowCellTemp.EditorComponent.Enabled = m_Page.Enabled;
            }

            if (tebo_flowCellReadyTempDelta.EditorComponent != null)
            {
                tebo_flowCellReadyTempDelta.EditorComponent.Enabled = m_Page.Enabled;
            }

            if (m_tempCtrlCheckBo.EditorComponent != null)
            {
                m_tempCtrlCheckBo.EditorComponent.Enabled = m_Page.Enabled;
            }
        }

        /// <summary>
        /// Commands are created only for an enabled page.
        /// </summary>
        private void WizardFinishEvent(object sender, EventArgs e)
        {
            if (m_Page != null && m_Page.Enabled && m_PlugIn != null)
            {
                m_PlugIn.CreateCommands(m_Page);
            }
        }

        private void PageEnterEvent(object sender, PageEnterArgs e)
        {
            m_InternalTrigger = true;

            // In instrument-method mode the radio state is rebuilt from which optional pages are
            // active. For example, channel page active and field page inactive gives m_2DOn true,
            // m_3DOn false, and checks rb2dData.
            if (m_EditMethod.Mode == EditMode.InstrumentMethod)
            {
                m_3DOn = m_2DOn = false;

                if (m_FlFieldPage != null)
                {
                    m_3DOn = m_FlFieldPage.IsActive;
                }

                if (m_ChannelPage != null)
                {
                    m_2DOn = m_ChannelPage.IsActive;
                }

                // Both pages active cannot be shown with one radio button, so no-data is checked
                // and an error marker is set on it. The flags stay true so that validation fails
                // until the user picks a mode.
                if (m_3DOn && m_2DOn)
                {
                    m_InternalTrigger = true;
                    rbNoDataAcq.Checked = true;
                    m_3DOn = m_2DOn = true;
                    m_ErrProvider.SetError(rbNoDataAcq, Resources.ErrAcquisitionSettingsSelection);
                    m_InternalTrigger = false;
                }
                else
                {
                    m_ErrProvider.Clear();

                    if (m_3DOn)
                    {
                        rb3dData.Checked = true;
                    }
                    else if (m_2DOn)
                    {
                        rb2dData.Checked = true;
                    }
                    else
                    {
                        rbNoDataAcq.Checked = true;
                    }
                }
            }
            else if (m_EditMethod.Mode == EditMode.Monitor)
            {
                if (m_2DOn)
                {
                    m_ChannelPage?.ActivatePage(true);

                    if (m_FlFieldPage != null)
                    {
                        m_FlFieldPage.DeactivatePage(true);
                    }
                }

                if (m_3DOn && m_FlFieldPage != null)
                {
                    m_ChannelPage?.DeactivatePage(true);
                    m_FlFieldPage.ActivatePage(true);
                }
            }

            m_InternalTrigger = false;
            // Runs with m_InternalTrigger false so that it applies, but with false so the script
            // is not updated.
            UpdatePageVisibility(false);
        }

        private void PageValidationEvent(object sender, PageValidationArgs e)
        {
            if (m_2DOn && m_3DOn)
            {
                e.Fail(Resources.ErrAcquisitionSettingsSelection, rbNoDataAcq);
            }
            else
            {
                // Pages are rescripted only when the method has been modified.
                UpdatePageVisibility(m_Page.Component.EditMethod.Modified);
            }

            if (m_ChannelPage != null || m_FlFieldPage != null)
            {
                // In instrument-method mode, any chosen acquisition mode creates commands; with
                // none chosen, the plug-in removes the page's steps.
                if (m_PlugIn != null && m_Page.Component.EditMethod.Mode == EditMode.InstrumentMethod)
                {
                    if (m_2DOn || m_3DOn)
                    {
                        m_PlugIn.CreateCommands(m_Page); ;
                    }
                    else if ((!m_2DOn && !m_3DOn))
                    {
                        m_PlugIn.RemoveSteps(m_Page);
                    }
                }
            }
        }

        /// <summary>
        /// CheckedChanged fires for both the button being checked and the one being unchecked. Only
        /// the unchecked side prompts, so each user switch asks at most once; the mode passed to
        /// ConfirmUpdate names the button being left.
        /// </summary>
        private void rb2dData_CheckedChanged(object sender, EventArgs e)
        {
            m_2DOn = rb2dData.Checked;
            if (!m_InternalTrigger && m_IgnorePendingEvent)
            {
                m_IgnorePendingEvent = !m_IgnorePendingEvent;
            }
            else if (!m_InternalTrigger && (rb2dData.Checked == false) && ConfirmUpdate((int)DATAACQMODE.TwoD))
            {
                UpdatePageVisibility(true);
            }
        }

        private void rb3dData_CheckedChanged(object sender, EventArgs e)
        {
            m_3DOn = rb3dData.Checked;
            if (!m_InternalTrigger && m_IgnorePendingEvent)
            {
                m_IgnorePendingEvent = !m_IgnorePendingEvent;
            }
            else if (!m_InternalTrigger && (rb3dData.Checked == false) && ConfirmUpdate((int)DATAACQMODE.ThreeD))
            {
                UpdatePageVisibility(true);
            }
        }

        private void rbNoDataAcq_CheckedChanged(object sender, EventArgs e)
        {
            // Clears both flags on either direction of the change, before any confirmation.
            m_3DOn = m_2DOn = false;
            if (!m_InternalTrigger && m_IgnorePendingEvent)
            {
                m_IgnorePendingEvent = !m_IgnorePendingEvent;
            }
            else if (!m_InternalTrigger && (rbNoDataAcq.Checked == false) && ConfirmUpdate((int)DATAACQMODE.NoData))
            {
                UpdatePageVisibility(true);
            }
        }

        /// <summary>
        /// Activates the channel page only when rb2dData is checked and the field page only when
        /// rb3dData is checked, deactivating each otherwise. updateScript is passed through to both
        /// calls.
        /// </summary>
        private void UpdatePageVisibility(bool updateScript)
        {
            if (!m_InternalTrigger)
            {
                if (m_ChannelPage != null)
                {
                    if (rb2dData.Checked)
                    {
                        m_ChannelPage.ActivatePage(updateScript);
                    }
                    else
                    {
                        m_ChannelPage.DeactivatePage(updateScript);
                    }
                }

                if (m_FlFieldPage != null)
                {
                    if (rb3dData.Checked)
                    {
                        m_FlFieldPage.ActivatePage(updateScript);
                    }
                    else
                    {
                        m_FlFieldPage.DeactivatePage(updateScript);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the change may proceed. Outside instrument-method mode or during
        /// internal changes no prompt is shown.
        /// </summary>
        private bool ConfirmUpdate(int mode)
        {
            if ((m_EditMethod.Mode == EditMode.InstrumentMethod) && !m_InternalTrigger)
            {
                // Since no acquisition is active, no confirmation is required.
                if ((mode == (int)DATAACQMODE.NoData) && !rbNoDataAcq.Checked && !m_3DOn && !m_2DOn)
                {
                    m_ErrProvider.Clear();
                    return (true);
                }
                else if (rb2dData.Checked || rb3dData.Checked || rbNoDataAcq.Checked)
                {
                    // Declining falls through to the revert below and returns false.
                    if (MessageBox.Show(Resources.MessageCommitAcquisitionModeChange, Resources.CaptionInfo, MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        if (mode == (int)DATAACQMODE.NoData)
                        {
                            m_ErrProvider.Clear();
                        }
                        return (true);
                    }

                    // Revert the radio button status.
                    m_InternalTrigger = true;
                    m_IgnorePendingEvent = true;
                    switch (mode)
                    {
                        case (int)DATAACQMODE.TwoD:
                            rb2dData.Checked = !rb2dData.Checked;
                            rb3dData.Checked = rbNoDataAcq.Checked = false;
                            break;
                        case (int)DATAACQMODE.ThreeD:
                            rb3dData.Checked = !rb3dData.Checked;
                            rb2dData.Checked = rbNoDataAcq.Checked = false;
                            break;
                        case (int)DATAACQMODE.NoData:
                            rbNoDataAcq.Checked = !rbNoDataAcq.Checked;
                            rb3dData.Checked = rb2dData.Checked = false;
                            break;
                    }
                    m_InternalTrigger = false;
                    return (false);
                }
            }
            return (true);
        }

        /// <summary>
        /// Binds each flow cell control to its child property or hides it. For example, if the main
        /// device name is "Dev" and a property path is "Dev.ReadyTempDelta", Substring(3 + 1)
        /// yields "ReadyTempDelta", dropping the name and the one character after it.
        /// </summary>
        private void InitFlowCellControls()
        {
            var property = m_FlowCellSymbol.Child(FlowCellReadyDeltaTemp) as INumericProperty;
            if (property != null)
            {
                tebo_flowCellReadyTempDelta.SymbolPath = property.Path.Substring(m_PlugIn.MainDeviceName.Length + 1);
            }
            else
            {
                tebo_flowCellReadyTempDelta.Visible = false;
            }

            property = m_FlowCellSymbol.Child(FlowCellTemperature) as INumericProperty;
            if (property != null)
            {
                tebo_flowCellTemp.SymbolPath = property.Path.Substring(m_PlugIn.MainDeviceName.Length + 1);
            }
            else
            {
                tebo_flowCellTemp.Visible = false;
            }

            // The temperature control property is read through the numeric property interface as
            // well; if the child does not offer it, the check box is hidden.
            property = m_FlowCellSymbol.Child(FlowCellTempCtrl) as INumericProperty;
            if (property != null)
            {
                m_tempCtrlCheckBo.SymbolPath = property.Path.Substring(m_PlugIn.MainDeviceName.Length + 1);
            }
            else
            {
                m_tempCtrlCheckBo.Visible = false;
            }
        }        
    }
}
