/*
 * Implements a configuration dialog plugin for a mass-spectrometer driver. The host sets
 * Configuration with an XML document. The setter finds the MainDevice element and caches one
 * Parameter node per setting, creating any that are missing with defaults. ShowConfigurationDialog
 * then fills the form from those nodes, from the registry and from host queries over
 * IConfigSendReceive, and button_OK_Click writes the control states back into the same nodes, so
 * reading Configuration afterwards returns the edited XML. The setter must run before the dialog,
 * the report, ConnectInfo or OK, because all of them dereference the cached nodes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Chromeleon.DDK;
using Microsoft.Win32;
using Brimerel.LegacyMSConfig.Properties;

namespace Brimerel.LegacyMSConfig
{
    /// <summary>
    /// The form itself is the plugin object, so one instance keeps the cached XML nodes between the
    /// host's calls to the Configuration setter, ShowConfigurationDialog, ConfigurationReport and
    /// the Configuration getter.
    /// </summary>
    [DriverID("Brimerel.LegacyMSDriver")]
    [CustomIcon("LegacyMassSpecConfig.bmp")]
    public class VIConfig : Form, IConfigurationPlugin, IConfigurationDescriptors
    {
        #region private types

        /// <summary>
        /// Declared with the IUnknown layout and PreserveSig, so the order of the two methods must
        /// match the native vtable; reordering or inserting members would call the wrong slot. Only
        /// LaunchConfigDialog is called, with this form's window handle as parent.
        /// </summary>
        [ComImport, Guid("d634cbe0-57bd-11d1-b4e0-00aa003d3cb3")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IComponentConfigInterface
        {
            [PreserveSig]
            int LaunchConfigDialog(IntPtr hParent);
            [PreserveSig]
            IntPtr GetButtonImage();
        }

        /// <summary>
        /// Pairs the registry subkey name (Value, later stored as MSType) with the text shown in
        /// the list; ComboBox displays items through ToString, which is why ToString returns Text.
        /// </summary>
        public class ComboboxItem
        {
            public string Text
            {
                get; set;
            }

            public string Value
            {
                get; set;
            }

            public override string ToString()
            {
                return Text;
            }
        }

        #endregion

        #region private members

        /// <summary>
        /// The trailing backslash lets CreateVIConfigEditorInstance append a subkey name directly
        /// to build the path of one device.
        /// </summary>
        private readonly string REG_KEY_INSTALLED_DEVICES = @"Software\Finnigan\XCalibur\Devices\";
        private readonly string REG_KEY_CFG_FILENAME = "CFGFileName";
        private readonly string REG_KEY_CFG_CLASSNAME = "CFGClassName";
        private readonly string REG_KEY_CFG_UI = "CFGUI";
        /// <summary>
        /// Any non-empty value of this entry makes a device subkey eligible in GetInstalledMSTypes.
        /// </summary>
        private readonly string REG_KEY_VIR_DEV = "VirDev";
        private readonly string REG_KEY_DESCRIPTION = "Description";
        /// <summary>
        /// All node fields below point into the one XmlDocument created by the setter, so setting
        /// their InnerText edits the XML that the getter serializes.
        /// </summary>
        private XmlNode m_ConfigurationNode;
        private XmlNode m_DeviceNameNode;
        private XmlNode m_MSTypeNode;
        private XmlNode m_TemporarilyUsedInXCaliburNode;
        private XmlNode m_HardwareSynchronizationNode;
        private XmlNode m_LogCommunication;
        private XmlNode m_FollowTheVIDisconnect;
        private XmlNode m_DeviceFamily;
        private XmlNode m_SimulationFile;
        private XmlNode m_SimulationMode;

        private IConfigSendReceive m_SendReceive;
        private HelpManager m_HelpManager;
        /// <summary>
        /// Last answer from the host for the selected type; checkBoxSimulationMode_CheckedChanged
        /// combines it so that clearing simulation does not re-enable checkBoxXCalibur while the
        /// host reports the type as in use.
        /// </summary>
        private bool m_UsedInXCalibur;

        #endregion

        #region constructor

        public VIConfig()
        {
            InitializeComponent();
            m_HelpManager = new HelpManager();
        }

        private void MSConfig_Load(object sender, EventArgs e)
        {
        }

        #endregion

        #region implementation of IConfigurationPlugin

        public string Configuration
        {
            get
            {
                // Requires the setter to have found a /Configuration root; until then
                // m_ConfigurationNode is null.
                return m_ConfigurationNode.OuterXml;
            }
            set
            {
                XmlDocument cfgXmlDocument = new XmlDocument();
                // Malformed XML makes LoadXml throw before any field is reassigned, so nodes from
                // an earlier call stay in place.
                cfgXmlDocument.LoadXml(value);

                // Every Parameter lookup and creation below happens under this MainDevice element.
                XmlNode deviceNode = cfgXmlDocument.SelectSingleNode("/Configuration/Driver/Device[@name=\"MainDevice\"]");
                m_ConfigurationNode = cfgXmlDocument.SelectSingleNode("/Configuration");

                // Without a /Configuration root none of the node fields is refreshed.
                if (m_ConfigurationNode != null)
                {
                    //part of the UI
                    m_DeviceNameNode = GetOrCreateParameterXmlNode(deviceNode, "DeviceName", string.Empty, string.Empty);
                    // Only the device name goes into a control here; the other controls are filled
                    // in ShowConfigurationDialog.
                    textBox_DeviceName.Text = m_DeviceNameNode.InnerText;

                    m_MSTypeNode = GetOrCreateParameterXmlNode(deviceNode, "MSType", string.Empty, string.Empty);
                    //not part of the UI
                    m_TemporarilyUsedInXCaliburNode = GetOrCreateParameterXmlNode(deviceNode, "TemporarilyUsedInXCalibur", string.Empty, "False");
                    m_HardwareSynchronizationNode = GetOrCreateParameterXmlNode(deviceNode, "HardwareSync", string.Empty, "False");
                    m_LogCommunication = GetOrCreateParameterXmlNode(deviceNode, "LogCommunication", string.Empty, "False");
                    m_FollowTheVIDisconnect = GetOrCreateParameterXmlNode(deviceNode, "FollowTheVIDisconnect", string.Empty, "True");
                    m_DeviceFamily = GetOrCreateParameterXmlNode(deviceNode, "DeviceFamily", string.Empty, string.Empty);

                    //part of the UI
                    m_SimulationMode = GetOrCreateParameterXmlNode(deviceNode, "SimulationMode", string.Empty, "None");
                    m_SimulationFile = GetOrCreateParameterXmlNode(deviceNode, "SimulationFile", string.Empty, string.Empty);

                }
            }
        }

        public string ConfigurationReport
        {
            get
            {
                Trace.WriteLine("Generating a configuration report string");
                StringBuilder deviceReport = new StringBuilder();

                // Each resource string is a composite format with the value at {0}, and each line
                // is indented by two tabs.
                deviceReport.AppendLine(string.Format("\t\t" + Brimerel.LegacyMSConfig.Properties.Resource.ReportDeviceName, m_DeviceNameNode.InnerText));
                deviceReport.AppendLine(string.Format("\t\t" + Brimerel.LegacyMSConfig.Properties.Resource.ReportVIDeviceType, m_MSTypeNode.InnerText));
                // The simulation file is reported only in Read mode.
                if (m_SimulationMode.InnerText == "Read")
                {
                    deviceReport.AppendLine(string.Format("\t\t" + Brimerel.LegacyMSConfig.Properties.Resource.ReportSimulationFile, m_SimulationFile.InnerText));
                }
                if (m_TemporarilyUsedInXCaliburNode.InnerText == "True")
                {
                    deviceReport.AppendLine(string.Format("\t\t" + Brimerel.LegacyMSConfig.Properties.Resource.ReportTemporarilyUsedInXcalibur));
                }

                // Exactly one of the hardware or software synchronization lines is always
                // appended.
                if (m_HardwareSynchronizationNode.InnerText == "True")
                {
                    deviceReport.AppendLine(string.Format("\t\t" + Brimerel.LegacyMSConfig.Properties.Resource.ReportHardwareSynchronization));
                }
                else
                {
                    deviceReport.AppendLine(string.Format("\t\t" + Brimerel.LegacyMSConfig.Properties.Resource.ReportSoftwareSynchronization));
                }

                return deviceReport.ToString();
            }
        }

        public bool ShowConfigurationDialog(IConfigDriverExchange configDriverExchange)
        {
            // Must be assigned before GetVirtualModeFiles and before the device type selection
            // below, both of which talk to the host through it.
            m_SendReceive = configDriverExchange as IConfigSendReceive;

            #region fill simulationfile ComboBox

            String[] files = GetVirtualModeFiles();
            // Clearing drops the placeholder items the designer loads from resources.
            comboBoxSimulationFile.Items.Clear();
            if (files != null)
            {
                foreach (String file in files)
                {
                    // Skips empty segments that Split yields, e.g. from a trailing '#'.
                    if (!string.IsNullOrEmpty(file))
                    {
                        comboBoxSimulationFile.Items.Add(file);
                    }
                }

                if (!string.IsNullOrEmpty(m_SimulationFile.InnerText))
                {
                    comboBoxSimulationFile.Text = m_SimulationFile.InnerText;
                }
            }
            #endregion

            #region fill DeviceType ComboBox

            Dictionary<string, string> installedMsTypes = GetInstalledMSTypes();

            comboBoxDeviceType.Items.Clear();

            // Stays 0 when the saved MSType is not among the registry entries, so the first type
            // gets selected; with entries A, B, C and a saved B it becomes 1.
            int activeIndex = 0;
            if (installedMsTypes != null)
            {
                foreach (KeyValuePair<string, string> entry in installedMsTypes)
                {
                    ComboboxItem item = new ComboboxItem();
                    item.Value = entry.Key;
                    item.Text = string.IsNullOrEmpty(entry.Value) ? entry.Key : entry.Value;
                    comboBoxDeviceType.Items.Add(item);
                    if (entry.Key == m_MSTypeNode.InnerText)
                    {
                        activeIndex = comboBoxDeviceType.Items.Count - 1;
                    }
                }
            }

            if (comboBoxDeviceType.Items.Count >= 1)
            {
                // Raises comboBoxDeviceType_SelectedIndexChanged, which asks the host whether this type is
                // used in XCalibur.
                comboBoxDeviceType.SelectedIndex = activeIndex;
            }
            // With a single type there is nothing to choose, so the list is shown but disabled.
            comboBoxDeviceType.Enabled = comboBoxDeviceType.Items.Count > 1;
            #endregion

            #region deactivate/enable UI elements
            // With no eligible types the dialog can still be shown but only cancelled.
            if(comboBoxDeviceType.Items.Count == 0) {
                m_errorProvider.SetError(comboBoxDeviceType, Brimerel.LegacyMSConfig.Properties.Resource.errNoMSdevicesInstalled);
                textBox_DeviceName.Enabled = false;
                checkBoxSimulationMode.Enabled = false;
                button_OK.Enabled = false;
                buttonOpenVIConfiguration.Enabled = false;
            }
            checkBoxXCalibur.Checked = m_TemporarilyUsedInXCaliburNode.InnerText == "True";
            checkBoxHardwareSync.Checked = m_HardwareSynchronizationNode.InnerText == "True";
            checkBoxLogCommunication.Checked = m_LogCommunication.InnerText == "True";
            checkBoxFollowVIDisconnect.Checked = m_FollowTheVIDisconnect.InnerText == "True";
            checkBoxSimulationMode.Checked = m_SimulationMode.InnerText == "Read";

            // Called directly because setting Checked raises CheckedChanged only when the value
            // changes; this applies the enable rules for the loaded state in every case.
            checkBoxSimulationMode_CheckedChanged(null, null);

            // Once removed, the debug tab is not added back on a later call on the same instance.
            if (!configDriverExchange.DebugMode)
            {
                tabControl_MSDevice.Controls.Remove(tabPageDebug);
            }
            #endregion

            string machineName;
            // The host returns the name of the machine it runs on; the comparison is an exact,
            // case-sensitive string match against the local name.
            m_SendReceive.SendReceive("GetMachineName", out machineName);
            // Remote configuration is not allowed
            if (machineName == Environment.MachineName)
            {
                // Modal; the button handlers set DialogResult before closing.
                ShowDialog(configDriverExchange.ParentWindow);

                // ControlBox is off, so the dialog closes through OK, Cancel or the Escape key
                // mapped to CancelButton.
                if (DialogResult == DialogResult.Cancel)
                {
                    return false;
                }

                return true;
            }
            else
            {
                MessageBox.Show(Brimerel.LegacyMSConfig.Properties.Resource.errNoRemoteAccess, Brimerel.LegacyMSConfig.Properties.Resource.infoMassSpectrometer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Returns the MSType key, wrapped in the simulation format string when simulation mode is
        /// Read.
        /// </summary>
        public string ConnectInfo
        {
            get
            {
                string message = string.Empty;
                if (m_MSTypeNode != null)
                {
                    message = m_MSTypeNode.InnerText;
                }
                if (m_SimulationMode.InnerText == "Read")
                {
                    message = string.Format(Brimerel.LegacyMSConfig.Properties.Resource.ConnectInfoSimulation, message);
                }
                return message;
            }
        }

        /// <summary>
        /// Returns an empty string for any instrument.
        /// </summary>
        public string InstrumentInfo(InstrumentID Instrument)
        {
            return string.Empty;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Enumerates the subkeys of the installed-devices key and keeps those marked by a
        /// non-empty VirDev value that lack a CFGFileName or a CFGClassName. The result maps subkey
        /// name to Description, which may be empty; ShowConfigurationDialog then shows the key
        /// instead. A missing parent key yields an empty dictionary.
        /// </summary>
        private Dictionary<string, string> GetInstalledMSTypes()
        {
            Dictionary<string, string> msTypes = new Dictionary<string, string>();
            using (RegistryKey devicesKey = Registry.LocalMachine.OpenSubKey(REG_KEY_INSTALLED_DEVICES))
            {
                if (devicesKey == null)
                {
                    return msTypes;
                }
                foreach (string msDeviceDriver in devicesKey.GetSubKeyNames())
                {
                    using (RegistryKey deviceKey = devicesKey.OpenSubKey(msDeviceDriver))
                    {
                        string cfgFileName = (string)deviceKey.GetValue(REG_KEY_CFG_FILENAME, string.Empty);
                        string cfgClassName = (string)deviceKey.GetValue(REG_KEY_CFG_CLASSNAME, string.Empty);
                        string description = (string)deviceKey.GetValue(REG_KEY_DESCRIPTION, string.Empty);

                        string isvirtualDevice = (string)deviceKey.GetValue(REG_KEY_VIR_DEV, string.Empty);

                        if (!string.IsNullOrEmpty(isvirtualDevice))
                        {
                            // entry must not contain any device info, so that it can be managed by this driver
                            if (string.IsNullOrEmpty(cfgFileName) || string.IsNullOrEmpty(cfgClassName))
                            {
                                // Subkey names are unique under one key, so no entry is
                                // overwritten.
                                msTypes[msDeviceDriver] = description;
                            }
                        }
                    }
                }
            }
            return msTypes;
        }

        /// <summary>
        /// Returns null without a host channel or on an empty answer; otherwise splits the answer
        /// on '#', so "a.sim#b.sim#" gives "a.sim", "b.sim" and one empty string.
        /// </summary>
        private string[] GetVirtualModeFiles()
        {
            if (m_SendReceive == null)
            {
                return null;
            }
            string returnparameters = null;
            m_SendReceive.SendReceive("GetVirtualModeFiles", out returnparameters);
            if (returnparameters == null || returnparameters.Length == 0)
            {
                return null;
            }
            else
            {
                return returnparameters.Split('#');
            }
        }

        /// <summary>
        /// Looks up the first child Parameter whose name attribute matches and creates one if none
        /// exists. A created node carries the default as text plus name and description attributes,
        /// and is appended after the existing children. The name is placed inside double quotes in
        /// the XPath, so it must not contain a double quote.
        /// </summary>
        private XmlNode GetOrCreateParameterXmlNode(XmlNode parent, string attributeName, string description, string defaultValue)
        {
            string xpathExpr = String.Format("Parameter[@name=\"{0}\"]", attributeName);
            XmlNode node = parent.SelectSingleNode(xpathExpr);

            if (node == null)
            {
                // define new Parameter node
                XmlNode newNode = parent.OwnerDocument.CreateElement("Parameter");
                newNode.InnerText = defaultValue;

                XmlAttribute nameAttribute = parent.OwnerDocument.CreateAttribute("name");
                nameAttribute.Value = attributeName;
                newNode.Attributes.Append(nameAttribute);

                XmlAttribute descriptionAttribute = parent.OwnerDocument.CreateAttribute("description");
                descriptionAttribute.Value = description;
                newNode.Attributes.Append(descriptionAttribute);

                parent.AppendChild(newNode);

                // Re-selecting returns the node just appended, since no earlier match existed.
                node = parent.SelectSingleNode(xpathExpr);
            }

            return node;
        }

        private void Cleanup()
        {
        }

        /// <summary>
        /// Reads the CFGUI value under the selected device's subkey, resolves it as a COM ProgID
        /// and opens that component's own dialog with this form as parent. A missing entry, an
        /// unknown ProgID and an activation exception each produce a distinct message.
        /// </summary>
        private void CreateVIConfigEditorInstance()
        {
            RegistryKey hklm = Registry.LocalMachine;

            string deviceName = string.Empty;
            string currentDeviceType = (comboBoxDeviceType.SelectedItem != null ? ((ComboboxItem)comboBoxDeviceType.SelectedItem).Value : string.Empty);
            string path = REG_KEY_INSTALLED_DEVICES + currentDeviceType;
            using (RegistryKey dev = hklm.OpenSubKey(path))
            {
                if (dev != null)
                {
                    deviceName = (string)dev.GetValue(REG_KEY_CFG_UI, string.Empty);
                }
            }

            if (!string.IsNullOrEmpty(deviceName))
            {
                // With throwOnError false an unregistered ProgID gives null instead of an
                // exception.
                Type typedDeviceName = Type.GetTypeFromProgID(deviceName, false);
                if (typedDeviceName != null)
                {
                    try
                    {
                        // The as-cast yields null when the object does not expose the interface,
                        // in which case nothing is launched and no message is shown.
                        IComponentConfigInterface pComponentConfigInterface = Activator.CreateInstance(typedDeviceName) as IComponentConfigInterface;
                        if (pComponentConfigInterface != null)
                        {
                            pComponentConfigInterface.LaunchConfigDialog(Handle);
                        }
                    }
                    catch (Exception exception)
                    {
                        MessageBox.Show(string.Format(Brimerel.LegacyMSConfig.Properties.Resource.errCreationException, deviceName, exception.Message));
                    }
                }
                else
                {
                    MessageBox.Show(string.Format(Brimerel.LegacyMSConfig.Properties.Resource.errCreationGetTypeFromProgID, deviceName));
                }
            }
            else
            {
                MessageBox.Show(string.Format(Brimerel.LegacyMSConfig.Properties.Resource.errCreationMissingEntry, currentDeviceType));
            }
        }
        
        /// <summary>
        /// Length is checked first, so names over 24 characters get the length message even if
        /// their characters are also invalid.
        /// </summary>
        public bool ValidateDeviceName(out string error)
        {
            error = string.Empty;

            // check length
            if (textBox_DeviceName.Text.Length > 24)
            {
                error = Brimerel.LegacyMSConfig.Properties.Resource.DeviceNameIsTooLong;
                return false;
            }

            //check characters
            Regex regex = new Regex("^\\d*[a-zA-Z_%][a-zA-Z0-9_%]*$");
            if (!regex.IsMatch(textBox_DeviceName.Text))
            {
                error = Brimerel.LegacyMSConfig.Properties.Resource.DeviceNameMayContainOnlyLettersDigits;
                return false;
            }

            return true;
        }
        
        #endregion

        #region private events

        /// <summary>
        /// Validates the name first and on failure leaves the dialog open with the error shown.
        /// Otherwise copies every control into its cached node; a null SelectedItem becomes an
        /// empty string through the concatenation, and booleans become "True" or "False".
        /// </summary>
        private void button_OK_Click(object sender, EventArgs e)
        {
            string error;
            if (!ValidateDeviceName(out error))
            {
                m_errorProvider.SetError(this.textBox_DeviceName, error);
                return;
            }
            m_DeviceNameNode.InnerText = textBox_DeviceName.Text;
            m_MSTypeNode.InnerText = (comboBoxDeviceType.SelectedItem != null ? ((ComboboxItem)comboBoxDeviceType.SelectedItem).Value : string.Empty);
            m_SimulationFile.InnerText = string.Empty + comboBoxSimulationFile.SelectedItem;
            m_LogCommunication.InnerText = string.Empty + checkBoxLogCommunication.Checked;
            m_FollowTheVIDisconnect.InnerText = string.Empty + checkBoxFollowVIDisconnect.Checked;

            m_SimulationMode.InnerText = checkBoxSimulationMode.Checked ? "Read" : "None";
            // Simulation forces DeviceFamily to "Simulation" and clears both flags; without
            // simulation DeviceFamily keeps its loaded value.
            if (checkBoxSimulationMode.Checked)
            {
                m_DeviceFamily.InnerText = "Simulation";
                m_TemporarilyUsedInXCaliburNode.InnerText = "False";
                m_HardwareSynchronizationNode.InnerText = "False";
            }
            else
            {
                // When the host reports the type as in use the checkbox is disabled and the stored
                // value is left unchanged.
                if (checkBoxXCalibur.Enabled)
                {
                    m_TemporarilyUsedInXCaliburNode.InnerText = string.Empty + checkBoxXCalibur.Checked;
                }
                m_HardwareSynchronizationNode.InnerText = string.Empty + checkBoxHardwareSync.Checked;
            }

            // Set before Close because ShowConfigurationDialog reads DialogResult after ShowDialog
            // returns.
            this.DialogResult = DialogResult.OK;
            Close();
        }

        private void button_Cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Asks the host with the message "IsUsedInXCalibur#&lt;type&gt;#", e.g.
        /// "IsUsedInXCalibur#ABC#" for type ABC, and treats only the exact answer "True" as in use.
        /// </summary>
        private void comboBoxDeviceType_SelectedIndexChanged(object sender, EventArgs e)
        {
            string answer = string.Empty;
            string MSType = (comboBoxDeviceType.SelectedItem != null ? ((ComboboxItem)comboBoxDeviceType.SelectedItem).Value : string.Empty);
            m_SendReceive.SendReceive("IsUsedInXCalibur#" + MSType + "#", out answer);
            bool usedInXCalibur = answer == "True";
            m_UsedInXCalibur = usedInXCalibur;
            checkBoxXCalibur.Enabled = !usedInXCalibur;
        }

        /// <summary>
        /// Simulation disables the checkbox tied to the temporary-use flag and the hardware sync
        /// option, and enables the file list only when it has entries. When simulation is on and no
        /// file is chosen, the first listed file is picked.
        /// </summary>
        private void checkBoxSimulationMode_CheckedChanged(object sender, EventArgs e)
        {
            checkBoxXCalibur.Enabled = !checkBoxSimulationMode.Checked && !m_UsedInXCalibur;
            checkBoxHardwareSync.Enabled = !checkBoxSimulationMode.Checked;
            lblSimulationFile.Enabled = checkBoxSimulationMode.Checked;
            comboBoxSimulationFile.Enabled = checkBoxSimulationMode.Checked && comboBoxSimulationFile.Items.Count > 0;
            if (checkBoxSimulationMode.Checked)
            {
                if(string.IsNullOrEmpty(comboBoxSimulationFile.Text))
                {
                    if (comboBoxSimulationFile.Items.Count > 0)
                    {
                        comboBoxSimulationFile.Text = comboBoxSimulationFile.Items[0].ToString();
                    }
                }
            }
        }
        
        /// <summary>
        /// Cancelling keeps focus in the text box until the name is valid; Cancel, Help and their
        /// panel have CausesValidation off so they still work with an invalid name.
        /// </summary>
        private void textBox_DeviceName_Validating(object sender, CancelEventArgs e)
        {
            string error = string.Empty;
            if (!ValidateDeviceName(out error))
            {
                m_errorProvider.SetError(this.textBox_DeviceName, error);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Clears the error once the name has passed validation.
        /// </summary>
        private void textBox_DeviceName_Validated(object sender, EventArgs e)
        {
            m_errorProvider.SetError(this.textBox_DeviceName, string.Empty);
        }

        /// <summary>
        /// Marking the event handled stops it from being passed on to parent controls.
        /// </summary>
        private void MSConfig_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            m_HelpManager.CallHelpSystem(this.Handle, GetCurrentHelpTopic());
            hlpevent.Handled = true;
        }

        private void button_Help_Click(object sender, EventArgs e)
        {
            m_HelpManager.CallHelpSystem(this.Handle, GetCurrentHelpTopic());
        }

        private Mivotor.Chromeleon.DDK.HelpTopics.TopicId GetCurrentHelpTopic()
        {
            string currentSelectedTabName = tabControl_MSDevice.SelectedTab.Name;
            bool isGeneralTab = (currentSelectedTabName == "tabPage_General");

            return Mivotor.Chromeleon.DDK.HelpTopics.TopicId.ferHVF_C;
        }

        /// <summary>
        /// The mutex name is per device type, e.g. "LegacyMSDriverConfig.ABC", so a second process
        /// that already holds it for the same type causes the error message instead of a second
        /// editor. It is held while CreateVIConfigEditorInstance runs and closed afterwards.
        /// </summary>
        private void buttonOpenVIConfiguration_Click(object sender, EventArgs e)
        {
            bool createdNew = false;
            string mstype = (comboBoxDeviceType.SelectedItem != null ? ((ComboboxItem)comboBoxDeviceType.SelectedItem).Value : string.Empty);
            Mutex mutex = new Mutex(true, "LegacyMSDriverConfig." + mstype, out createdNew);
            if (!createdNew)
            {
                mutex.Close();
                MessageBox.Show(string.Format(Brimerel.LegacyMSConfig.Properties.Resource.errOnlyOneInstanceAllowed, mstype), Brimerel.LegacyMSConfig.Properties.Resource.infoMassSpectrometer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            CreateVIConfigEditorInstance();
            mutex.Close();
        }
        
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TabControl tabControl_MSDevice;
        private System.Windows.Forms.TabPage tabPage_General;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_Help;
        
        private System.Windows.Forms.TextBox textBox_DeviceName;
        private System.Windows.Forms.Label label_DeviceName;
        private System.Windows.Forms.ComboBox comboBoxDeviceType;
        private System.Windows.Forms.Label lblDeviceType;
        private System.Windows.Forms.CheckBox checkBoxXCalibur;
        private System.Windows.Forms.CheckBox checkBoxHardwareSync;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TabPage tabPageDebug;
        private System.Windows.Forms.CheckBox checkBoxLogCommunication;
        private System.Windows.Forms.CheckBox checkBoxFollowVIDisconnect;
        private System.Windows.Forms.Label lblSimulationFile;
        private System.Windows.Forms.CheckBox checkBoxSimulationMode;
        private System.Windows.Forms.ComboBox comboBoxSimulationFile;
        
        /// <summary>
        /// Shared by the device type list (no installed types) and the device name box (validation
        /// errors).
        /// </summary>
        private System.Windows.Forms.ErrorProvider m_errorProvider;
        private System.Windows.Forms.Button buttonOpenVIConfiguration;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds the error provider created in InitializeComponent, so disposing it
            // releases that provider too.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VIConfig));
            this.tabControl_MSDevice = new System.Windows.Forms.TabControl();
            this.tabPage_General = new System.Windows.Forms.TabPage();
            this.buttonOpenVIConfiguration = new System.Windows.Forms.Button();
            this.comboBoxSimulationFile = new System.Windows.Forms.ComboBox();
            this.lblSimulationFile = new System.Windows.Forms.Label();
            this.checkBoxSimulationMode = new System.Windows.Forms.CheckBox();
            this.checkBoxHardwareSync = new System.Windows.Forms.CheckBox();
            this.checkBoxXCalibur = new System.Windows.Forms.CheckBox();
            this.lblDeviceType = new System.Windows.Forms.Label();
            this.comboBoxDeviceType = new System.Windows.Forms.ComboBox();
            this.textBox_DeviceName = new System.Windows.Forms.TextBox();
            this.label_DeviceName = new System.Windows.Forms.Label();
            this.tabPageDebug = new System.Windows.Forms.TabPage();
            this.checkBoxFollowVIDisconnect = new System.Windows.Forms.CheckBox();
            this.checkBoxLogCommunication = new System.Windows.Forms.CheckBox();
            this.button_OK = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_Help = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.tabControl_MSDevice.SuspendLayout();
            this.tabPage_General.SuspendLayout();
            this.tabPageDebug.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl_MSDevice
            // 
            this.tabControl_MSDevice.Controls.Add(this.tabPage_General);
            this.tabControl_MSDevice.Controls.Add(this.tabPageDebug);
            resources.ApplyResources(this.tabControl_MSDevice, "tabControl_MSDevice");
            this.tabControl_MSDevice.Name = "tabControl_MSDevice";
            this.tabControl_MSDevice.SelectedIndex = 0;
            // 
            // tabPage_General
            // 
            this.tabPage_General.Controls.Add(this.buttonOpenVIConfiguration);
            this.tabPage_General.Controls.Add(this.comboBoxSimulationFile);
            this.tabPage_General.Controls.Add(this.lblSimulationFile);
            this.tabPage_General.Controls.Add(this.checkBoxSimulationMode);
            this.tabPage_General.Controls.Add(this.checkBoxHardwareSync);
            this.tabPage_General.Controls.Add(this.checkBoxXCalibur);
            this.tabPage_General.Controls.Add(this.lblDeviceType);
            this.tabPage_General.Controls.Add(this.comboBoxDeviceType);
            this.tabPage_General.Controls.Add(this.textBox_DeviceName);
            this.tabPage_General.Controls.Add(this.label_DeviceName);
            resources.ApplyResources(this.tabPage_General, "tabPage_General");
            this.tabPage_General.Name = "tabPage_General";
            this.tabPage_General.UseVisualStyleBackColor = true;
            // 
            // buttonOpenVIConfiguration
            // 
            resources.ApplyResources(this.buttonOpenVIConfiguration, "buttonOpenVIConfiguration");
            this.buttonOpenVIConfiguration.Name = "buttonOpenVIConfiguration";
            this.buttonOpenVIConfiguration.UseVisualStyleBackColor = true;
            this.buttonOpenVIConfiguration.Click += new System.EventHandler(this.buttonOpenVIConfiguration_Click);
            // 
            // comboBoxSimulationFile
            // 
            this.comboBoxSimulationFile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSimulationFile.FormattingEnabled = true;
            this.comboBoxSimulationFile.Items.AddRange(new object[] {
            resources.GetString("comboBoxSimulationFile.Items"),
            resources.GetString("comboBoxSimulationFile.Items1"),
            resources.GetString("comboBoxSimulationFile.Items2")});
            resources.ApplyResources(this.comboBoxSimulationFile, "comboBoxSimulationFile");
            this.comboBoxSimulationFile.Name = "comboBoxSimulationFile";
            // 
            // lblSimulationFile
            // 
            resources.ApplyResources(this.lblSimulationFile, "lblSimulationFile");
            this.lblSimulationFile.Name = "lblSimulationFile";
            // 
            // checkBoxSimulationMode
            // 
            resources.ApplyResources(this.checkBoxSimulationMode, "checkBoxSimulationMode");
            this.checkBoxSimulationMode.Name = "checkBoxSimulationMode";
            this.checkBoxSimulationMode.UseVisualStyleBackColor = true;
            this.checkBoxSimulationMode.CheckedChanged += new System.EventHandler(this.checkBoxSimulationMode_CheckedChanged);
            // 
            // checkBoxHardwareSync
            // 
            resources.ApplyResources(this.checkBoxHardwareSync, "checkBoxHardwareSync");
            this.checkBoxHardwareSync.Name = "checkBoxHardwareSync";
            this.checkBoxHardwareSync.UseVisualStyleBackColor = true;
            // 
            // checkBoxXCalibur
            // 
            resources.ApplyResources(this.checkBoxXCalibur, "checkBoxXCalibur");
            this.checkBoxXCalibur.Name = "checkBoxXCalibur";
            this.checkBoxXCalibur.UseVisualStyleBackColor = true;
            // 
            // lblDeviceType
            // 
            resources.ApplyResources(this.lblDeviceType, "lblDeviceType");
            this.lblDeviceType.Name = "lblDeviceType";
            // 
            // comboBoxDeviceType
            // 
            this.comboBoxDeviceType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDeviceType.FormattingEnabled = true;
            this.comboBoxDeviceType.Items.AddRange(new object[] {
            resources.GetString("comboBoxDeviceType.Items"),
            resources.GetString("comboBoxDeviceType.Items1"),
            resources.GetString("comboBoxDeviceType.Items2")});
            resources.ApplyResources(this.comboBoxDeviceType, "comboBoxDeviceType");
            this.comboBoxDeviceType.Name = "comboBoxDeviceType";
            this.comboBoxDeviceType.SelectedIndexChanged += new System.EventHandler(this.comboBoxDeviceType_SelectedIndexChanged);
            // 
            // textBox_DeviceName
            // 
            resources.ApplyResources(this.textBox_DeviceName, "textBox_DeviceName");
            this.textBox_DeviceName.Name = "textBox_DeviceName";
            this.textBox_DeviceName.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_DeviceName_Validating);
            this.textBox_DeviceName.Validated += new System.EventHandler(this.textBox_DeviceName_Validated);
            // 
            // label_DeviceName
            // 
            resources.ApplyResources(this.label_DeviceName, "label_DeviceName");
            this.label_DeviceName.Name = "label_DeviceName";
            // 
            // tabPageDebug
            // 
            this.tabPageDebug.Controls.Add(this.checkBoxFollowVIDisconnect);
            this.tabPageDebug.Controls.Add(this.checkBoxLogCommunication);
            resources.ApplyResources(this.tabPageDebug, "tabPageDebug");
            this.tabPageDebug.Name = "tabPageDebug";
            this.tabPageDebug.UseVisualStyleBackColor = true;
            // 
            // checkBoxFollowVIDisconnect
            // 
            resources.ApplyResources(this.checkBoxFollowVIDisconnect, "checkBoxFollowVIDisconnect");
            this.checkBoxFollowVIDisconnect.Name = "checkBoxFollowVIDisconnect";
            this.checkBoxFollowVIDisconnect.UseVisualStyleBackColor = true;
            // 
            // checkBoxLogCommunication
            // 
            resources.ApplyResources(this.checkBoxLogCommunication, "checkBoxLogCommunication");
            this.checkBoxLogCommunication.Name = "checkBoxLogCommunication";
            this.checkBoxLogCommunication.UseVisualStyleBackColor = true;
            // 
            // button_OK
            // 
            resources.ApplyResources(this.button_OK, "button_OK");
            this.button_OK.Name = "button_OK";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // button_Cancel
            // 
            resources.ApplyResources(this.button_Cancel, "button_Cancel");
            this.button_Cancel.CausesValidation = false;
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            // 
            // button_Help
            // 
            resources.ApplyResources(this.button_Help, "button_Help");
            this.button_Help.CausesValidation = false;
            this.button_Help.Name = "button_Help";
            this.button_Help.UseVisualStyleBackColor = true;
            this.button_Help.Click += new System.EventHandler(this.button_Help_Click);
            // 
            // panel1
            // 
            this.panel1.CausesValidation = false;
            this.panel1.Controls.Add(this.button_OK);
            this.panel1.Controls.Add(this.button_Help);
            this.panel1.Controls.Add(this.button_Cancel);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // m_errorProvider
            // 
            this.m_errorProvider.ContainerControl = this;
            // 
            // VIConfig
            // 
            this.AcceptButton = this.button_OK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.tabControl_MSDevice);
            this.Controls.Add(this.panel1);

            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            this.Name = "VIConfig";
            this.Load += new System.EventHandler(this.MSConfig_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.MSConfig_HelpRequested);
            this.tabControl_MSDevice.ResumeLayout(false);
            this.tabPage_General.ResumeLayout(false);
            this.tabPage_General.PerformLayout();
            this.tabPageDebug.ResumeLayout(false);
            this.tabPageDebug.PerformLayout();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
        #endregion
    }
}
