/*
 * Runs the modal configuration dialog for a single Vanquish pump or a dual gradient pump, editing
 * an XML configuration held by VanquishPump_ConfigurationParser. The host sets Configuration and
 * InstrumentConfiguration and then calls ShowConfigurationDialog. That method runs the Fill
 * methods, which copy XML nodes into controls and usually keep each node in the control's Tag.
 * While the user edits, Validating handlers share ValidateDeviceName and
 * CheckDuplicateDeviceNames, which compare names against cached names and against the bound
 * signal, relay, input and column lists. On OK the Fetch methods write control values back into
 * those same nodes, so the Configuration getter returns the edited XML. When a real module is
 * reachable, GetActConfiguration asks the driver for the model, and AdaptPressureAndFlowLimits
 * rewrites the flow and pressure limits to fit that model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Xml;
using System.IO.Ports;
using System.Xml.XPath;
using System.Diagnostics;

using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Utils.Controls;
using Brimerel.Vanquish.Pump;
using Mivotor.Chromeleon.DDK;
using HelpTopics = Mivotor.Chromeleon.DDK.HelpTopics;
using CsConfigHelpers = ConfigHelpers;

namespace Brimerel.Vanquish.Config
{
    public partial class VanquishPump_CommonConfig : Form, IFirmwareCtrlCallback
    {
        // commonly used parameters and flags
        private String m_ModuleAddress = String.Empty;
        /// <summary>
        /// Copied from the driver exchange in ShowConfigurationDialog and passed to every
        /// FillBindingList call and to the debug controls, so it must be set before any Fill step
        /// runs.
        /// </summary>
        private Boolean m_DebugMode = false;
        /// <summary>
        /// Read from the DownloadFirmware driver parameter; together with the virtual mode box it
        /// decides whether FillGeneralTabPage fetches the firmware file list.
        /// </summary>
        private Boolean m_DownloadFirmware = false;
        /// <summary>
        /// Read from BrowseForHardware; the connection group box is enabled only while this is
        /// true.
        /// </summary>
        private Boolean m_BrowseForHardware = false;
        /// <summary>
        /// Last accepted names of the first and second flow unit, indexed by a cast IsAttachedTo
        /// value in the pump name handlers. The duplicate checks compare against these cached
        /// names, not the text boxes, so the values change only in FillPumpTabPage and the
        /// Validated handlers.
        /// </summary>
        private string[] m_PumpDeviceName = new String[2];
        private String m_MainDeviceName = String.Empty;
        /// <summary>
        /// The oven names stay empty unless the oven text boxes pass validation; ValidateDeviceName
        /// rejects empty names before its duplicate check, so an empty value here never matches on
        /// that path.
        /// </summary>
        private String m_ovenDeviceName = String.Empty;
        private String m_ovenTempChannelName = String.Empty;
        /// <summary>
        /// Internal model names split from the coBo_Names attribute of MainDevice/Subtype; the
        /// combo shows these strings unchanged and ModelStringToModelID parses them.
        /// </summary>
        private String[] m_deviceTypeNames = null;
        /// <summary>
        /// Maximum solvent counts as strings, split from coBo_Solvents and indexed by the device
        /// type combo's SelectedIndex; null when the attribute is missing, and in that case the
        /// solvent limit comes from the configuration's RangeNumber instead.
        /// </summary>
        private string[] m_deviceTypeSolvents = null;
        /// <summary>
        /// Internal degasser names; the combo shows localized texts at the same indexes, and
        /// FetchGeneralTabPage writes back the internal name found at the selected index.
        /// </summary>
        private string[] m_degasserTypes = null;
        /// <summary>
        /// Side of each pressure signal in a dual gradient setup, indexed by the entry's position
        /// in m_SignalList; CheckDuplicateDeviceNames uses it so that a name only clashes with
        /// signals on the side being checked.
        /// </summary>
        private IsAttachedTo[] c_pressureChannelTB_DGP =
        {
            IsAttachedTo.Left,  //0 Inlet
            IsAttachedTo.Right, //1 Outlet
            IsAttachedTo.Left,  //2 PrefilterInlet
            IsAttachedTo.Right  //3 PrefilterOutlet
        };

        /// <summary>
        /// Owns the XML document being edited. The Configuration setter creates it, and that setter
        /// must run before ShowConfigurationDialog because nearly every method here dereferences
        /// it.
        /// </summary>
        private VanquishPump_ConfigurationParser m_ConfigurationParser = null;

        // Controller data binding
        private BindingList<PropertyRepository> m_SignalList = null;
        /// <summary>
        /// Each list is filled from the parser in its Fill method and bound to a grid.
        /// CheckDuplicateDeviceNames searches it for enabled entries with the same name, and
        /// ApplyBindingListConfiguration writes it back on OK.
        /// </summary>
        private BindingList<PropertyRepository> m_RelayList = null;
        private BindingList<PropertyRepository> m_InputList = null;
        private BindingList<PropertyRepository> m_ColumnsList = null;

        // connection to driver
        private IConfigSendReceive m_SendReceive = null;
        /// <summary>
        /// XML port list obtained from GetPortNames at the start of ShowConfigurationDialog;
        /// FillPumpTabPage loads it and reads each PortNames/Driver element, so it must hold valid
        /// XML by then.
        /// </summary>
        private string m_purgePortNamesXML = null;

        // remember last selected Device Name
        private int m_CurrentDeviceTypeIndex = -1;

        // online help support
        private HelpManager m_HelpManager = null;

        // current state (with/without error) if CM6Driver is started and ready for user interaction.
        private VanquishUtilities.DialogState m_DialogState = VanquishUtilities.DialogState.NoError;

        // if it's a single pump configuration or a dual gradient pump configuration
        private CfgPumpType m_pumpType = CfgPumpType.Isocratic;
        // current pump model ID
        private VPUMP_ModelIDs m_pumpModelID = VPUMP_ModelIDs.UNKNOWN;

        // pump or pump 1 for dual gradient configuration
        private String[] m_cfgFlowUnitInternalName;
        // caption of the dialog for internal use
        private String m_dialogCaption = "";
        /// <summary>
        /// Bit map of the instruments using this device, one bit per instrument. FetchPumpTabPage
        /// sets it to the OR of both flow unit maps, and the AttachedTo setter stores the value
        /// handed in by the host.
        /// </summary>
        private Int64 m_currentInstruments = 0;

        // reference to object accessing instrument information
        private IInstrumentInfo m_instrumentInfo;

        // driver configuration version read from the configuration
        private int m_ConfigVersion = 1;


        /// <summary>
        /// Takes the pump type and the caption used later in the title. In a dual gradient setup
        /// the two flow units are named Pump1 and Pump2 in the XML; otherwise both slots name Pump,
        /// so any loop over both slots visits the same node twice.
        /// </summary>
        public VanquishPump_CommonConfig(CfgPumpType pumpType, String caption)
        {
            // Must come first, because every later line touches controls created here.
            InitializeComponent();

            // Registers this form as the firmware control's callback, which gives that control
            // access to SendReceive, CanUpgradeFirmware and the dialog state and result setters.
            InitializeWorkers();

            m_SignalList = new BindingList<PropertyRepository>();
            m_RelayList = new BindingList<PropertyRepository>();
            m_InputList = new BindingList<PropertyRepository>();
            m_ColumnsList = new BindingList<PropertyRepository>();

            m_HelpManager = new HelpManager();

            // Find out of this is called by SP/SPH or DGP configuration
            m_pumpType = pumpType;

            m_dialogCaption = caption;

            flowPressLimitsCtrl1.SetErrorProvider(m_ErrorProvider);
            // The second limits control reports errors only when a second flow unit exists.
            if (HasSecondFlowUnit)
            {
                flowPressLimitsCtrl2.SetErrorProvider(m_ErrorProvider);
            }

            m_cfgFlowUnitInternalName = new String[2];

            if (HasSecondFlowUnit)
            {
                // set the name of the flow units according to the current pump type
                m_cfgFlowUnitInternalName[0] = "Pump1";
                m_cfgFlowUnitInternalName[1] = "Pump2";

                // set tabulator page titels with pump name left or right
                taCo_ConfigOptions.Multiline = true;
                taPa_Limits1.Text = Properties.Resources.LimitsLeftPump;
                taPa_Limits2.Text = Properties.Resources.LimitsRightPump;
                taPa_Solvents1.Text = Properties.Resources.SolventsLeftPump;
                taPa_Solvents2.Text = Properties.Resources.SolventsRightPump;
            }
            else
            {
                m_cfgFlowUnitInternalName[0] = "Pump";
                m_cfgFlowUnitInternalName[1] = "Pump";

                taCo_ConfigOptions.Multiline = false;
                // Disabled here for a single pump, but FillGeneralTabPage later sets Enabled again
                // from the combo's items and selection.
                coBo_DeviceType.Enabled = false;
            }
        }

        /// <summary>
        /// Returns true if this is a dual gradient configuration. False for a single pump configuration.
        /// </summary>
        private bool HasSecondFlowUnit
        {
            get { return m_pumpType == CfgPumpType.DGP; }
        }
        /// <summary>
        /// True only for the VPHP0_6_500 model. It selects the H device family for the debug
        /// controls and allows FetchPumpTabPage to derive a SyncID.
        /// </summary>
        private bool IsHLinePump
        {
            get { return m_pumpModelID == VPUMP_ModelIDs.VPHP0_6_500; }
        }
        /// <summary>
        /// Together with IsCLinePump, decides whether AdaptPressureAndFlowLimits also rewrites the
        /// MaxPurgeFlow parameter.
        /// </summary>
        private bool IsFLinePump
        {
            get
            {
                return (m_pumpModelID == VPUMP_ModelIDs.VPDP1300_FC || // DGP FC
                        m_pumpModelID == VPUMP_ModelIDs.VPSP1300_FC || // SP FC
                        m_pumpModelID == VPUMP_ModelIDs.VPSP1300_NC);  // SP NC
            }
        }
        private bool IsCLinePump
        {
            get
            {
                return (m_pumpModelID == VPUMP_ModelIDs.VPFP1_10_700 ||
                        m_pumpModelID == VPUMP_ModelIDs.VPFP5_0_700 ||
                        m_pumpModelID == VPUMP_ModelIDs.VPFP13_0_700 ||
                        m_pumpModelID == VPUMP_ModelIDs.VPSP1_10_700 ||
                        m_pumpModelID == VPUMP_ModelIDs.VPSP5_0_700 ||
                        m_pumpModelID == VPUMP_ModelIDs.VPSP13_0_700);
            }
        }

        /// <summary>
        /// Passed to the debug controls as DeviceType. Returns HPG only when the configuration
        /// version is above 1 and the model is one of the three listed; every other case gives an
        /// empty string. The parser must already exist.
        /// </summary>
        private String InternalPumpTypeIdentifier
        {
            get
            {
                // before 3.2 there was no DeviceType field
                if (m_ConfigurationParser.DriverConfigurationVersion() > 1)
                {
                    if (m_pumpModelID == VPUMP_ModelIDs.VPHP0_6_500 ||
                        m_pumpModelID == VPUMP_ModelIDs.VPSP1300_NC ||
                        m_pumpModelID == VPUMP_ModelIDs.VPFP13_0_700)
                    {
                        return "HPG"; // high precision gradient //
                    }
                    else
                    // We need to compare the TypeIdentifier only for HPG pumps. Other pumps use
                    // flow unit subtypes (which are always different) for comparison.
                    // ALL other pumps return an empty identification, because checking the model id is sufficient.
                    {                       
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
        }


        /// <summary>
        /// Attaches the grid handlers in code, after all Fill steps in ShowConfigurationDialog. The
        /// relay grid gets two CellValidating handlers, and they run in subscription order, so
        /// daGrVi_Relays_CellValidating sees a Cancel already set by the name check. The input
        /// grid's IO check is attached in the designer, so it runs before the name check.
        /// </summary>
        private void InitializeEvents()
        {
            // SignalList
            daGrVi_Signals.CellValidating += new DataGridViewCellValidatingEventHandler(DataGridView_NameValidating);
            daGrVi_Signals.CellEndEdit += new DataGridViewCellEventHandler(DataGridView_CellEndEdit);
            daGrVi_Signals.CellFormatting += new DataGridViewCellFormattingEventHandler(DataGridView_CellFormatting);
            daGrVi_Signals.DataError += new DataGridViewDataErrorEventHandler(daGrVi_Signals_DataError);

            // RelayList
            daGrVi_Relays.CellValidating += new DataGridViewCellValidatingEventHandler(DataGridView_NameValidating);
            daGrVi_Relays.CellValidating += new DataGridViewCellValidatingEventHandler(daGrVi_Relays_CellValidating);
            daGrVi_Relays.CellEndEdit += new DataGridViewCellEventHandler(DataGridView_CellEndEdit);
            daGrVi_Relays.CellFormatting += new DataGridViewCellFormattingEventHandler(DataGridView_CellFormatting);

            // InputList
            daGrVi_Inputs.CellValidating += new DataGridViewCellValidatingEventHandler(DataGridView_NameValidating);
            daGrVi_Inputs.CellEndEdit += new DataGridViewCellEventHandler(DataGridView_CellEndEdit);
            daGrVi_Inputs.CellFormatting += new DataGridViewCellFormattingEventHandler(DataGridView_CellFormatting);

            // ColumnsList
            daGrVi_Columns.CellValidating += new DataGridViewCellValidatingEventHandler(DataGridView_NameValidating);
            daGrVi_Columns.CellEndEdit += new DataGridViewCellEventHandler(DataGridView_CellEndEdit);
            daGrVi_Columns.CellFormatting += new DataGridViewCellFormattingEventHandler(DataGridView_CellFormatting);
        }

        private void InitializeWorkers()
        {
            downloadFirmwareCtrl.InitCallback(this as IFirmwareCtrlCallback);            
        }

        #region FETCH Pages
        //General
        private void FetchGeneralTabPage()
        {
            (checkBoxVirtualMode.Tag as XmlNode).InnerText = checkBoxVirtualMode.Checked.ToString();
            // The USB control writes its own address setting; FillGeneralTabPage gave it the
            // Address node. Like every Fetch method, this one assumes the matching Fill ran, since
            // it casts each control's Tag to the XmlNode stored there.
            usbConfigControl.SaveSettings();

            // The subtype is written only when the node exists and the combo has a non-empty
            // selection, so a hidden device type box leaves the stored value unchanged.
            XmlNode nodeDeviceType = coBo_DeviceType.Tag as XmlNode;
            if ((nodeDeviceType != null) && (!String.IsNullOrEmpty(coBo_DeviceType.SelectedItem as String)))
            {
                nodeDeviceType.InnerText = coBo_DeviceType.SelectedItem as String;
            }

            XmlNode nodeDegasserType = coBo_Degasser.Tag as XmlNode;
            if ((nodeDegasserType != null) && (!String.IsNullOrEmpty(coBo_Degasser.SelectedItem as String)))
            {
                // The displayed items are localized, so the index is mapped back into
                // m_degasserTypes to store the internal name; for example, index 1 stores the
                // second entry of coBo_Names.
                if ((coBo_Degasser.SelectedIndex >= 0) && (coBo_Degasser.SelectedIndex < m_degasserTypes.Length))
                {
                    nodeDegasserType.InnerText = m_degasserTypes[coBo_Degasser.SelectedIndex];
                }
            }
        }

        //Limits Pump1+2
        private void FetchLimitsTabPage()
        {
            // first pump
            flowPressLimitsCtrl1.SaveSettings();

            // second pump
            if (HasSecondFlowUnit)
            {
                flowPressLimitsCtrl2.SaveSettings();
            }
        }

        //Solvents Pump1+2
        private void FetchSolventsTabPage()
        {
            // first pump
            pumpConfigSolventsCtrl1.SaveSettings();

            // second pump
            if (HasSecondFlowUnit)
            {
                pumpConfigSolventsCtrl2.SaveSettings();
            }
        }

        //Pump
        private void FetchPumpTabPage()
        {
            (teBo_MainDeviceName.Tag as XmlNode).InnerText = teBo_MainDeviceName.Text;

            (teBo_PumpDeviceName1.Tag as XmlNode).InnerText = teBo_PumpDeviceName1.Text;
            if (HasSecondFlowUnit)
            {
                (teBo_PumpDeviceName2.Tag as XmlNode).InnerText = teBo_PumpDeviceName2.Text;
            }

            // SaveSettings must run before InstrumentMap is read, so that the map reflects the
            // user's choices. The main device gets the union of both maps: pump 1 using bit 0x1
            // and pump 2 using 0x2 gives 3.
            instrumentComboCtrlPump1.SaveSettings();
            long map = instrumentComboCtrlPump1.InstrumentMap;
            if (HasSecondFlowUnit)
            {
                instrumentComboCtrlPump2.SaveSettings();
                map |= instrumentComboCtrlPump2.InstrumentMap;
            }
            m_currentInstruments = map;

            // Each Instruments node is written only if it exists; in a single pump setup
            // m_cfgFlowUnitInternalName[0] is Pump and receives the first control's map.
            XmlNode xmlMainInstr = m_ConfigurationParser.GetDeviceParameterNode("MainDevice", "Instruments");
            if (null != xmlMainInstr) { xmlMainInstr.InnerText = m_currentInstruments.ToString(); }
            XmlNode xmlInstr = m_ConfigurationParser.GetDeviceParameterNode(m_cfgFlowUnitInternalName[0], "Instruments");
            if (null != xmlInstr) { xmlInstr.InnerText = instrumentComboCtrlPump1.InstrumentMap.ToString(); }
            if (HasSecondFlowUnit)
            {
                XmlNode xmlInstr2 = m_ConfigurationParser.GetDeviceParameterNode(m_cfgFlowUnitInternalName[1], "Instruments");
                if (null != xmlInstr2) { xmlInstr2.InnerText = instrumentComboCtrlPump2.InstrumentMap.ToString(); }
            }
            // The none entry yields an empty PortGlobalIdentifier, so selecting it clears the
            // stored purge port; a missing Tag node skips the write.
            XmlNode cfgWPSPort1 = coBo_WPSPurgePort1.Tag as XmlNode;
            PortInstance portInst1 = coBo_WPSPurgePort1.SelectedItem as PortInstance;
            if (null != cfgWPSPort1 && null != portInst1)
            {
                cfgWPSPort1.InnerText = portInst1.PortGlobalIdentifier;
            }

            if (HasSecondFlowUnit)
            {
                XmlNode cfgWPSPort2 = coBo_WPSPurgePort2.Tag as XmlNode;
                PortInstance portInst2 = coBo_WPSPurgePort2.SelectedItem as PortInstance;
                if (null != cfgWPSPort2 && null != portInst2)
                {
                    cfgWPSPort2.InnerText = portInst2.PortGlobalIdentifier;
                }
            }

            // teBo_SyncID is shown only for the HPG pump type. When the box is hidden, disabled or
            // empty, the stored SyncID is reset to 0 and, for an H-line pump outside demo mode,
            // replaced by a value derived from the connect address. When the box is visible,
            // enabled and filled, this block leaves the node as it is.
            if (teBo_SyncID.Tag != null)
            {
                if (!teBo_SyncID.Visible || !teBo_SyncID.Enabled || String.IsNullOrEmpty(teBo_SyncID.Text))
                {
                    // SyncID can't be set by the user
                    // it's derived automatically from the serial number of the module address
                    XmlNode xmlSyncID = teBo_SyncID.Tag as XmlNode;
                    if (null != xmlSyncID)
                    {
                        xmlSyncID.InnerText = "0";
                        if (this.IsHLinePump && !m_ConfigurationParser.IsDemoMode)
                        {
                            int serial;
                            // Parses everything after the first four characters of ConnectInfo as
                            // an integer, and the value stays 0 if that fails. For example, a tail
                            // of 70000 gives 70000 % 65535 + 1 = 4466, and any non-negative serial
                            // lands in 1 to 65535.
                            if (int.TryParse(this.ConnectInfo.Substring(4), out serial))
                            {
                                int hpgSyncId = serial % 65535 + 1;
                                xmlSyncID.InnerText = System.Convert.ToString(hpgSyncId);
                            }
                        }
                    }
                }
            }
        }

        //Eluent Consumption
        private void FetchEluentConsumptionTabPage()
        {
            // Only the dual gradient form binds these boxes. Tag stays null when the node was
            // missing, and such a box is then not written.
            if (m_pumpType == CfgPumpType.DGP)
            {
                if (chBo_ShareEluentBottles.Tag != null)
                {
                    (chBo_ShareEluentBottles.Tag as XmlNode).InnerText = System.Convert.ToString(chBo_ShareEluentBottles.Checked);
                }
                if (chBo_ShareWasteBottle.Tag != null)
                {
                    (chBo_ShareWasteBottle.Tag as XmlNode).InnerText = System.Convert.ToString(chBo_ShareWasteBottle.Checked);
                }
            }
        }

        /// <summary>
        /// Writes the grid lists back through ApplyBindingListConfiguration and lets the debug
        /// controls store their own settings.
        /// </summary>
        private void FetchDevicesTabPages()
        {
            // signals
            PropertyRepositoryHelpers.ApplyBindingListConfiguration(m_SignalList);

            //debug
            debugControls.FetchSettings();

            // digits
            XmlNode[] digitNodeCollection = this.teBo_FlowDigits.Tag as XmlNode[];
            // Flow precision is written to every node in the Tag array only when the text parses
            // to an integer from 0 to 6. For example, 4 is stored in Pump1 and Pump2, while 7 or
            // non-numeric text leaves the nodes unchanged and shows no error.
            int parseValue = -1;
            if ((null != digitNodeCollection) && 
                int.TryParse(this.teBo_FlowDigits.Text, out parseValue) && 
                (0 <= parseValue) && 
                (6 >= parseValue))
            {
                foreach (XmlNode digitNode in digitNodeCollection)
                {
                    digitNode.InnerText = teBo_FlowDigits.Text;
                }
            }

            // inputs
            PropertyRepositoryHelpers.ApplyBindingListConfiguration(m_InputList);

            // relays
            PropertyRepositoryHelpers.ApplyBindingListConfiguration(m_RelayList);

            //columns
            PropertyRepositoryHelpers.ApplyBindingListConfiguration(m_ColumnsList);
        }

        #endregion FETCH Pages



        #region FILL Pages
        /// <summary>
        /// Fills the pages after the solvents pages; the eluent and oven steps take pages out of
        /// the tab control when they don't apply.
        /// </summary>
        private void FillDevicesTabPages()
        {
            FillEluentConsumptionTabPage();
            FillOvenTabPages();
            FillPressureSignalsTabPage();
            FillDebugTabPage();
            FillRelaysTabPage();
            FillInputsTabPage();
        }

        /// <summary>
        /// Used only for the dual gradient form. A missing node leaves the box checked and disabled
        /// with no Tag, so FetchEluentConsumptionTabPage skips it. Boolean.Parse after ToLower
        /// accepts true or false and throws on any other text.
        /// </summary>
        private void FillEluentConsumptionTabPage()
        {
            if (m_pumpType == CfgPumpType.DGP)
            {
                XmlNode elNode = m_ConfigurationParser.GetDeviceParameterNode("MainDevice", "ShareEluentBottles");
                if (elNode != null)
                {
                    chBo_ShareEluentBottles.Tag = elNode;
                    chBo_ShareEluentBottles.Checked = Boolean.Parse(elNode.InnerText.ToLower());
                }
                else
                {
                    chBo_ShareEluentBottles.Checked = true;
                    chBo_ShareEluentBottles.Enabled = false;
                }
                XmlNode wsNode = m_ConfigurationParser.GetDeviceParameterNode("MainDevice", "ShareWasteBottles");
                if (wsNode != null)
                {
                    chBo_ShareWasteBottle.Tag = wsNode;
                    chBo_ShareWasteBottle.Checked = Boolean.Parse(wsNode.InnerText.ToLower());
                }
                else
                {
                    chBo_ShareWasteBottle.Checked = true;
                    chBo_ShareWasteBottle.Enabled = false;
                }
            }
            else
            {
                // A single pump setup has no sharing choice, so the page is taken out of the tab
                // control.
                taCo_ConfigOptions.Controls.Remove(taPa_EluentConsumption);
            }
        }

        /// <summary>
        /// Removes the oven and columns pages on every call, so the user never sees the oven name
        /// boxes or the columns grid.
        /// </summary>
        private void FillOvenTabPages()
        {
            // remove unused tab pages
            taCo_ConfigOptions.Controls.Remove(taPa_Oven);
            taCo_ConfigOptions.Controls.Remove(taPa_Columns);
        }

        /// <summary>
        /// Hides and disables both purge port combos and their labels whatever the model id.
        /// GetActConfiguration and the device type handler call it once a model is known.
        /// </summary>
        private void UpdateConfigurationControls (VPUMP_ModelIDs newID)
        {
            coBo_WPSPurgePort1.Visible = false;
            coBo_WPSPurgePort1.Enabled = false;
            coBo_WPSPurgePort2.Visible = false;
            coBo_WPSPurgePort2.Enabled = false;
            labelWPSPort1.Visible = false;
            labelWPSPort2.Visible = false;
        }

        /// <summary>
        /// Fill one or two Limits tab pages
        /// </summary>
        /// <param name="flowIdx">first pump = 0, second pump = 1</param>
        private void FillLimitsTabPage(int flowIdx)
        {
            // For a saved configuration of a real module that has a USB address, the module is
            // queried first, so its model can rewrite the limits nodes before they are bound.
            // ShowConfigurationDialog calls this method with 0 and 1, so the query runs twice.
            if ((!m_ConfigurationParser.IsDefaultConfiguration) && (!m_ConfigurationParser.IsDemoMode) && (!String.IsNullOrEmpty(m_ConfigurationParser.USBAddress)))
            {
                GetActConfiguration(m_ConfigurationParser.USBAddress);
            }
            if (0 == flowIdx)
            {
                flowPressLimitsCtrl1.LimitsNode = m_ConfigurationParser.GetDeviceLimitsNode(m_cfgFlowUnitInternalName[flowIdx]);
            }
            else if (1 == flowIdx && HasSecondFlowUnit)
            {
                flowPressLimitsCtrl2.LimitsNode = m_ConfigurationParser.GetDeviceLimitsNode(m_cfgFlowUnitInternalName[flowIdx]);
            }
            else
            {
                // Reached for index 1 when there is no second flow unit. This branch removes the
                // second Solvents page, and FillSolventsTabPage's matching branch removes the
                // second Limits page, so both second-pump pages go.
                taCo_ConfigOptions.Controls.Remove(taPa_Solvents2);
            }
        }

        /// <summary>
        /// Fill one or two Solvents tab pages
        /// </summary>
        /// <param name="flowIdx">first pump = 0, second pump = 1</param>
        private void FillSolventsTabPage(int flowIdx)
        {
            if (0 == flowIdx)
            {
                pumpConfigSolventsCtrl1.SolventsNode = m_ConfigurationParser.GetDeviceSolventsNode(m_cfgFlowUnitInternalName[flowIdx]);
                // Without a coBo_Solvents list, the solvent limit comes from the configuration's
                // RangeNumber; otherwise the device type handler sets it.
                if (m_deviceTypeSolvents == null)
                {
                    // in case the driver is not connected, use the maxNumberOfSolvents setting from the configuration (demo mode)
                    UpdateMaxNoSolvents(pumpConfigSolventsCtrl1);
                }
                pumpConfigSolventsCtrl1.CanChangeNumberOfSolvents = true;
            }
            else if (1 == flowIdx && HasSecondFlowUnit)
            {
                pumpConfigSolventsCtrl2.SolventsNode = m_ConfigurationParser.GetDeviceSolventsNode(m_cfgFlowUnitInternalName[flowIdx]);
                if (m_deviceTypeSolvents == null)
                {
                    // in case the driver is not connected, use the maxNumberOfSolvents setting from the configuration (demo mode)
                    UpdateMaxNoSolvents(pumpConfigSolventsCtrl2);
                }
                pumpConfigSolventsCtrl2.CanChangeNumberOfSolvents = true;
            }
            else
            {
                taCo_ConfigOptions.Controls.Remove(taPa_Limits2);
            }
        }


        // Update property MaxNumberOfSolvents depending on the the number of solvents defined in the device configuration
        private void UpdateMaxNoSolvents(GalleVan.LC200Series.PelvaZa.PumpConfigSolventsCtrl ctrl)
        {
            // Any failure, such as a missing RangeNumber node or non-numeric text, is swallowed
            // and leaves MaxNumberOfSolvents as it was, which is 6 from the designer unless
            // something changed it.
            try
            {
                if (ctrl != null)
                {
                    int deviceTypeSolvents;
                    if (ctrl.SolventsNode != null)
                    {
                        XmlNode rangeNumberNode = ctrl.SolventsNode.SelectSingleNode("RangeNumber");
                        // Parsed with the invariant culture, so the number is read the same way
                        // under any user locale.
                        deviceTypeSolvents = int.Parse(rangeNumberNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                        ctrl.MaxNumberOfSolvents = deviceTypeSolvents;
                    }
                }
            }
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// Signals come from the channel nodes for the current pump type's name, and
        /// FillBindingList also receives m_DebugMode. DataSource is reset to null first so that the
        /// grid rebinds to the refilled list.
        /// </summary>
        private void FillPressureSignalsTabPage()
        {
            PropertyRepositoryHelpers.FillBindingList(m_ConfigurationParser.GetChannelNodeList(m_pumpType.ToString()), m_SignalList, m_DebugMode);
            daGrVi_Signals.DataSource = null;
            daGrVi_Signals.DataSource = m_SignalList;

            // Header texts are set only when binding produced columns, and each column is looked
            // up by its property name.
            if (daGrVi_Signals.Columns.Count > 0)
            {
                daGrVi_Signals.Columns["Name"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                daGrVi_Signals.Columns["Name"].HeaderText = Properties.Resources.SignalColumnName;
                daGrVi_Signals.Columns["Enabled"].HeaderText = Properties.Resources.SignalColumnEnabled;
                daGrVi_Signals.Columns["Type"].HeaderText = Properties.Resources.SignalColumnType;
                daGrVi_Signals.Columns["Factor"].HeaderText = Properties.Resources.SignalColumnFactor;
            }
        }

        /// <summary>
        /// Ties the flow precision box to one Precision node per flow unit and shows the Pump1 or
        /// Pump value, with 3 as the default.
        /// </summary>
        private void FillDebugTabPage()
        {
            if (m_pumpType == CfgPumpType.DGP)
            {
                XmlNode[] digitNodes = new XmlNode[] 
                    { 
                        m_ConfigurationParser.GetDeviceLimitParameterNode("Pump1", "Flow", "Precision"), 
                        m_ConfigurationParser.GetDeviceLimitParameterNode("Pump2", "Flow", "Precision")
                    };
                this.teBo_FlowDigits.Tag = digitNodes;
            }
            else
            {
                this.teBo_FlowDigits.Tag = new XmlNode[] { m_ConfigurationParser.GetDeviceLimitParameterNode("Pump", "Flow", "Precision") };
            }
            this.teBo_FlowDigits.Text = m_ConfigurationParser.LimitParameter(m_pumpType == CfgPumpType.DGP ? "Pump1" : "Pump", "Flow", "Precision", "3");
            // The SyncID box is visible only for the HPG pump type and always starts empty;
            // FetchPumpTabPage treats an empty box as a request to derive the value.
            this.teBo_SyncID .Visible = (m_pumpType == (CfgPumpType.HPG));
            this.teBo_SyncID.Tag = m_ConfigurationParser.GetDeviceParameterNode("Pump", "HPGSyncID");
            this.teBo_SyncID.Text = "";
        }

        /// <summary>
        /// Unlike the signals page, this header setup assumes that binding produced columns; the
        /// last column fills the remaining width. Location and size are then fixed in pixels, which
        /// overrides the resource layout.
        /// </summary>
        private void FillRelaysTabPage()
        {
            PropertyRepositoryHelpers.FillBindingList(m_ConfigurationParser.GetRelayNodeList(), m_RelayList, m_DebugMode);
            daGrVi_Relays.DataSource = null;
            daGrVi_Relays.DataSource = m_RelayList;

            daGrVi_Relays.Columns[daGrVi_Relays.Columns.Count - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            daGrVi_Relays.Columns["Name"].HeaderText = Properties.Resources.RelayColumnName;
            daGrVi_Relays.Columns["Enabled"].HeaderText = Properties.Resources.RelayColumnEnabled;

            daGrVi_Relays.Location = new Point(13, 9);
            daGrVi_Relays.Size = new Size(400, 250);
        }

        private void FillInputsTabPage()
        {
            // Inputs are bound in the same way as relays; the last column takes the free width.
            PropertyRepositoryHelpers.FillBindingList(m_ConfigurationParser.GetInputNodeList(), m_InputList, m_DebugMode);
            daGrVi_Inputs.DataSource = null;
            daGrVi_Inputs.DataSource = m_InputList;

            daGrVi_Inputs.Columns[daGrVi_Inputs.Columns.Count - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            daGrVi_Inputs.Columns["Name"].HeaderText = Properties.Resources.InputColumnName;
            daGrVi_Inputs.Columns["Enabled"].HeaderText = Properties.Resources.InputColumnEnabled;
        }

        /// <summary>
        /// Requires the BrowseForHardware, DownloadFirmware, Address and Demo Mode nodes. A missing
        /// node or non-boolean text throws out of ShowConfigurationDialog.
        /// </summary>
        private void FillGeneralTabPage()
        {
            // get the user-driver exchange properties from the config
            XmlNode browseForHardwareNode = m_ConfigurationParser.GetDriverParameterNode("BrowseForHardware");
            m_BrowseForHardware = Boolean.Parse(browseForHardwareNode.InnerText);
            this.grBo_Connection.Tag = browseForHardwareNode;
            this.grBo_Connection.Enabled = m_BrowseForHardware;

            XmlNode downloadFirmwareNode = m_ConfigurationParser.GetDriverParameterNode("DownloadFirmware");
            m_DownloadFirmware = Boolean.Parse(downloadFirmwareNode.InnerText);

            XmlNode addressNode = m_ConfigurationParser.GetCommunicationParameterNode("Address");
            m_ModuleAddress = addressNode.InnerText;
            // The USB control receives the address node, the driver link and the help manager. It
            // then reports state changes and new hardware selections through the two events.
            usbConfigControl.Init(addressNode, m_SendReceive, m_HelpManager);
            usbConfigControl.OnDialogStateUpdated += new DialogStateUpdate(usbConfigControl_OnDialogStateUpdated);
            usbConfigControl.OnBrowseHardwareUpdate += new BrowseHardwareNewSelection(usbConfigControl_OnBrowseHardwareUpdate);

            // Controller Device Type
            coBo_DeviceType.Items.Clear();
            XmlNode nodeSubtype = m_ConfigurationParser.GetDeviceParameterNode("MainDevice", "Subtype");
            coBo_DeviceType.Enabled = true;
            if (nodeSubtype != null)
            {
                // Device type names come from the semicolon-separated coBo_Names attribute; for
                // example, A;B;C gives three items.
                XmlAttribute deviceNames = (XmlAttribute)nodeSubtype.Attributes.GetNamedItem("coBo_Names");
                if (deviceNames != null)
                {
                    m_deviceTypeNames = deviceNames.Value.Split(new char[] { (';') });
                    coBo_DeviceType.Items.AddRange(m_deviceTypeNames);
                }

                XmlNode maxNumberOfSolventsNode = nodeSubtype.Attributes.GetNamedItem("coBo_Solvents");
                if (maxNumberOfSolventsNode != null)
                {
                    XmlAttribute maxNumberOfSolvents = (XmlAttribute)maxNumberOfSolventsNode;
                    m_deviceTypeSolvents = maxNumberOfSolvents.Value.Split(new char[] { (';') });
                }

                string currentDeviceType = nodeSubtype.InnerText;
                // Setting SelectedItem raises coBo_DeviceType_SelectedIndexChanged at once, before
                // the pump and solvent pages are filled. If the stored subtype is not among the
                // items, nothing is selected and the group is hidden below.
                coBo_DeviceType.SelectedItem = currentDeviceType;
            }
            coBo_DeviceType.Tag = nodeSubtype;
            // The combo is selectable only with a current selection and at least two choices.
            coBo_DeviceType.Enabled = 
                (coBo_DeviceType.SelectedItem != null) && 
                (coBo_DeviceType.Items.Count > 1);
            coBo_DeviceType.Visible = (coBo_DeviceType.SelectedItem != null);
            grBo_DeviceType.Visible = (coBo_DeviceType.SelectedItem != null);

            // The index that the device type handler returns to when the user declines a change.
            m_CurrentDeviceTypeIndex = coBo_DeviceType.SelectedIndex;

            // Degasser: not used
            labelDegasserType.Visible = false;
            coBo_Degasser.Visible = false;
            coBo_Degasser.Items.Clear();
            // The degasser controls are hidden, but the node is still bound, so
            // FetchGeneralTabPage rewrites its current value. Array.IndexOf gives -1 for an
            // unknown stored value, which leaves no selection, and nothing is then written back.
            XmlNode nodeDegasser = m_ConfigurationParser.GetDeviceParameterNode("MainDevice", "Degasser");
            if (nodeDegasser != null)
            {
                XmlAttribute degasserTypes = (XmlAttribute)nodeDegasser.Attributes.GetNamedItem("coBo_Names");
                if (degasserTypes != null)
                {
                    m_degasserTypes = degasserTypes.Value.Split(new Char[] {(';')});
                    string[] trans = LocalizeComboBoxValues(this, "CoBo_Degasser_", m_degasserTypes);
                    coBo_Degasser.Items.AddRange(trans);
                }

                int currentDegasserType = Array.IndexOf(m_degasserTypes, nodeDegasser.InnerText);
                coBo_Degasser.SelectedIndex = currentDegasserType;
            }
            else
            {
                coBo_Degasser.Enabled = false;
            }

            coBo_Degasser.Tag = nodeDegasser;
            coBo_Degasser.Enabled =
                (coBo_Degasser.SelectedItem != null) &&
                (coBo_Degasser.Items != null) &&
                (coBo_Degasser.Items.Count > 1);
            // The second pump group is enabled only in a dual gradient setup.
            grBo_Pump2.Enabled = HasSecondFlowUnit;

            // get VirtualMode flag node and read the initial value
            XmlNode virtualModeNode = m_ConfigurationParser.GetDriverParameterNode("Demo Mode");
            // The Demo Mode node holds the virtual mode flag. Setting Checked raises
            // checkBoxVirtualMode_CheckedChanged when the value changes, and that handler sets
            // Enabled on the device type and firmware controls again.
            Boolean virtualMode = Boolean.Parse(virtualModeNode.InnerText.ToLower());
            this.checkBoxVirtualMode.Tag = virtualModeNode;
            this.checkBoxVirtualMode.Checked = virtualMode;
            usbConfigControl.UpdateVirtualModeStatus(virtualMode);

            // get a firmware file list already here so the update can be done without opening the config dlg
            if (m_DownloadFirmware && !checkBoxVirtualMode.Checked)
            {
                // The firmware list is fetched now only when downloading is allowed and demo mode
                // is off.
                downloadFirmwareCtrl.UpdateFirmwareList();
            }
        }

        /// <summary>
        /// A new hardware selection with an address queries the module again, which rewrites the
        /// limits, updates the model and locks the device type box.
        /// </summary>
        private void usbConfigControl_OnBrowseHardwareUpdate()
        {
            if (!String.IsNullOrEmpty(usbConfigControl.ConnectInfo))
            {
                GetActConfiguration(usbConfigControl.ConnectInfo);
            }
        }

        private void usbConfigControl_OnDialogStateUpdated(VanquishUtilities.DialogState newState)
        {
            // The state is kept for bu_OK_Click, which blocks saving unless it is NoError or the
            // no-address case.
            m_DialogState = newState;
        }

        /// <summary>
        /// Builds the purge port choices, binds the name boxes to their Device Name nodes and sets
        /// up instrument assignment. It needs m_purgePortNamesXML and m_instrumentInfo, and both
        /// are set before the dialog is shown.
        /// </summary>
        private void FillPumpTabPage()
        {
            // One empty PortInstance serves as the none choice in both combos. It matches nothing,
            // so it stays selected unless a listed port matches the stored value.
            PortInstance noPort = new PortInstance();
            coBo_WPSPurgePort1.Items.Add(noPort);
            coBo_WPSPurgePort1.SelectedItem = noPort;
            coBo_WPSPurgePort2.Items.Add(noPort);
            coBo_WPSPurgePort2.SelectedItem = noPort;

            System.Xml.XmlNode cfgPurgePort1 = m_ConfigurationParser.GetPurgePortNode(m_cfgFlowUnitInternalName[0]);
            // The stored value is parsed as driver\port, and a missing node gives an empty
            // instance. In a single pump setup the second default stays the empty instance, so
            // combo 2 keeps the none choice.
            PortInstance defaultPurgePod1 = new PortInstance(cfgPurgePort1 != null ? cfgPurgePort1.InnerText : "");
            coBo_WPSPurgePort1.Tag = cfgPurgePort1;

            PortInstance defaultPurgePod2 = noPort;
            if (HasSecondFlowUnit)
            {
                System.Xml.XmlNode cfgPurgePort2 = m_ConfigurationParser.GetPurgePortNode(m_cfgFlowUnitInternalName[1]);
                defaultPurgePod2 = new PortInstance(cfgPurgePort2 != null ? cfgPurgePort2.InnerText : "");
                coBo_WPSPurgePort2.Tag = cfgPurgePort2;
            }

            System.Xml.XmlDocument purgePortDoc = new System.Xml.XmlDocument();
            purgePortDoc.LoadXml(m_purgePortNamesXML);
            // Each PortNames/Driver element becomes one PortInstance, added to both combos and
            // selected wherever it matches the stored default. For example, a stored value DrvA\P1
            // selects the entry shown as P1 (DrvA).
            foreach (System.Xml.XmlNode portNode in purgePortDoc.SelectNodes("PortNames/Driver"))
            {
                PortInstance instance = new PortInstance(portNode);
                coBo_WPSPurgePort1.Items.Add(instance);
                if (instance.Matches(defaultPurgePod1))
                {
                    coBo_WPSPurgePort1.SelectedItem = instance;
                }
                coBo_WPSPurgePort2.Items.Add(instance);
                if (instance.Matches(defaultPurgePod2))
                {
                    coBo_WPSPurgePort2.SelectedItem = instance;
                }
            }

            // Device Name nodes must exist for MainDevice and the flow units. Their text also
            // seeds the cached names used by the duplicate checks.
            XmlNode mainDeviceNode = m_ConfigurationParser.GetDeviceParameterNode("MainDevice", "Device Name");
            teBo_MainDeviceName.Tag = mainDeviceNode;
            this.teBo_MainDeviceName.Text = mainDeviceNode.InnerText;
            m_MainDeviceName = mainDeviceNode.InnerText;

            XmlNode flowUnitNode1 = m_ConfigurationParser.GetDeviceParameterNode(m_cfgFlowUnitInternalName[0], "Device Name");
            teBo_PumpDeviceName1.Tag = flowUnitNode1;
            teBo_PumpDeviceName1.Text = flowUnitNode1.InnerText;
            m_PumpDeviceName[0] = flowUnitNode1.InnerText;

            if (HasSecondFlowUnit)
            {
                XmlNode flowUnitNode2 = m_ConfigurationParser.GetDeviceParameterNode(m_cfgFlowUnitInternalName[1], "Device Name");
                teBo_PumpDeviceName2.Tag = flowUnitNode2;
                teBo_PumpDeviceName2.Text = flowUnitNode2.InnerText;
                m_PumpDeviceName[1] = flowUnitNode2.InnerText;

                grBo_Pump1.Text = Properties.Resources.PumpNameLeft_Label;
                grBo_Pump2.Text = Properties.Resources.PumpNameRight_Label;
            }
            else
            {
                // SP configuration
                teBo_PumpDeviceName1.Width = 200;
                // For a single pump, the first name box is widened and shifted, and the second
                // pump's controls are hidden.
                teBo_PumpDeviceName1.Left = 160;
                labelPumpName1.Left = 155;
                teBo_PumpDeviceName2.Visible = false;
                labelPumpName2.Visible = false;
                grBo_Pump2.Visible = false;

                grBo_Pump1.Text = Properties.Resources.PumpName_Label;
            }

            //Setup instrument usage control
            List<CsConfigHelpers.InstrumentInfo> instList = new List<ConfigHelpers.InstrumentInfo>();
            // Offers each instrument slot that has a name among the 16 single-bit ids from 1<<0 to
            // 1<<15. For example, names for bits 0 and 2 give choices with maps 1 and 4.
            for (int idx = 0; idx < 16; ++idx)
            {
                if (!String.IsNullOrEmpty(m_instrumentInfo.GetInstrumentName((InstrumentID)(1 << idx))))
                {
                    instList.Add(new ConfigHelpers.InstrumentInfo((long)(1 << idx), m_instrumentInfo.GetInstrumentName((InstrumentID)(1 << idx))));
                }
            }
            instrumentComboCtrlPump1.SetInstruments(instList);
            instrumentComboCtrlPump2.SetInstruments(instList);
            // Both controls are loaded even in single pump mode, where both read the Pump node's
            // map; they are shown and enabled only when there is a second flow unit.
            instrumentComboCtrlPump1.InstrumentMap = m_ConfigurationParser.GetDeviceInstrumentMap(m_cfgFlowUnitInternalName[0]);
            instrumentComboCtrlPump2.InstrumentMap = m_ConfigurationParser.GetDeviceInstrumentMap(m_cfgFlowUnitInternalName[1]);

            instrumentComboCtrlPump1.Visible = HasSecondFlowUnit;
            instrumentComboCtrlPump2.Visible = HasSecondFlowUnit;
            instrumentComboCtrlPump1.Enabled = HasSecondFlowUnit;
            instrumentComboCtrlPump2.Enabled = HasSecondFlowUnit;
            labelTimebase1.Visible = HasSecondFlowUnit;

            // These handlers check for name clashes when both flow units would serve the same
            // instrument.
            instrumentComboCtrlPump1.InstrumentMapChanged += new ConfigHelpers.SelectedInstrumentMapValidating(instrumentComboCtrlPump1_InstrumentMapChanged);
            instrumentComboCtrlPump2.InstrumentMapChanged += new ConfigHelpers.SelectedInstrumentMapValidating(instrumentComboCtrlPump2_InstrumentMapChanged);
        }

        private bool CheckDuplicateDeviceNames(String deviceName, out String errorString, bool checkServiceChannels)
        {
            return CheckDuplicateDeviceNames(deviceName, out errorString, IsAttachedTo.All, checkServiceChannels);
        }

        /// <summary>
        /// Returns false with a resource message at the first clash, checking in this order: main
        /// device, oven, oven channel, pump names, enabled signals, debug channels, and enabled
        /// relays, inputs and columns. Disabled entries never clash, so enabling a grid row can
        /// validate its own name without matching itself.
        /// </summary>
        private bool CheckDuplicateDeviceNames(String deviceName, out String errorString, IsAttachedTo attachedTo, bool checkServiceChannels)
        {
            errorString = String.Empty;
            // True only for a dual gradient setup whose two flow units share no instrument bit.
            // For example, maps 1 and 2 give true, while maps 1 and 3 share bit 1 and give false.
            bool bothAttached = HasSecondFlowUnit && ((instrumentComboCtrlPump1.CurrentInstrumentMap & instrumentComboCtrlPump2.CurrentInstrumentMap) == 0);

            if (m_MainDeviceName.Equals(deviceName))
            {
                errorString = Properties.Resources.MainDeviceNameExists;
                return false;
            }
            if (m_ovenDeviceName.Equals(deviceName))
            {
                errorString = Properties.Resources.OvenDeviceNameExists;
                return false;
            }
            if (m_ovenTempChannelName.Equals(deviceName))
            {
                errorString = Properties.Resources.OvenChannelDeviceNameExists;
                return false;
            }
            // When the flow units serve separate instruments, only the pump name on the side being
            // checked can clash; otherwise both pump names are checked. Here attachedTo is
            // compared with the member whose value is zero, and below with Right.
            if (!bothAttached || (0 == attachedTo))
            {
                if (m_PumpDeviceName[0].Equals(deviceName))
                {
                    errorString = (HasSecondFlowUnit) ? Properties.Resources.PumpDeviceNameExistsDGP : Properties.Resources.PumpDeviceNameExistsSinglePump;
                    return false;
                }
            }
            if ((!bothAttached) || (IsAttachedTo.Right == attachedTo))
            {
                if ((!String.IsNullOrEmpty(m_PumpDeviceName[1])) && (m_PumpDeviceName[1].Equals(deviceName)))
                {
                    errorString = Properties.Resources.PumpDeviceNameExistsSinglePump;
                    return false;
                }
            }

            int channelCount = 0;
            // In dual gradient mode, each signal's side comes from c_pressureChannelTB_DGP by
            // position, and a signal is compared only when the check covers All or the same side.
            // Single pump mode compares every signal.
            foreach (PropertyRepository r in m_SignalList)
            {
                IsAttachedTo loopAttachedTo = attachedTo;
                if (HasSecondFlowUnit)
                    loopAttachedTo = c_pressureChannelTB_DGP[channelCount];

                if (!HasSecondFlowUnit || (IsAttachedTo.All == attachedTo) || (attachedTo == loopAttachedTo)) 
                {
                    PropertyData nameProp = r.FindProperty("Name");
                    bool nameEnableValue = Convert.ToBoolean(r.FindProperty("Enabled").Value);
                    if (nameEnableValue && deviceName.Equals(nameProp.Value.ToString()))
                    {
                        errorString = Properties.Resources.SignalDeviceNameExists;
                        return false;
                    }
                }
                ++channelCount;
            }

            // The debug controls run their own check, which includes service channels when asked,
            // and they set errorString themselves.
            if (!debugControls.CheckDebugChannelsForDuplicateNames(deviceName, checkServiceChannels, out errorString))
            {
                return false;
            }

            foreach (PropertyRepository r in m_RelayList)
            {
                PropertyData nameProp = r.FindProperty("Name");
                bool nameEnableValue = Convert.ToBoolean(r.FindProperty("Enabled").Value);
                if (nameEnableValue && deviceName.Equals(nameProp.Value.ToString()))
                {
                    errorString = Properties.Resources.RelayDeviceNameExists;
                    return false;
                }
            }

            foreach (PropertyRepository r in m_InputList)
            {
                PropertyData nameProp = r.FindProperty("Name");
                bool nameEnableValue = Convert.ToBoolean(r.FindProperty("Enabled").Value);
                if (nameEnableValue && deviceName.Equals(nameProp.Value.ToString()))
                {
                    errorString = Properties.Resources.InputDeviceNameExists;
                    return false;
                }
            }

            foreach (PropertyRepository r in m_ColumnsList)
            {
                PropertyData nameProp = r.FindProperty("Name");
                bool nameEnableValue = Convert.ToBoolean(r.FindProperty("Enabled").Value);
                if (nameEnableValue && deviceName.Equals(nameProp.Value.ToString()))
                {
                    errorString = Properties.Resources.ColumnDeviceNameExists;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Used when the two flow units share an instrument, in which case their names must differ.
        /// Sets or clears the error on the sending control.
        /// </summary>
        private bool CheckExclusiveDevicesForDuplicateNames(Object sender)
        {
            if ((!String.IsNullOrEmpty(m_PumpDeviceName[0])) && (!String.IsNullOrEmpty(m_PumpDeviceName[1])) && (m_PumpDeviceName[0].Equals(m_PumpDeviceName[1])))
            {
                m_ErrorProvider.SetError(sender as Control, Properties.Resources.PumpDeviceNameExistsDGPPump);
                return false;
            }

            m_ErrorProvider.SetError(sender as Control, String.Empty);
            return true;
        }

        /// <summary>
        /// Validates a new instrument map for pump 1. If it overlaps pump 2's current map, the two
        /// pump names must be distinct; otherwise the change is accepted and any earlier error is
        /// cleared. The handler for pump 2 mirrors this.
        /// </summary>
        private void instrumentComboCtrlPump1_InstrumentMapChanged(Object sender, CsConfigHelpers.SelectedInstrumentMapValidatingArgs args)
        {
            if (HasSecondFlowUnit && ((args.NewValue & instrumentComboCtrlPump2.CurrentInstrumentMap) != 0))
            {
                args.Validated = CheckExclusiveDevicesForDuplicateNames(sender);
            }
            else
            {
                m_ErrorProvider.SetError(sender as Control, "");
                args.Validated = true;
            }
        }

        private void instrumentComboCtrlPump2_InstrumentMapChanged(Object sender, CsConfigHelpers.SelectedInstrumentMapValidatingArgs args)
        {
            if (HasSecondFlowUnit && ((args.NewValue & instrumentComboCtrlPump1.CurrentInstrumentMap) != 0))
            {
                args.Validated = CheckExclusiveDevicesForDuplicateNames(sender);
            }
            else
            {
                m_ErrorProvider.SetError(sender as Control, "");
                args.Validated = true;
            }
        }

        private bool ValidateDeviceName(String deviceName, out String errorString)
        {
            return ValidateDeviceName(deviceName, out errorString, IsAttachedTo.All);
        }

        /// <summary>
        /// The rules run in order: the name must not be empty, must not match the pattern, must
        /// have at most 24 characters, and must not clash. For example, Pump_1 and Flow%A pass,
        /// 2Pump fails on its leading digit, Pump-1 fails on the hyphen, and a 25-character name
        /// fails on length.
        /// </summary>
        private bool ValidateDeviceName(String deviceName, out String errorString, IsAttachedTo attachedTo)
        {
            errorString = String.Empty;

            if (deviceName.Length == 0)
            {
                errorString = Properties.Resources.DeviceNameEmpty;
                return false;
            }
            // The pattern matches a leading digit or any character other than letters, digits,
            // underscore and percent, and any match makes the name invalid.
            Regex regEx = new Regex(@"^\d|[^a-zA-Z0-9_%]");
            if (regEx.Match(deviceName).Success)
            {
                errorString = Properties.Resources.DeviceNameInvalid;
                return false;
            }
            if (deviceName.Length > 24)
            {
                errorString = Properties.Resources.DeviceNameTooLong;
                return false;
            }

            // Service channels count in the duplicate check only while the debug controls have
            // them enabled.
            if (!CheckDuplicateDeviceNames(deviceName, out errorString, attachedTo, debugControls.ServiceChannelsEnabled))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Translate internal combo box values using the resources of the assembly of the given object
        /// </summary>
        internal static string[] LocalizeComboBoxValues(Object obj, String prefix, String[] internalList)
        {
            // Returns null for a null or empty list. Each entry is looked up as the prefix plus
            // the internal name, for example CoBo_Degasser_ plus an entry.
            // ResourceManager.GetString returns null for a missing key, so that item is null in
            // the result.
            if ((internalList == null) || (internalList.Length == 0))
            {
                return null;
            }

            System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("Brimerel.Vanquish.Config.Properties.Resources", obj.GetType().Assembly);
            if (resourceManager == null)
            {
                return null;
            }

            string[] localizedList = new string[internalList.Length];
            for (int idx = 0; idx < internalList.Length; ++idx)
            {
                string resourceKey = prefix + internalList[idx];
                localizedList[idx] = resourceManager.GetString(resourceKey);
            }
            return localizedList;
        }

        /// <summary>
        /// Maps the selected tab's control name to a help topic. The debug page shares the signals
        /// topic, and unknown names fall back to the pump topic.
        /// </summary>
        private HelpTopics.TopicId GetCurrentHelpTopic()
        {
            switch (taCo_ConfigOptions.SelectedTab.Name)
            {
                case "taPa_General":
                    return HelpTopics.TopicId.VanquishPump_General;
                case "taPa_Pump":
                    return HelpTopics.TopicId.VanquishPump_Pump;
                case "taPa_Limits1":
                case "taPa_Limits2":
                    return HelpTopics.TopicId.VanquishPump_Limits;
                case "taPa_Solvents1":
                case "taPa_Solvents2":
                    return HelpTopics.TopicId.VanquishPump_Solvents;
                case "taPa_EluentConsumption":
                    return HelpTopics.TopicId.VanquishPump_EluentConsumption;
                case "taPa_Oven":
                    return HelpTopics.TopicId.VanquishPump_Oven;
                case "taPa_Columns":
                    return HelpTopics.TopicId.VanquishPump_Columns;
                case "taPa_Signals":
                case "taPa_DebugSignals":
                    return HelpTopics.TopicId.VanquishPump_Signals;
                case "taPa_Relays":
                    return HelpTopics.TopicId.VanquishPump_Relays; 
                case "taPa_Inputs":
                    return HelpTopics.TopicId.VanquishPump_Inputs; 
                default:
                    return HelpTopics.TopicId.VanquishPump_Pump;
            }
        }
        #endregion FILL Pages




        #region IConfigDialog Members

        /// <summary>
        /// The setter stores the host's instrument map and writes it to MainDevice/Instruments at
        /// once, without waiting for OK. A default configuration copies the map to each flow unit
        /// as well; otherwise a flow unit keeps its own map unless that map shares no bit with the
        /// new one.
        /// </summary>
        public Int64 AttachedTo
        {
            get 
            {  
                return (m_currentInstruments); 
            }
            set
            {
                m_currentInstruments = value;
                // the above only covers future usage/definition
                // we have to set the instrument control bits in the configuration section already
                if (null != m_ConfigurationParser)
                {
                    XmlNode xmlInstr = m_ConfigurationParser.GetDeviceParameterNode("MainDevice", "Instruments");
                    if (null != xmlInstr) { xmlInstr.InnerText = m_currentInstruments.ToString(); }
                    if (m_ConfigurationParser.IsDefaultConfiguration)
                    {
                        // also check device defaults
                        for (int idx = 0; idx < 2; ++idx)
                        {
                            if (String.IsNullOrEmpty(m_cfgFlowUnitInternalName[idx]))
                                break;
                            XmlNode xmlSubDevInstr = m_ConfigurationParser.GetDeviceParameterNode(m_cfgFlowUnitInternalName[idx], "Instruments");
                            if (null != xmlSubDevInstr) { xmlSubDevInstr.InnerText = m_currentInstruments.ToString(); }
                        }
                    }
                    else
                    {
                        // we have to check if we accidentially remove all instrument usage for the subdevices
                        // i.e. user clears usage on one device with other already disabled
                        int map = 0x0001;
                        // Finds the lowest set bit of the new map within bits 0 to 15; for
                        // example, 12 (binary 1100) stops at 4. If none of those bits is set, map
                        // reaches 0x10000 and no flow unit is changed.
                        for (; map < 0x10000 && ((m_currentInstruments & map) == 0); map = map << 1) ;
                        if (map < 0x10000)
                        {
                            for (int idx = 0; idx < 2; ++idx)
                            {
                                if (String.IsNullOrEmpty(m_cfgFlowUnitInternalName[idx]))
                                    break;
                                XmlNode xmlSubDevInstr = m_ConfigurationParser.GetDeviceParameterNode(m_cfgFlowUnitInternalName[idx], "Instruments");
                                if (null != xmlSubDevInstr)
                                {
                                    // A flow unit whose map shares no bit with the new map would
                                    // be left without a usable instrument, so it gets the lowest
                                    // bit found. For example, with a new map of 12, a stored map
                                    // of 1 becomes 4, while a stored map of 8 stays.
                                    Int64 subMap = System.Convert.ToInt64(xmlSubDevInstr.InnerText);
                                    if ((m_currentInstruments & subMap) == 0)
                                    {
                                        // sub device has disabled usage
                                        xmlSubDevInstr.InnerText = map.ToString();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Must be set before ShowConfigurationDialog, because FillPumpTabPage asks it for
        /// instrument names.
        /// </summary>
        public IInstrumentInfo InstrumentConfiguration
        {
            set { m_instrumentInfo = value; }
        }

        /// <summary>
        /// Get the configuration string as a formated xml string
        /// </summary>
        public String Configuration
        {
            // called when it's time to use data from this dialog - we return newly formated xml string
            get
            {
                Trace.WriteLine("Getting the pump configuration from the configuration dialog");
                // Returns the parser's XML, which holds every edit the Fetch methods wrote into
                // its nodes. It also holds values written earlier by AttachedTo or by limit
                // adaptation, even if the dialog was cancelled.
                return m_ConfigurationParser.XML;
            }
            // called on configure - the xml string comes as a string parameter
            set
            {
                Trace.WriteLine("Setting the pump configuration for the configuration dialog");
                // Loading into a throwaway document first makes malformed XML throw before the
                // existing parser is replaced.
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(value);
                m_ConfigurationParser = new VanquishPump_ConfigurationParser(value);
            }
        }

        /// <summary>
        /// Get the configuration string as a formated xml string
        /// </summary>
        public String ConfigurationReport
        {
            get
            {
                // The report reads the parser, only the first flow unit's limits and solvents
                // controls, and the instrument info.
                PumpVanquish_ReportGenerator reportObj =
                    new PumpVanquish_ReportGenerator(
                        m_ConfigurationParser,
                        m_pumpType,
                        m_cfgFlowUnitInternalName,
                        flowPressLimitsCtrl1,
                        pumpConfigSolventsCtrl1,
                        m_instrumentInfo);
                return reportObj.BuildConfigurationReport();
            }
        }

        /// <summary>
        /// Entry point. Call Configuration, then InstrumentConfiguration, then this method. Returns
        /// true only when the dialog closed with OK; a configuration version outside 1 to 2 returns
        /// false without showing anything.
        /// </summary>
        public Boolean ShowConfigurationDialog(IConfigDriverExchange configDriverExchange)
        {
            // Port names are fetched before anything else because FillPumpTabPage parses them.
            configDriverExchange.GetPortNames(PortTypes.SerialPort, out m_purgePortNamesXML);

            Trace.WriteLine("Starting the pump configuration dialog");

            m_SendReceive = configDriverExchange as IConfigSendReceive;
            m_DebugMode = configDriverExchange.DebugMode;

            // prepare the debug controls
            ParentConfigPageArguments args;
            // The debug controls get the shared tab control, the error provider, the parser and
            // this form's validation callbacks, so their name edits go through the same rules.
            args.ParentTabControl = this.taCo_ConfigOptions;
            args.ParentPage = this.taPa_DebugSignals;
            args.IsDebugMode = m_DebugMode;
            args.ErrorProvider = this.m_ErrorProvider;
            args.ConfigParser = this.m_ConfigurationParser;
            args.DeviceNameValidationCb = new OnTriggerValidateDeviceName(ValidateDeviceName);
            args.DuplicateDeviceNamesCb = new OnTriggerCheckDuplicateDeviceNames(CheckDuplicateDeviceNames);
            args.DuplicateDeviceNamesCbOnInstrument = null; // not supported by this driver yet
            debugControls.AttachToParentControl(args);
            debugControls.FillSettings();

            m_ConfigVersion = m_ConfigurationParser.DriverConfigurationVersion();
            // Fill order matters. General sets the device type list, the solvent limits and the
            // demo flag used later; Pump binds the names needed by the duplicate checks; limits
            // and solvents are filled for both indexes, with index 1 removing pages in single pump
            // mode; then the grids are filled, and the grid events are attached last.
            if ((m_ConfigVersion >= 1) && (m_ConfigVersion <= 2))
            {
                FillGeneralTabPage();
                FillPumpTabPage();

                FillLimitsTabPage(0);
                FillSolventsTabPage(0);

                FillLimitsTabPage(1);
                FillSolventsTabPage(1);

                FillDevicesTabPages();
                InitializeEvents();

                this.Text = String.Format(Properties.Resources.DlgTitleConfiguration_F, m_dialogCaption);

                // ShowDialog blocks until bu_OK_Click, Cancel or the firmware control sets
                // DialogResult.
                if (ShowDialog(configDriverExchange.ParentWindow) == DialogResult.OK)
                {
                    Trace.WriteLine("Pump config dialog was finished with OK");
                    return true;
                }

                Trace.WriteLine("Pump config dialog was finished with " + DialogResult.ToString());
            }
            else
            {
                Trace.WriteLine("Pump configuration could not be read - wrong or missing config version");
            }
            Trace.WriteLine("Pump config dialog was aborted");
            return false;
        }

        /// <summary>
        /// This is the USB address stored in the configuration, not the one currently selected in
        /// the USB control.
        /// </summary>
        public string ConnectInfo
        {
            get { return (m_ConfigurationParser.USBAddress); }
        }

        /// <summary>
        /// Describes this device for an instrument: the MainDevice subtype, with a left, right or
        /// both suffix in dual gradient mode when instID is part of the current map. For example, a
        /// current map of 3 with a Pump1 map of 3 gives the both-pumps suffix. A current map of 3
        /// with Pump1 at 1, Pump2 at 2 and instID 2 gives the right suffix.
        /// </summary>
        public string InstrumentInfo(InstrumentID instID)
        {
            string instrumentSubDevName = m_ConfigurationParser.DeviceParameter("MainDevice", "Subtype", "");

            if (HasSecondFlowUnit)
            {
                // we currently don't have a way to suppress just one flow unit being used 
                // while other should be...
                Int64 leftInstID = m_ConfigurationParser.GetDeviceInstrumentMap("Pump1");
                Int64 rightInstID = m_ConfigurationParser.GetDeviceInstrumentMap("Pump2");

                if ((m_currentInstruments & (Int64)instID) != 0)
                {
                    if (m_currentInstruments == leftInstID)
                    {
                        return instrumentSubDevName + " - " + Properties.Resources.LeftRightPump;
                    }
                    if (leftInstID == (Int64)instID)
                    {
                        return instrumentSubDevName + " - " + Properties.Resources.LeftPump;
                    }
                    if (rightInstID == (Int64)instID)
                    {
                        return instrumentSubDevName + " - " + Properties.Resources.RightPump;
                    }
                    return (instrumentSubDevName);
                }
                return (instrumentSubDevName);
            }

            return (instrumentSubDevName);
        }
        #endregion IConfigDialog Members

        #region IFirmwareCtrlCallback Members

        /// <summary>
        /// Forwards to the driver when the exchange supports sending; otherwise it answers with an
        /// empty string.
        /// </summary>
        public void SendReceive(string inStr, out string outStr)
        {
            if (m_SendReceive != null)
            {
                m_SendReceive.SendReceive(inStr, out outStr);
            }
            else
            {
                outStr = String.Empty;
            }
        }

        /// <summary>
        /// Upgrading is offered only for a saved configuration whose stored address is non-empty
        /// and equals the address selected in the USB control.
        /// </summary>
        public bool CanUpgradeFirmware
        {
            get
            {
                return
                    !m_ConfigurationParser.IsDefaultConfiguration &&
                    !String.IsNullOrEmpty(m_ModuleAddress) &&
                    m_ModuleAddress.Equals(this.usbConfigControl.ConnectInfo);
            }
        }

        public void UpdateDialogState(VanquishUtilities.DialogState newState)
        {
            m_DialogState = newState;
        }

        /// <summary>
        /// Assigning DialogResult on the modal form closes it, so the firmware control can end the
        /// dialog.
        /// </summary>
        public void UpdateDialogResult(DialogResult newRes)
        {
            DialogResult = newRes;
        }
        #endregion IFirmwareCtrlCallback Members






        #region Event Handling

        #region DataGrid
        /// <summary>
        /// Factor cells get a fixed message and other columns show the exception text; the message
        /// goes on the current row.
        /// </summary>
        private void daGrVi_Signals_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            String message;
            DataGridView dataGrid = sender as DataGridView;
            if (null != dataGrid)
            {
                if (dataGrid.Columns[e.ColumnIndex].DataPropertyName == "Factor")
                {
                    message = Properties.Resources.FactorValueInvalid;
                }
                else
                {
                    message = e.Exception.Message;
                }
                dataGrid.CurrentRow.ErrorText = message;
            }
        }

        private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            DataGridEventHelpers.DataGridView_CellFormatting(sender, e);
        }

        private void DataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            DataGridEventHelpers.DataGridView_CellEndEdit(sender, e);
        }

        /// <summary>
        /// Runs only for edited cells. Editing Name on an enabled row validates the new text.
        /// Ticking Enabled validates the row's existing name, and because the row is still disabled
        /// in the list until the edit commits, it cannot clash with itself.
        /// </summary>
        private void DataGridView_NameValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            String errorString;

            DataGridView dataGrid = sender as DataGridView;
            if (null != dataGrid)
            {
                if (dataGrid.IsCurrentCellDirty)
                {
                    BindingList<PropertyRepository> dataSource = dataGrid.DataSource as BindingList<PropertyRepository>;
                    PropertyData propertyData = dataSource[e.RowIndex].FindProperty(dataGrid.Columns[e.ColumnIndex].DataPropertyName);
                    PropertyData nameData = dataSource[e.RowIndex].FindProperty("Name");
                    PropertyData enabledData = dataSource[e.RowIndex].FindProperty("Enabled");
                    if (dataGrid.Columns[e.ColumnIndex].DataPropertyName == "Name")
                    {
                        if (enabledData != null && Convert.ToBoolean(enabledData.Value))
                        {
                            if (!ValidateDeviceName(e.FormattedValue.ToString(), out errorString))
                            {
                                // An unchanged name is accepted even when validation fails, so
                                // leaving a cell with its original value never blocks.
                                if ((null != propertyData) &&
                                    (propertyData.Value.ToString() != e.FormattedValue.ToString())
                                   )
                                {
                                    dataGrid.CurrentRow.ErrorText = errorString;
                                    e.Cancel = true;
                                    return;
                                }
                            }
                        }
                    }
                    else if (dataGrid.Columns[e.ColumnIndex].DataPropertyName == "Enabled")
                    {
                        Boolean enabled = Convert.ToBoolean(e.FormattedValue);
                        if (nameData != null && enabled)
                        {
                            if (!ValidateDeviceName(nameData.Value.ToString(), out errorString))
                            {
                                dataGrid.CurrentRow.ErrorText = errorString;
                                e.Cancel = true;
                            }
                        }
                    }
                }
            }
        }
        #endregion DataGrid

        #region General
        private void bu_DownloadFirmware_Click(object sender, EventArgs e)
        {
        }
        #endregion General

        #region Pumps
        // pumps name textbox
        private void teBo_PumpDeviceName_Validating(object sender, CancelEventArgs e)
        {
            String errorString = null;
            TextBox tb = sender as System.Windows.Forms.TextBox;
            // Box 1 is the Left side and any other box is Right. The side both indexes
            // m_PumpDeviceName and limits the duplicate check, and unchanged text skips
            // validation.
            IsAttachedTo tbInstAttach = tb == teBo_PumpDeviceName1 ? IsAttachedTo.Left : IsAttachedTo.Right;
            if (null != m_PumpDeviceName[(int)tbInstAttach] && !m_PumpDeviceName[(int)tbInstAttach].Equals(tb.Text))
            {
                if (!ValidateDeviceName(tb.Text, out errorString, tbInstAttach))
                {
                    this.m_ErrorProvider.SetError(tb, errorString);
                    e.Cancel = true;
                }
            }
        }
        private void teBo_PumpDeviceName_Validated(object sender, EventArgs e)
        {
            TextBox tb = sender as System.Windows.Forms.TextBox;
            IsAttachedTo tbInstAttach = tb == teBo_PumpDeviceName1 ? IsAttachedTo.Left : IsAttachedTo.Right;
            // Only a validated name becomes the cached name that later checks compare against.
            m_PumpDeviceName[(int)tbInstAttach] = tb.Text;
            this.m_ErrorProvider.SetError(tb, "");
        }

        // main device name textbox
        private void teBo_MainDeviceName_Validating(object sender, CancelEventArgs e)
        {
            String errorString = null;
            TextBox tb = sender as System.Windows.Forms.TextBox;
            // Unchanged text skips validation, so the cached name never clashes with itself.
            if (!m_MainDeviceName.Equals(tb.Text))
            {
                if (!ValidateDeviceName(tb.Text, out errorString))
                {
                    this.m_ErrorProvider.SetError(tb, errorString);
                    e.Cancel = true;
                }
            }
        }
        private void teBo_MainDeviceName_Validated(object sender, EventArgs e)
        {
            TextBox tb = sender as System.Windows.Forms.TextBox;
            m_MainDeviceName = tb.Text;
            this.m_ErrorProvider.SetError(this.teBo_MainDeviceName, "");
        }
        #endregion Pumps

        #region Ovens
        // module 3rd party device name additional temperature ovens name textbox
        private void teBo_ColumnDeviceName_Validated(object sender, EventArgs e)
        {
            // The oven and channel boxes sit on the oven page that FillOvenTabPages removes; their
            // handlers follow the same cache pattern as the pump names.
            TextBox tb = sender as System.Windows.Forms.TextBox;
            m_ovenDeviceName = tb.Text;
            this.m_ErrorProvider.SetError(this.teBo_ColumnDeviceName, "");
        }

        private void teBo_ColumnDeviceName_Validating(object sender, CancelEventArgs e)
        {
            String errorString = null;
            TextBox tb = sender as System.Windows.Forms.TextBox;
            if (!m_ovenDeviceName.Equals(tb.Text))
            {
                if (!ValidateDeviceName(tb.Text, out errorString))
                {
                    this.m_ErrorProvider.SetError(tb, errorString);
                    e.Cancel = true;
                }
            }
        }

        // module 3rd party device name tempertaure channel name textbox
        private void teBo_TemperatureChannelName_Validated(object sender, EventArgs e)
        {
            TextBox tb = sender as System.Windows.Forms.TextBox;
            m_ovenTempChannelName = tb.Text;
            this.m_ErrorProvider.SetError(this.teBo_TemperatureChannelName, "");
        }

        private void teBo_TemperatureChannelName_Validating(object sender, CancelEventArgs e)
        {
            String errorString = null;
            TextBox tb = sender as System.Windows.Forms.TextBox;
            if (!m_ovenTempChannelName.Equals(tb.Text))
            {
                if (!ValidateDeviceName(tb.Text, out errorString))
                {
                    this.m_ErrorProvider.SetError(tb, errorString);
                    e.Cancel = true;
                }
            }
        }
        #endregion Ovens
                

        private void bu_OK_Click(object sender, EventArgs e)
        {
            // A configuration that fits but has no address can still be saved once the user agrees
            // to demo mode; cancelling the prompt returns and keeps the dialog open. Any other
            // state besides NoError shows its message and blocks saving.
            if (VanquishUtilities.DialogState.HasExitAndFitsButNoAddress == m_DialogState)
            {
                // we read a configuration without a particular serial number
                // ask if module is really missing and what to do with this information
                // i.e. demo mode selection
                if (!this.checkBoxVirtualMode.Checked)
                {
                    // user accepts missing instrument, set demo mode 
                    if (MessageBox.Show(Properties.Resources.ConfigurationEmptyModuleAddress,
                                Properties.Resources.ConfigurationProblemCaption,
                                MessageBoxButtons.OKCancel,
                                MessageBoxIcon.Warning) == DialogResult.OK)
                    {
                        // go demo mode
                        checkBoxVirtualMode.Checked = true;
                    }
                    else
                    {
                        // we are NOT allowed to close dialog!
                        return;
                    }
                }
            }
            else if (VanquishUtilities.DialogState.NoError != m_DialogState)
            {
                // there is a duplicate odd problem situation
                // user has to correct config here 
                // we have to avoid saving this config because app might crash 
                // depending on following driver implementation...
                MessageBox.Show(ConfigResourceManager.GetString(m_DialogState.ToString()),
                            Properties.Resources.ConfigurationProblemCaption,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                return;
            }

            // DialogResult is set before the Fetch steps; the modal form closes only after this
            // handler returns, so they still run.
            DialogResult = DialogResult.OK;

            // remove the Default flag
            XmlNode defaultNode = m_ConfigurationParser.GetDriverParameterNode("Default Config");
            // Clearing the Default Config flag marks the configuration as saved, so later openings
            // treat it as non-default; for example, FillLimitsTabPage will then query the module.
            if (defaultNode != null)
            {
                defaultNode.InnerText = "false";
            }

            // The Fetch steps write the general, pump, eluent, limits, solvents and grid data into
            // the parser nodes that Configuration returns.
            FetchGeneralTabPage();
            FetchPumpTabPage();
            FetchEluentConsumptionTabPage();
            FetchLimitsTabPage();
            FetchSolventsTabPage();
            FetchDevicesTabPages();

            Close();
        }

        private void bu_Cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void VanquishPump_CommonConfig_FormClosed(object sender, FormClosedEventArgs e)
        {
            Trace.WriteLine("Pump config form closed - stopping all worker threads if they are still running");
            // Lets the firmware control stop any worker threads it may have running.
            downloadFirmwareCtrl.OnFormClosed();
        }

        private void bu_Help_Click(object sender, EventArgs e)
        {
            m_HelpManager.CallHelpSystem(this.Handle, GetCurrentHelpTopic());
        }

        /// <summary>
        /// F1 opens the same topic as the Help button and marks the event handled.
        /// </summary>
        private void VanquishPump_CommonConfig_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            m_HelpManager.CallHelpSystem(this.Handle, GetCurrentHelpTopic());
            hlpevent.Handled = true;
        }

        private void taPa_General_MouseHover(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Demo mode disables firmware download and allows the device type to be chosen by hand;
        /// with a real module the box stays locked, since GetActConfiguration selects the type from
        /// the hardware.
        /// </summary>
        private void checkBoxVirtualMode_CheckedChanged(object sender, EventArgs e)
        {
            var box = sender as CheckBox;
            if (null != box)
            {
                if (box.Checked)
                {
                    usbConfigControl.UpdateVirtualModeStatus(true);
                    this.downloadFirmwareCtrl.Enabled = false;
                    this.coBo_DeviceType.Enabled = true;
                }
                else
                {
                    usbConfigControl.UpdateVirtualModeStatus(false);
                    this.downloadFirmwareCtrl.Enabled = true;
                    this.coBo_DeviceType.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Checks the new type's solvent limit against each flow unit, and asks the user once if a
        /// unit uses more solvents than allowed. A No answer restores m_CurrentDeviceTypeIndex,
        /// which raises this handler again. For example, a limit of 4 with 6 solvents in use
        /// prompts, while a limit of 6 passes. A known model id then updates the model state, the
        /// debug options and the limits, and any exception is swallowed.
        /// </summary>
        private void coBo_DeviceType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Do some error handling at this place
            try
            {

                DialogResult dRes = DialogResult.Ignore;

                // check for maximum number of solvents for pump 1
                if (null != pumpConfigSolventsCtrl1 && null != m_deviceTypeSolvents)
                {
                    // Before the solvents control is initialized the count comes from the Number
                    // node; afterwards the control's current count is used.
                    XmlNode rangeNumberNode = m_ConfigurationParser.GetDeviceSolventsNode(m_cfgFlowUnitInternalName[0]).SelectSingleNode("Number");
                    int numberOfSolvents = int.Parse(rangeNumberNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                    int deviceTypeSolvents = System.Convert.ToInt32(m_deviceTypeSolvents[coBo_DeviceType.SelectedIndex]);

                    if ((pumpConfigSolventsCtrl1.Initialized
                         && pumpConfigSolventsCtrl1.CurrentNumberOfSolvents > deviceTypeSolvents)
                        || (!pumpConfigSolventsCtrl1.Initialized && numberOfSolvents > deviceTypeSolvents))
                    {
                        dRes = MessageBox.Show(Properties.Resources.AskDeviceTypeChanged, Properties.Resources.AskDeviceTypeChangedCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                        if (dRes != DialogResult.Yes)
                        {
                            coBo_DeviceType.SelectedIndex = m_CurrentDeviceTypeIndex;
                            return;
                        }
                    }

                    // set the maximum number of solvents allowed for this device type
                    pumpConfigSolventsCtrl1.MaxNumberOfSolvents = deviceTypeSolvents;
                }

                // check for maximum number of solvents for pump 2
                if (null != pumpConfigSolventsCtrl2 && null != m_deviceTypeSolvents)
                {
                    // In single pump mode both name slots are Pump, so this block reads the same
                    // node again; an earlier Yes is reused instead of asking a second time.
                    XmlNode rangeNumberNode = m_ConfigurationParser.GetDeviceSolventsNode(m_cfgFlowUnitInternalName[1]).SelectSingleNode("Number");
                    int numberOfSolvents = int.Parse(rangeNumberNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                    int deviceTypeSolvents = System.Convert.ToInt32(m_deviceTypeSolvents[coBo_DeviceType.SelectedIndex]);

                    if ((pumpConfigSolventsCtrl2.Initialized
                         && pumpConfigSolventsCtrl2.CurrentNumberOfSolvents > deviceTypeSolvents)
                        || (!pumpConfigSolventsCtrl2.Initialized && numberOfSolvents > deviceTypeSolvents))
                    {
                        if (DialogResult.Ignore == dRes)
                        {
                            dRes = MessageBox.Show(Properties.Resources.AskDeviceTypeChanged, Properties.Resources.AskDeviceTypeChangedCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        }

                        if (dRes != DialogResult.Yes)
                        {
                            coBo_DeviceType.SelectedIndex = m_CurrentDeviceTypeIndex;
                            return;
                        }
                    }

                    // set the maximum number of solvents allowed for this device type
                    pumpConfigSolventsCtrl2.MaxNumberOfSolvents = deviceTypeSolvents;
                }

                if (coBo_DeviceType.SelectedItem != null)
                {
                    String selectedModel = coBo_DeviceType.SelectedItem.ToString();
                    VPUMP_ModelIDs modelId = ModelStringToModelID(selectedModel);
                    if (VPUMP_ModelIDs.UNKNOWN != modelId)
                    {
                        m_pumpModelID = modelId;
                        UpdateConfigurationControls(m_pumpModelID);

                        // we have to update the debug dialog options as well, because the manual
                        // selection of the mainframe might not be equal to the actual device type
                        // and APIs could be used by the user with wrong cmds and unexpected results for him
                        // this is particular true for the FC/NC pumps and difference between 10024 and 10022
                        debugControls.DeviceFamily = IsHLinePump ? "H" : "FC";
                        debugControls.DeviceType = InternalPumpTypeIdentifier;

                        // but we must initialize the traps and limit ranges here if not already read from hardware...
                        // in other cases the limits have been read earlier via selectHardwarePath
                        VPUMPActConfiguration actCfg = new VPUMPActConfiguration(m_pumpModelID);
                        // A model chosen by hand builds a configuration from the id alone, treated
                        // as second generation with no error, so the limits are rewritten for that
                        // model.
                        AdaptPressureAndFlowLimits(actCfg, m_ConfigurationParser.IsDefaultConfiguration);
                    }
                }
            }
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// Opens a separate limits dialog bound to the first flow unit's limits node; its result is
        /// not read here.
        /// </summary>
        private void bu_Limits_Click(object sender, EventArgs e)
        {
            CsConfigHelpers.PumpConfigLimits limDlg = new ConfigHelpers.PumpConfigLimits();
            limDlg.LimitsNode = m_ConfigurationParser.GetDeviceLimitsNode(m_cfgFlowUnitInternalName[0]);
            if (limDlg.ShowDialog() == DialogResult.OK)
            {
                // changed settings will be read back during closing of this dialog
            }
        }

        /// <summary>
        /// Keeps focus on a purge port combo while both pumps point at the same real port.
        /// </summary>
        private void coBo_WPSPurgePort_Validating(object sender, CancelEventArgs e)
        {
            e.Cancel = EqualPurgePortsSelected();
        }

        private void coBo_WPSPurgePort_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (EqualPurgePortsSelected())
            {
                m_ErrorProvider.SetError(sender as Control, Properties.Resources.ErrorIdenticalPurgePortsSelected);
            }
            else
            {
                m_ErrorProvider.SetError(sender as Control, "");
            }
        }

        /// <summary>
        /// True only in dual gradient mode when both selections are real ports with equal driver
        /// and port names; the none entry never counts.
        /// </summary>
        private Boolean EqualPurgePortsSelected()
        {
            if (HasSecondFlowUnit)
            {
                PortInstance port1 = coBo_WPSPurgePort1.SelectedItem as PortInstance;
                PortInstance port2 = coBo_WPSPurgePort2.SelectedItem as PortInstance;
                return (port1 != null) && (port2 != null) && (!port1.IsEmptyPort) && (!port2.IsEmptyPort) && (port1.Matches(port2));
            }
            return (false);
        }

        /// <summary>
        /// Hyphens are removed, and the rest must equal a VPUMP_ModelIDs member name exactly, case
        /// included; anything else gives UNKNOWN.
        /// </summary>
        private VPUMP_ModelIDs ModelStringToModelID(string modelStr)
        {
            modelStr = modelStr.Replace("-", ""); // Remove hypen for Enum type parsing.
            if (Enum.IsDefined(typeof(VPUMP_ModelIDs), modelStr))
            {
                return (VPUMP_ModelIDs)Enum.Parse(typeof(VPUMP_ModelIDs), modelStr);
            }
            return (VPUMP_ModelIDs.UNKNOWN); // Invalid target pump model return.
        }

        /// <summary>
        /// Sends a GetConfig request carrying the address as USBAdress and parses the reply, and a
        /// reply that is not XML throws at responseDoc.LoadXml. With a determined configuration the
        /// limits are adapted and the controls updated. The model id is taken even from a failed
        /// reply, the matching device type is selected, and the box is locked.
        /// </summary>
        private VPUMPActConfiguration GetActConfiguration(string selectedAddress)
        {
            String response = String.Empty;

            XmlDocument doc = new XmlDocument();
            XmlNode rootNode = doc.CreateNode(XmlNodeType.Element, "GetConfig", "");
            XmlNode adressNode = doc.CreateNode(XmlNodeType.Element, "USBAdress", "");
            adressNode.InnerText = selectedAddress;
            rootNode.AppendChild(adressNode);
            doc.AppendChild(rootNode);
            // m_SendReceive must be set; it comes from ShowConfigurationDialog.
            m_SendReceive.SendReceive(rootNode.OuterXml, out response);
            XmlDocument responseDoc = new XmlDocument();
            responseDoc.LoadXml(response);
            VPUMPActConfiguration modelConfig = new VPUMPActConfiguration(response);

            // correct flow and press configuration according to EH related generation
            if (modelConfig.CouldDetermineConfiguration)
            {
                AdaptPressureAndFlowLimits(modelConfig, m_ConfigurationParser.IsDefaultConfiguration);
            }

            if (modelConfig.CouldDetermineConfiguration)
            {
                if (modelConfig.ModelID != VPUMP_ModelIDs.UNKNOWN)
                {
                    UpdateConfigurationControls(modelConfig.ModelID);
                }
            }

            // vpmp-10307
            // better error handling
            // initialize missing values
            m_pumpModelID = modelConfig.ModelID;

            // set device type depending on model id read from driver
            foreach (string line in coBo_DeviceType.Items)
            {
                // The first combo entry that names the same known model is selected; if none
                // matches, the selection stays as it was.
                VPUMP_ModelIDs id = this.ModelStringToModelID(line);
                if ((id == m_pumpModelID) && (id != VPUMP_ModelIDs.UNKNOWN))
                {
                    coBo_DeviceType.SelectedItem = line;
                    break;
                }
            }
            // Locked after every query; only checkBoxVirtualMode_CheckedChanged enables it again,
            // when demo mode is switched on.
            coBo_DeviceType.Enabled = false;


            return (modelConfig);
        }

        /// <summary>
        /// Sends the same request as GetActConfiguration but returns the parsed reply without
        /// touching the limits or the controls.
        /// </summary>
        private VPUMPActConfiguration GetActConfigurationFlowmeter(string selectedAddress)
        {
            String response = String.Empty;

            XmlDocument doc = new XmlDocument();
            XmlNode rootNode = doc.CreateNode(XmlNodeType.Element, "GetConfig", "");
            XmlNode adressNode = doc.CreateNode(XmlNodeType.Element, "USBAdress", "");
            adressNode.InnerText = selectedAddress;
            rootNode.AppendChild(adressNode);
            doc.AppendChild(rootNode);
            m_SendReceive.SendReceive(rootNode.OuterXml, out response);
            XmlDocument responseDoc = new XmlDocument();
            responseDoc.LoadXml(response);

            return (new VPUMPActConfiguration(response));
        }


        // purge port provided by another driver, identified by driver name and port name
        internal class PortInstance
        {
            /// <summary>
            /// Takes the driver name from the element's name attribute and the port name from the
            /// name attribute of its Port child; a missing attribute gives an empty string.
            /// </summary>
            internal PortInstance(XmlNode portDriverNode)
            {
                XmlNode portNode = portDriverNode.SelectSingleNode("Port");
                XmlNode driverNameNode = portDriverNode.Attributes.GetNamedItem("name");
                if (null != driverNameNode)
                {
                    m_driverName = driverNameNode.InnerText;
                }
                else
                {
                    m_driverName = String.Empty;
                }
                XmlNode portNameNode = portNode.Attributes.GetNamedItem("name");
                if (null != portNameNode)
                {
                    m_portName = portNameNode.InnerText;
                }
                else
                {
                    m_portName = String.Empty;
                }
            }
            internal PortInstance()
            {
                m_portName = String.Empty;
                m_driverName = String.Empty;
            }
            /// <summary>
            /// Parses driver\port as stored in the configuration; anything other than exactly two
            /// parts, for example an empty string or A\B\C, gives an empty port.
            /// </summary>
            internal PortInstance(String configString)
            {
                string[] parts = configString.Split(new char[] { '\\' });
                if ((null != parts) && (2 == parts.Length))
                {
                    m_driverName = parts[0];
                    m_portName = parts[1];
                }
                else
                {
                    m_portName = String.Empty;
                    m_driverName = String.Empty;
                }
            }

            internal String PortName
            {
                get { return m_portName; }
            }

            internal String ProvidingDriver
            {
                get { return m_driverName; }
            }

            /// <summary>
            /// The inverse of the string constructor: DrvA and P1 give DrvA\P1, and an empty part
            /// gives an empty identifier.
            /// </summary>
            internal String PortGlobalIdentifier
            {
                get
                {
                    if (!String.IsNullOrEmpty(m_driverName) && !String.IsNullOrEmpty(m_portName))
                    {
                        return String.Format("{0}\\{1}", m_driverName, m_portName);
                    }
                    return "";
                }
            }

            internal Boolean IsEmptyPort
            {
                get { return String.IsNullOrEmpty(m_portName) || String.IsNullOrEmpty(m_driverName); }
            }

            /// <summary>
            /// An empty instance never matches anything, not even another empty one, so the none
            /// entry is never picked as a default.
            /// </summary>
            internal Boolean Matches(PortInstance port)
            {
                return (null != port) &&
                       !String.IsNullOrEmpty(m_driverName) &&
                       !String.IsNullOrEmpty(m_portName) &&
                       (0 == m_portName.CompareTo(port.PortName)) &&
                       (0 == m_driverName.CompareTo(port.ProvidingDriver));
            }

            /// <summary>
            /// Shown in the combo as port (driver), or &lt;None&gt; for an empty instance.
            /// </summary>
            public override string ToString()
            {
                if (!String.IsNullOrEmpty(m_driverName) && !String.IsNullOrEmpty(m_portName))
                {
                    return String.Format("{0} ({1})", m_portName, m_driverName);
                }
                return "<None>";
            }

            private String m_driverName;
            private String m_portName;
        }


        // Necessary to have access to function above (inside VPUMP Config) from outside to
        // get an actual configuration in a simple way - also introduced a parameter since properties might
        // already have been read
        internal class VPUMPActConfiguration
        {
            /// <summary>
            /// Reads Error, ModelID and IsUpgrade under SendReceiveResponse/GetConfig. A missing
            /// Error node counts as an error. Any exception also marks an error and leaves the
            /// unread fields at their defaults, so CouldDetermineConfiguration is then false.
            /// </summary>
            internal VPUMPActConfiguration(String xml)
            {
                try
                {
                    XmlDocument respDoc = new XmlDocument();
                    respDoc.LoadXml(xml);
                    XmlNode errorNode = respDoc.SelectSingleNode("SendReceiveResponse/GetConfig/Error");
                    if (null != errorNode)
                    {
                        m_bError = Boolean.Parse(errorNode.InnerText);
                    }
                    else
                    {
                        m_bError = true;
                    }
                    XmlNode modelIDNode = respDoc.SelectSingleNode("SendReceiveResponse/GetConfig/ModelID");
                    m_modelID = (VPUMP_ModelIDs)int.Parse(modelIDNode.InnerText);
                    XmlNode genIDNode = respDoc.SelectSingleNode("SendReceiveResponse/GetConfig/IsUpgrade");
                    m_bIs2ndGeneration = Boolean.Parse(genIDNode.InnerText);

                }
                catch
                {
                    m_bError = true;
                }
            }
            /// <summary>
            /// Built from a model chosen by hand, with no error and second generation assumed.
            /// </summary>
            internal VPUMPActConfiguration(VPUMP_ModelIDs modelId)
            {
                m_bError = false;
                m_modelID = modelId;
                m_bIs2ndGeneration = true;
            }

            internal bool IsHPG
            {
                get { return ((m_modelID == VPUMP_ModelIDs.VPHP0_6_500) ||
                              (m_modelID == VPUMP_ModelIDs.VPSP1300_NC) ||
                              (m_modelID == VPUMP_ModelIDs.VPFP13_0_700)); } 
            }

            /// <summary>
            /// Flow limit in mL/min by model; unlisted models get 5.0.
            /// </summary>
            internal double FlowRangeMax
            {
                get
                {
                    switch (m_modelID)
                    {
                        case VPUMP_ModelIDs.VPHP0_6_500:
                            // for VPHP0_6_500, HH pump the flow is limited to 5.0 mL/min
                            return (5.0);
                        case VPUMP_ModelIDs.VPSP1300_FC:
                        case VPUMP_ModelIDs.VPSP1300_NC:
                        case VPUMP_ModelIDs.VPDP1300_FC:
                            // for VPSP1300_FC, VPSP1300_NC and VPDP1300_FC the flow is limited to 8.0 mL/min
                            return (8.0);
                        case VPUMP_ModelIDs.VPFP1_10_700:
                        case VPUMP_ModelIDs.VPFP5_0_700:
                        case VPUMP_ModelIDs.VPFP13_0_700:
                        case VPUMP_ModelIDs.VPSP1_10_700:
                        case VPUMP_ModelIDs.VPSP5_0_700:
                        case VPUMP_ModelIDs.VPSP13_0_700:
                            // for NC/FC generation the flow is limited to 10 ml/min
                            return (10.0);
                        default:
                            // for all other models and Auto Detect the flow is limited to 5.0 mL/min
                            return (5.0);
                    }

                }
            }

            /// <summary>
            /// Pressure range maximum in bar; 1034.22 bar is the 15000 psi noted below, and
            /// unlisted models get 500.
            /// </summary>
            internal double PressureRangeMaxBar
            {
                get
                {
                    switch (m_modelID)
                    {
                        case VPUMP_ModelIDs.VPHP0_6_500:
                            // 1517 bar for VPHP0_6_500, HH pump
                            return (1517);
                        case VPUMP_ModelIDs.VPDP1300_FC:
                        case VPUMP_ModelIDs.VPSP1300_FC:
                        case VPUMP_ModelIDs.VPSP1300_NC:
                            // 15000 psi for VPDP1300_FC, VPSP1300_FC and VPSP1300_NC
                            return (1034.22);
                        case VPUMP_ModelIDs.VPFP1_10_700:
                        case VPUMP_ModelIDs.VPFP5_0_700:
                        case VPUMP_ModelIDs.VPFP13_0_700:
                        case VPUMP_ModelIDs.VPSP1_10_700:
                        case VPUMP_ModelIDs.VPSP5_0_700:
                        case VPUMP_ModelIDs.VPSP13_0_700:
                            // for NC/FC generation the pressure is limited to 700 bar
                            return (700);
                        default:
                            // for all other models and Auto detect the limit is 500 bar
                            return (500);
                    }
                }
            }

            /// <summary>
            /// Number of decimals written for pressure values: 3 for the second generation,
            /// otherwise 0, so 700 is stored as 700.000 or 700.
            /// </summary>
            internal int PressureRangeDigitsToStore
            {
                get
                {
                   return(this.HasExtendedPressureRange ? 3 : 0);
                }
            }

            internal Boolean HasExtendedPressureRange
            {
                get
                    {
                    return (m_bIs2ndGeneration);
                }
            }

            internal VPUMP_ModelIDs ModelID
            {
                get { return m_modelID; }
            }
            internal Boolean CouldDetermineConfiguration
            {
                get { return (!m_bError); }
            }

            private VPUMP_ModelIDs m_modelID;
            private Boolean m_bIs2ndGeneration;
            private Boolean m_bError;
        }


        /// <summary>
        /// Adapts flow unit 1, and unit 2 in dual gradient mode, only when the configuration was
        /// determined.
        /// </summary>
        private void AdaptPressureAndFlowLimits(VPUMPActConfiguration actCfg, Boolean isInitialConfiguration)
        {
            if (null != actCfg)
            {
                if (actCfg.CouldDetermineConfiguration)
                {
                    AdaptPressureAndFlowLimits(0, actCfg, isInitialConfiguration);
                    if (this.HasSecondFlowUnit)
                    {
                        AdaptPressureAndFlowLimits(1, actCfg, isInitialConfiguration);
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites one flow unit's limits node for the model. The pressure maximum becomes the
        /// model's bar value; the pressure trap is converted from Unit to RangeUnit, capped and
        /// converted back; and the flow trap is capped at the model's flow maximum. For example, a
        /// flow trap of 10.0 with a model limit of 8.0 stores 8.00 for both. The node must contain
        /// every Pressure and Flow child read here.
        /// </summary>
        private void AdaptPressureAndFlowLimits(int flowIdx, VPUMPActConfiguration actCfg, Boolean isInitialConfiguration)
        {
            XmlNode limitsNode = m_ConfigurationParser.GetDeviceLimitsNode(m_cfgFlowUnitInternalName[flowIdx]);
            GalleVan.LC200Series.PelvaZa.FlowPressLimitsCtrl pfCtrl = 
                (flowIdx == 0) ? this.flowPressLimitsCtrl1 : this.flowPressLimitsCtrl2;
            XmlNode maxPressureNode = limitsNode.SelectSingleNode("Pressure/RangeMaximum");
            // All values are parsed with the invariant culture, so a decimal point is expected
            // whatever the user's locale.
            double maxPressureRangeLimit = double.Parse(maxPressureNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
            double minPressureRangeLimit = double.Parse(limitsNode.SelectSingleNode("Pressure/RangeMinimum").InnerText, System.Globalization.CultureInfo.InvariantCulture);
            XmlNode maxPressureTrapNode = limitsNode.SelectSingleNode("Pressure/Maximum");
            double maxPressureTrap = double.Parse(maxPressureTrapNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
            XmlNode pressureUnitNode = limitsNode.SelectSingleNode("Pressure/Unit");
            XmlNode pressureRangeUnitNode = limitsNode.SelectSingleNode("Pressure/RangeUnit");
            CmHelpers.UnitConversion uc = new CmHelpers.UnitConversion();
            // special convert trap only during reading from driver - default read from config must not be converted...
            maxPressureTrap = uc.PhysUnitConvert(uc.PhysUnitFindLatin(pressureUnitNode.InnerText),uc.PhysUnitFindLatin(pressureRangeUnitNode.InnerText), maxPressureTrap);


            XmlNode maxFlowRangeNode = limitsNode.SelectSingleNode("Flow/RangeMaximum");
            double maxFlowRangeLimit = double.Parse(maxFlowRangeNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
            double minFlowRangeLimit = double.Parse(limitsNode.SelectSingleNode("Flow/RangeMinimum").InnerText, System.Globalization.CultureInfo.InvariantCulture);
            XmlNode maxFlowRangeTrapNode = limitsNode.SelectSingleNode("Flow/Maximum");
            double maxFlowRangeTrap = double.Parse(maxFlowRangeTrapNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);

            maxPressureRangeLimit = actCfg.PressureRangeMaxBar;
            if (maxPressureTrap > maxPressureRangeLimit)
            {
                maxPressureTrap = maxPressureRangeLimit;
            }

            maxFlowRangeLimit = actCfg.FlowRangeMax;
            if (maxFlowRangeTrap > maxFlowRangeLimit)
            {
                maxFlowRangeTrap = maxFlowRangeLimit;
            }

            // pressFormatString becomes {0:f3} or {0:f0}, so 1034.22 is written as 1034.220 or as
            // 1034.
            string pressFormatString = "{0:f" + actCfg.PressureRangeDigitsToStore + "}";
            // pressure MPT2 based instruments pressure is in bar; tempfix until config file changed to use proper unit names when reading from Driver
            maxPressureNode.InnerText = String.Format(System.Globalization.CultureInfo.InvariantCulture, pressFormatString, maxPressureRangeLimit);
            // convert back to internal unit
            maxPressureTrap = uc.PhysUnitConvert(uc.PhysUnitFindLatin(pressureRangeUnitNode.InnerText), uc.PhysUnitFindLatin(pressureUnitNode.InnerText), maxPressureTrap);

            // write values back in internal unit
            maxPressureTrapNode.InnerText = String.Format(System.Globalization.CultureInfo.InvariantCulture, pressFormatString , maxPressureTrap);

            // flow
            maxFlowRangeNode.InnerText = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:f2}", maxFlowRangeLimit);
            maxFlowRangeTrapNode.InnerText = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:f2}", maxFlowRangeTrap);

            // F-line and C-line pumps also get a MaxPurgeFlow of 8.00 for the second generation
            // and 5.00 otherwise.
            if (IsFLinePump || IsCLinePump)
            {
                // update channel min flowPurge info depending on Flow-max (from device)
                XmlNode maxPurgeFlowNode = m_ConfigurationParser.GetDeviceParameterNode(m_cfgFlowUnitInternalName[flowIdx], "MaxPurgeFlow");
                if (null != maxPurgeFlowNode)
                {
                    maxPurgeFlowNode.InnerText = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:f2}", actCfg.HasExtendedPressureRange ? 8.0 : 5.0);
                }
            }

            // A control that is not yet initialized is bound to the node now; one that is already
            // bound only has its ranges updated.
            if (!pfCtrl.Initialized)
            {
                pfCtrl.LimitsNode = limitsNode;
            }
            else
            {
                pfCtrl.UpdatePressureRange(minPressureRangeLimit, maxPressureRangeLimit);
                pfCtrl.UpdateFlowRange(minFlowRangeLimit, maxFlowRangeLimit);
            }
        }
        #region Inouts/Relais overlapping checks
        /// <summary>
        /// Treats rows 2 and 3 of the relay and input grids as paired resources, and a pair may not
        /// be enabled in both grids. The check runs only when each list has exactly four entries,
        /// and the proposed cell value replaces the stored one for the edited row. For example, if
        /// relay row 2 is enabled and the user ticks input row 2, the edit is cancelled with the
        /// relay-enabled message.
        /// </summary>
        private void CheckCommonIOResources(Object sender, DataGridViewCellValidatingEventArgs dge)
        {
            bool relaisStatusLeakage = false;
            bool relaisStatusDecomp = false;
            bool inputStatusLeakage = false;
            bool inputStatusDecomp = false;

            bool isRelaisEditing = false;

            DataGridView grid = sender as DataGridView;
            isRelaisEditing = (grid == this.daGrVi_Relays);

            BindingList<PropertyRepository> relaisSource = daGrVi_Relays.DataSource as BindingList<PropertyRepository>;
            BindingList<PropertyRepository> inputSource = daGrVi_Inputs.DataSource as BindingList<PropertyRepository>;

            if (null != relaisSource && 4 == relaisSource.Count && null != inputSource && 4 == inputSource.Count)
            {
                // get current status on hand, relais
                PropertyData enRelaisLeak = relaisSource[2].FindProperty("Enabled");
                PropertyData enRelaisDec = relaisSource[3].FindProperty("Enabled");
                relaisStatusLeakage = Convert.ToBoolean(enRelaisLeak.Value);
                relaisStatusDecomp = Convert.ToBoolean(enRelaisDec.Value);
                // inputs
                PropertyData enInLeak = inputSource[2].FindProperty("Enabled");
                PropertyData enInDec = inputSource[3].FindProperty("Enabled");
                inputStatusLeakage = Convert.ToBoolean(enInLeak.Value);
                inputStatusDecomp = Convert.ToBoolean(enInDec.Value);
                if (null != dge)
                {
                    // see what user is about to change 
                    if (2 == dge.RowIndex)
                    {
                        if (isRelaisEditing)
                        {
                            relaisStatusLeakage = System.Convert.ToBoolean(dge.FormattedValue.ToString());
                        }
                        else
                        {
                            inputStatusLeakage = System.Convert.ToBoolean(dge.FormattedValue.ToString());
                        }
                    }
                    else if (3 == dge.RowIndex)
                    {
                        if (isRelaisEditing)
                        {
                            relaisStatusDecomp = System.Convert.ToBoolean(dge.FormattedValue.ToString());
                        }
                        else
                        {
                            inputStatusDecomp = System.Convert.ToBoolean(dge.FormattedValue.ToString());
                        }
                    }
                }
                // The message names the other grid: editing relays reports an enabled input, and
                // editing inputs reports an enabled relay.
                String errorString = isRelaisEditing ? Properties.Resources.ErrorIOInputsAlreadyEnabled : Properties.Resources.ErrorIORelaisAlreadyEnabled;
                if (relaisStatusLeakage && inputStatusLeakage ||
                    relaisStatusDecomp && inputStatusDecomp)
                {
                    grid.CurrentRow.ErrorText = errorString;
                    dge.Cancel = true;
                }
                else
                {
                    grid.CurrentRow.ErrorText = "";
                    dge.Cancel = false;
                }

            }
        }


        /// <summary>
        /// Only edits in column 0 trigger the paired check.
        /// </summary>
        private void daGrVi_Inputs_CellValidating(object sender, DataGridViewCellValidatingEventArgs dge)
        {
            if (null != dge)
            {
                if (0 == dge.ColumnIndex)
                {
                    CheckCommonIOResources(sender, dge);
                }
            }
        }

        /// <summary>
        /// Skips the check when the name check, which was attached first, has already cancelled the
        /// edit.
        /// </summary>
        private void daGrVi_Relays_CellValidating(object sender, DataGridViewCellValidatingEventArgs dge)
        {
            if (null != dge)
            {
                if (0 == dge.ColumnIndex && !dge.Cancel)
                {
                    CheckCommonIOResources(sender, dge);
                }
            }
        }

        #endregion Inouts/Relais overlapping checks



        #endregion Event Handling
    }
}
