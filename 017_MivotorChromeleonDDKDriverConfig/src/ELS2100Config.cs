/*
 * Edits a detector driver's XML configuration in a modal Windows Forms dialog. The Configuration
 * setter parses the XML and caches the Driver and Demo Mode nodes; ShowConfigurationDialog then
 * fills two tab pages from them, storing each control's XML node in its Tag, and shows the form.
 * OK copies control values back into those same nodes, so the Configuration getter and
 * ConfigurationReport then reflect the edits. Port lists, demo file names and cooling detection
 * come from the host over IConfigSendReceive as '#'-separated strings. The setter must run before
 * ConfigurationReport or ShowConfigurationDialog.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Chromeleon.DDK.DriverConfig;
using Mivotor.ELS2100Driver;
using System.Globalization;

namespace Mivotor.Chromeleon.DDK.DriverConfig {
	[DriverIDAttribute("Mivotor.GarriTro.ELS2100")]
	[CustomIconAttribute("ELS2100.bmp")]
	public class ELS2100Config : Form, IConfigurationPlugin {
		#region Methods that membership to the IConfigure Interface
		/// <summary>
		/// Root element of the document loaded by the Configuration setter; its OuterXml is what
		/// the getter returns, so changes written into child nodes show up there.
		/// </summary>
		private XmlNode m_ConfigurationNode;

		/// <summary>
		/// Base node for every relative XPath query in the class; stays null until the
		/// Configuration setter runs.
		/// </summary>
		private XmlNode m_DriverNode;


		/// <summary>
		/// Holds the demo mode as integer text; it is rewritten only in FetchGeneralTabPage, on OK.
		/// </summary>
		private XmlNode m_DemoModeNode;

		/// <summary>
		/// The demo mode chosen in the dialog, loaded from XML in FillGeneralTabPage, changed by
		/// the radio buttons and CheckDemoFileOverwrite, and saved only on OK.
		/// </summary>
		private DemoModeType m_DemoMode;

		public ELS2100Config() {
			InitializeComponent();
			m_HelpManager = new HelpManager();
		}

		private void ELS2100Config_Load(object sender, EventArgs e) {

		}

		/// <summary>
		/// LoadXml throws on malformed text; if the Configuration or Driver element is missing,
		/// SelectSingleNode returns null and the following line throws. The getter throws if the
		/// setter never ran.
		/// </summary>
		public string Configuration {
			set {
				XmlDocument configurationDocument = new XmlDocument();
				configurationDocument.LoadXml(value);

				m_ConfigurationNode = configurationDocument.SelectSingleNode("/Configuration");
				m_DriverNode = m_ConfigurationNode.SelectSingleNode("Driver");
				m_DemoModeNode = m_DriverNode.SelectSingleNode("Parameter[@name=\"Demo Mode\"]");
			}
			get {
				return m_ConfigurationNode.OuterXml;
			}
		}

		/// <summary>
		/// Rebuilt from the current XML on every read, so after OK it reports the edited values.
		/// </summary>
		public string ConfigurationReport {
			get {
				return ConfigurationString();
			}
		}


		// création d'une chaîne contenant la configuration du détecteur, avec indentation en fonction du niveau
		private string ConfigurationString() {

			// Each lookup assumes its node exists; reading InnerText on a missing node throws.
			string sDeviceName = m_DriverNode.SelectSingleNode("Device[@name=\"MainDevice\"]/Parameter[@name=\"Device Name\"]").InnerText;
			string sDetectorType = m_DriverNode.SelectSingleNode("Device/Type").InnerText;
			string sPortName = m_DriverNode.SelectSingleNode("Communication[@name=\"Communication\"]/Parameter[@name=\"Port\"]").InnerText;

			string sDemoMode = m_DriverNode.SelectSingleNode("Parameter[@name=\"Demo Mode\"]").InnerText;
			// int.Parse throws on non-numeric text. A value outside the three modes keeps its raw
			// text: "1" becomes StringResource.Read, while "7" stays "7".
			int iDemoMode = int.Parse(sDemoMode);
			switch (iDemoMode) {
			case (int)DemoModeType.DemoModeOff:
				sDemoMode = StringResource.Off;
				break;
			case (int)DemoModeType.DemoModeRead:
				sDemoMode = StringResource.Read;
				break;
			case (int)DemoModeType.DemoModeWrite:
				sDemoMode = StringResource.Write;
				break;
			default:
				break;
			}
			string sFileName = m_DriverNode.SelectSingleNode("Parameter[@name=\"Demo Filename\"]").InnerText;

			string sChannelPath, sChannelRef;
			// Only the first channel, ELS_1, is read, matching FillSignalsTabPage.
			sChannelPath = "ELS_" + 1.ToString();
			sChannelRef = "Channels/Channel[@name=\"" + sChannelPath + "\"]/Parameter[@name=\"Device Name\"]";
			string sChannelName = m_DriverNode.SelectSingleNode(sChannelRef).InnerText;

			// Generates a string containing the configuration parameters.
			string configString = "";
			// Top-level lines are indented with two tabs and the demo lines with three, and every
			// line ends in CRLF.
			configString += "\t\t" + StringResource.DetectorType + "\t" + sDetectorType + "\r\n";
			configString += "\t\t" + StringResource.DeviceName + "\t" + sDeviceName + "\r\n";
			configString += "\t\t" + StringResource.ChannelName + "\t" + sChannelName + "\r\n";
			configString += "\t\t" + StringResource.Port + "\t\t" + sPortName + "\r\n";
			configString += "\t\t" + StringResource.DemoModeHeader + "\r\n";
			configString += "\t\t\t" + StringResource.DemoMode + "\t" + sDemoMode + "\r\n";
			configString += "\t\t\t" + StringResource.DemoFileName + "\t" + sFileName + "\r\n";
			return configString;
		}

		/// <summary>
		/// Returns false without showing anything when no configuration is loaded. m_SendReceive is
		/// null when the exchange does not implement IConfigSendReceive, and the server lists are
		/// then null.
		/// </summary>
		public bool ShowConfigurationDialog(IConfigDriverExchange configDriverExchange) {
			if (null == m_DriverNode)
				return false;

			m_SendReceive =
				configDriverExchange as IConfigSendReceive;

			// The General page goes first because UpdateDemoModeControls, called at its end, sets
			// m_sDetectorType, which FillSignalsTabPage shows.
			FillGeneralTabPage();
			FillSignalsTabPage();
			this.ShowDialog(configDriverExchange.ParentWindow);

			// Closing the modal form by its close box also yields Cancel, so only OK returns true.
			if (DialogResult == DialogResult.Cancel)
				return false;
			else
				return true;
		}

		/// <summary>
		/// Sends "ListComPorts" and splits the reply on '#': "COM1#COM3" gives ["COM1", "COM3"].
		/// Returns null without a link or on an empty reply.
		/// </summary>
		private string[] GetServerPortNames() {
			if (null == m_SendReceive)
				return null;
			string sPorts = null;
			m_SendReceive.SendReceive("ListComPorts", out sPorts);
			if (string.IsNullOrEmpty(sPorts))
				return null;
			return sPorts.Split(new char[] { '#' });

		}

		/// <summary>
		/// Same protocol as GetServerPortNames, using the "ListDemoFileNames" command.
		/// </summary>
		private string[] GetServerDemoFileNames() {
			if (m_SendReceive == null)
				return null;
			string sFileNames = null;
			m_SendReceive.SendReceive("ListDemoFileNames", out sFileNames);
			if (string.IsNullOrEmpty(sFileNames))
				return null;
			return sFileNames.Split(new char[] { '#' });
		}

		/// <summary>
		/// Clears the cooling flag in the driver XML first, so every early return leaves it
		/// "false". It becomes "true" only when the first two '#'-separated fields of the server
		/// reply are both non-empty and not "false". Read demo mode never asks the server, and
		/// without a server link or a selected port the method returns the standard type.
		/// </summary>
		private string GetDetectorType() {
			string sRef = "Device/EvaporatorCooling";
			XmlNode noeudCtrl = m_DriverNode.SelectSingleNode(sRef);
			noeudCtrl.InnerText = "false";
			string detectorType = StringResource.ELS2100Standard;
			string detectorTypeIce = StringResource.ELS2100Ice;
			if (m_DemoMode == DemoModeType.DemoModeRead)
				return detectorType;

			if (m_SendReceive == null || comboBox_Port.SelectedItem == null)
				return detectorType;

			string sPort = comboBox_Port.SelectedItem.ToString();
			string sFunctionPayload = null;
			// The request joins command and port with '#', e.g. "DetectCoolingOption#COM3"; a
			// reply of "true#true" selects the Ice type.
			m_SendReceive.SendReceive("DetectCoolingOption#" + sPort, out sFunctionPayload);
			if (string.IsNullOrEmpty(sFunctionPayload))
				return detectorType;
			string[] stParams = sFunctionPayload.Split(new char[] { '#' });
			if (stParams[0] == null || stParams[0].Length == 0 || stParams[0] == "false") {
				return detectorType;
			}
			if (stParams[1] == null || stParams[1].Length == 0 || stParams[1] == "false") {
				return detectorType;
			}
			noeudCtrl.InnerText = "true";
			return detectorTypeIce;
		}

		/// <summary>
		/// Each control's Tag keeps its XML node so FetchGeneralTabPage can write back without
		/// repeating the queries.
		/// </summary>
		private void FillGeneralTabPage() {
			string sRef = "Device[@name=\"MainDevice\"]/Parameter[@name=\"Device Name\"]";
			XmlNode noeudCtrl = m_DriverNode.SelectSingleNode(sRef);
			this.textBox_DeviceName.Tag = noeudCtrl;
			this.textBox_DeviceName.Text = noeudCtrl.InnerText;

			sRef = "Communication[@name=\"Communication\"]/Parameter[@name=\"Port\"]" +
					"";
			noeudCtrl = m_DriverNode.SelectSingleNode(sRef);
			this.comboBox_Port.Tag = noeudCtrl;
			this.comboBox_Port.Text = noeudCtrl.InnerText;
			string sPort = noeudCtrl.InnerText;

			// Set Ports
			m_sPortNames = this.GetServerPortNames();
			// Selects the saved port, or index 0 if it is absent: with saved "COM3" and list
			// COM1#COM3, iPort is 1. Setting SelectedIndex raises SelectedValueChanged, so a
			// cooling query runs here before the demo mode below is read.
			if (m_sPortNames != null) {
				int iPort = 0;
				int iPortLoop = 0;
				foreach (string port in m_sPortNames) {
					this.comboBox_Port.Items.Add(port);

					if (port == sPort)
						iPort = iPortLoop;
					++iPortLoop;
				}
				this.comboBox_Port.SelectedIndex = iPort;
			} else {
				// Without a port list, the Off and Write demo buttons cannot be clicked.
				this.comboBox_Port.Enabled = false;
				this.radioButton_DemoModeOff.Enabled = false;
				this.radioButton_DemoModeWrite.Enabled = false;
			}


			// Demo Mode
			int i = int.Parse(m_DemoModeNode.InnerText);
			// Values other than 0, 1 and 2 leave m_DemoMode as it was; non-numeric text throws.
			switch (i) {
			case 0:
				m_DemoMode = DemoModeType.DemoModeOff;
				break;
			case 1:
				m_DemoMode = DemoModeType.DemoModeRead;
				break;
			case 2:
				m_DemoMode = DemoModeType.DemoModeWrite;
				break;
			default:
				break;
			}

			sRef = "Parameter[@name=\"Demo Filename\"]";
			noeudCtrl =
				m_DriverNode.SelectSingleNode(sRef);
			this.comboBox_DemoFileName.Tag = noeudCtrl;
			this.comboBox_DemoFileName.Text = noeudCtrl.InnerText;
			// Kept so FillDemoModeFileNameBox can reselect the saved file after the list is
			// rebuilt.
			m_sCurrentDemoFileName = noeudCtrl.InnerText;

			// Set Demo Mode file name
			m_sDemoFileNames = this.GetServerDemoFileNames();

			// Set controls enabled status depending on demo mode.
			this.UpdateDemoModeControls();
		}

		/// <summary>
		/// Runs only from the OK handler and writes each value into the node kept in the control's
		/// Tag.
		/// </summary>
		private void FetchGeneralTabPage() {
			((XmlNode)this.textBox_DeviceName.Tag).InnerText = this.textBox_DeviceName.Text;

			((XmlNode)this.comboBox_Port.Tag).InnerText = this.comboBox_Port.SelectedItem == null ? ((XmlNode)this.comboBox_Port.Tag).InnerText : this.comboBox_Port.SelectedItem.ToString();
			// Runs before the file name is copied, so a declined overwrite saves both the cleared
			// name and demo mode Off.
			CheckDemoFileOverwrite();
			((XmlNode)this.comboBox_DemoFileName.Tag).InnerText = this.comboBox_DemoFileName.Text;

			// Uses invariant culture so the integer text parses back the same on any locale.
			m_DemoModeNode.InnerText = ((int)m_DemoMode).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Only write mode with a known server list is checked. Names are compared exactly, and the
		/// default button is No.
		/// </summary>
		private void CheckDemoFileOverwrite() {
			if (m_DemoMode != DemoModeType.DemoModeWrite)
				return;
			if (m_sDemoFileNames == null)
				return;
			foreach (string sTmpFileName in m_sDemoFileNames) {
				if (sTmpFileName == comboBox_DemoFileName.Text) {
					if (DialogResult.No == MessageBox.Show(this,
						StringResource.OverwriteDemoFile,
						StringResource.FileExists,
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Question,
						MessageBoxDefaultButton.Button2)) {
						comboBox_DemoFileName.Text = string.Empty;
						m_DemoMode = DemoModeType.DemoModeOff;
					}
				}
			}
		}

		/// <summary>
		/// Relies on m_sDetectorType, which FillGeneralTabPage sets through UpdateDemoModeControls.
		/// </summary>
		private void FillSignalsTabPage() {
			// Type
			string sRef = "Device/Type";
			XmlNode noeudCtrl = m_DriverNode.SelectSingleNode(sRef);
			this.label_Type.Tag = noeudCtrl;
			this.label_Type.Text = m_sDetectorType;

			// First channel
			string sChannelPath = "ELS_" + 1.ToString();
			// Channel name
			sRef = "Channels/Channel[@name=\"" + sChannelPath + "\"]/Parameter[@name=\"Device Name\"]";
			noeudCtrl = m_DriverNode.SelectSingleNode(sRef);
			this.textBox_ChannelName.Tag = noeudCtrl;
			this.textBox_ChannelName.Text = noeudCtrl.InnerText;
			// Used flag
			sRef = "Channels/Channel[@name=\"" + sChannelPath + "\"]/Parameter[@name=\"Used\"]";
			noeudCtrl = m_DriverNode.SelectSingleNode(sRef);
			this.checkBox_Enable.Tag = noeudCtrl;
			// bool.Parse accepts "true" or "false" in any case and throws otherwise;
			// FetchSignalsTabPage writes "True" or "False", which parse back.
			this.checkBox_Enable.Checked = bool.Parse(noeudCtrl.InnerText);
		}

		/// <summary>
		/// The displayed detector type string is what gets stored in Device/Type.
		/// </summary>
		private void FetchSignalsTabPage() {
			((XmlNode)this.label_Type.Tag).InnerText = this.label_Type.Text;
			((XmlNode)this.textBox_ChannelName.Tag).InnerText = this.textBox_ChannelName.Text;
			((XmlNode)this.checkBox_Enable.Tag).InnerText = this.checkBox_Enable.Checked.ToString();
		}


		/// <summary>
		/// DialogResult is set before the fetch, and Close ends the ShowDialog call in
		/// ShowConfigurationDialog.
		/// </summary>
		private void button_OK_Click(object sender, EventArgs e) {
			this.DialogResult = DialogResult.OK;
			FetchGeneralTabPage();
			FetchSignalsTabPage();
			this.Close();
		}

		private void button_Cancel_Click(object sender, EventArgs e) {
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Resets every demo control to a neutral state and then applies the current mode, so any
		/// mode can follow any other. The detector type is queried again because read mode skips
		/// the server.
		/// </summary>
		private void UpdateDemoModeControls() {
			this.radioButton_DemoModeOff.Checked =
				this.radioButton_DemoModeRead.Checked =
				this.radioButton_DemoModeWrite.Checked = false;
			this.comboBox_Port.Enabled = true;
			this.comboBox_DemoFileName.Enabled = true;
			this.comboBox_DemoFileName.DropDownStyle = ComboBoxStyle.DropDownList;
			m_sDetectorType = this.GetDetectorType();
			this.label_Type.Text = m_sDetectorType;

			switch (m_DemoMode) {
			case DemoModeType.DemoModeOff:
				this.ClearDemoModeFileNameBox();
				this.radioButton_DemoModeOff.Checked = true;
				this.comboBox_DemoFileName.Enabled = false;
				break;
			case DemoModeType.DemoModeRead:
				this.FillDemoModeFileNameBox(true);
				this.radioButton_DemoModeRead.Checked = true;
				this.comboBox_Port.Enabled = false;
				// With no server file list in read mode, an empty or internal name becomes a
				// single disabled internal entry.
				if (m_sDemoFileNames == null) {
					if ((comboBox_DemoFileName.Text == "") ||
						(comboBox_DemoFileName.Text == StringResource.string_internal)) {
						this.comboBox_DemoFileName.Enabled = false;
						this.comboBox_DemoFileName.Items.Add(StringResource.string_internal);
						this.comboBox_DemoFileName.SelectedIndex = 0;
					}
				}

				break;
			case DemoModeType.DemoModeWrite:
				this.FillDemoModeFileNameBox(true);
				this.radioButton_DemoModeWrite.Checked = true;
				// DropDown style lets the user type a new file name to record into.
				this.comboBox_DemoFileName.DropDownStyle = ComboBoxStyle.DropDown;
				this.comboBox_DemoFileName.Focus();
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Selects the saved file if listed, else the first: with list ["a", "b"], current "b"
		/// gives index 1 and current "c" gives index 0 with text "a". Split never returns an empty
		/// array, so index 0 exists.
		/// </summary>
		private void FillDemoModeFileNameBox(bool bSelect) {
			this.ClearDemoModeFileNameBox();
			if (m_sDemoFileNames == null)
				return;
			int iSelectedItemIdx = -1;
			int iLoopIdx = 0;
			foreach (string sFileName in m_sDemoFileNames) {
				this.comboBox_DemoFileName.Items.Add(sFileName);
				if (sFileName == m_sCurrentDemoFileName) {
					iSelectedItemIdx = iLoopIdx;
				}
				++iLoopIdx;
			}
			if (false == bSelect) {
				return;
			}
			if (iSelectedItemIdx != -1) {
				this.comboBox_DemoFileName.SelectedIndex = iSelectedItemIdx;
			} else {
				this.comboBox_DemoFileName.SelectedIndex = 0;
				this.comboBox_DemoFileName.Text = m_sDemoFileNames[0];
			}
		}

		private void ClearDemoModeFileNameBox() {
			this.comboBox_DemoFileName.Text = string.Empty;
			this.comboBox_DemoFileName.Items.Clear();
		}

		/// <summary>
		/// Each radio handler sets the mode first, because UpdateDemoModeControls reads it.
		/// </summary>
		private void radioButton_DemoModeOff_Click(object sender, EventArgs e) {
			m_DemoMode = DemoModeType.DemoModeOff;
			UpdateDemoModeControls();
		}

		private void radioButton_DemoModeRead_Click(object sender, EventArgs e) {
			m_DemoMode = DemoModeType.DemoModeRead;
			UpdateDemoModeControls();
		}

		private void radioButton_DemoModeWrite_Click(object sender, EventArgs e) {
			m_DemoMode = DemoModeType.DemoModeWrite;
			UpdateDemoModeControls();
		}

		/// <summary>
		/// A new port can change the cooling answer, so the type label is refreshed.
		/// </summary>
		private void comboBox_Port_SelectedValueChanged(object sender, EventArgs e) {
			m_sDetectorType = GetDetectorType();
			this.label_Type.Text = m_sDetectorType;
		}

		#endregion
		#region IConfigurationPlugin Members


		/// <summary>
		/// Port names from the server, null when it gave none.
		/// </summary>
		private string[] m_sPortNames;

		/// <summary>
		/// Demo file names from the server, used by the file box and the overwrite check.
		/// </summary>
		private string[] m_sDemoFileNames;

		private string m_sCurrentDemoFileName;


		private string m_sDetectorType;

		/// <summary>
		/// Host link for server queries, set in ShowConfigurationDialog.
		/// </summary>
		private IConfigSendReceive m_SendReceive;

		#endregion
		#region  Help-related functions and structure

		private readonly HelpManager m_HelpManager;

		private void ELS2100Config_HelpRequested(object sender,
			HelpEventArgs hlpevent) {
			// Setting Handled stops the help request from going on to a parent.
			m_HelpManager.CallHelpSystem(this.Handle, GetCurrentHelpTopic());
			hlpevent.Handled = true;
		}

		private void button_Help_Click(object sender, EventArgs e) {
			m_HelpManager.CallHelpSystem(this.Handle, GetCurrentHelpTopic());
		}

		/// <summary>
		/// Chooses the topic by the selected tab's Name; any unknown tab falls back to the General
		/// topic.
		/// </summary>
		private HelpTopics.TopicId GetCurrentHelpTopic() {
			switch (tabControl_ELS2100.SelectedTab.Name) {
			case "tabPage_General":
				return HelpTopics.TopicId.ELS2100Config_General;
			case "tabPage_Signals":
				return HelpTopics.TopicId.ELS2100Config_Signals;
			default:
				return HelpTopics.TopicId.ELS2100Config_General;
			}
		}

		System.Windows.Forms.TabControl tabControl_ELS2100;

		#endregion
		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Disposes designer components, then the form itself.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Layout and texts come from the form's resources; this method also attaches the radio,
		/// port, button, load and help event handlers.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ELS2100Config));
			this.tabControl_ELS2100 = new System.Windows.Forms.TabControl();
			this.tabPage_General = new System.Windows.Forms.TabPage();
			this.groupBox_DemoMode = new System.Windows.Forms.GroupBox();
			this.comboBox_DemoFileName = new System.Windows.Forms.ComboBox();
			this.label12 = new System.Windows.Forms.Label();
			this.radioButton_DemoModeWrite = new System.Windows.Forms.RadioButton();
			this.radioButton_DemoModeRead = new System.Windows.Forms.RadioButton();
			this.radioButton_DemoModeOff = new System.Windows.Forms.RadioButton();
			this.groupBox_SerialCommunication = new System.Windows.Forms.GroupBox();
			this.label_HanshakeOff = new System.Windows.Forms.Label();
			this.label_Handshake = new System.Windows.Forms.Label();
			this.label_1Stop = new System.Windows.Forms.Label();
			this.label_StopBits = new System.Windows.Forms.Label();
			this.label_Parity = new System.Windows.Forms.Label();
			this.label_19200 = new System.Windows.Forms.Label();
			this.label_8 = new System.Windows.Forms.Label();
			this.label_NoParity = new System.Windows.Forms.Label();
			this.label_DataBits = new System.Windows.Forms.Label();
			this.label_Baudrate = new System.Windows.Forms.Label();
			this.comboBox_Port = new System.Windows.Forms.ComboBox();
			this.label_Port = new System.Windows.Forms.Label();
			this.textBox_DeviceName = new System.Windows.Forms.TextBox();
			this.label_DeviceName = new System.Windows.Forms.Label();
			this.tabPage_Signals = new System.Windows.Forms.TabPage();
			this.groupBox_Channel = new System.Windows.Forms.GroupBox();
			this.textBox_ChannelName = new System.Windows.Forms.TextBox();
			this.label_Enable = new System.Windows.Forms.Label();
			this.label_Type = new System.Windows.Forms.Label();
			this.label_Name = new System.Windows.Forms.Label();
			this.label_DummyType = new System.Windows.Forms.Label();
			this.checkBox_Enable = new System.Windows.Forms.CheckBox();
			this.button_OK = new System.Windows.Forms.Button();
			this.button_Cancel = new System.Windows.Forms.Button();
			this.button_Help = new System.Windows.Forms.Button();
			this.tabControl_ELS2100.SuspendLayout();
			this.tabPage_General.SuspendLayout();
			this.groupBox_DemoMode.SuspendLayout();
			this.groupBox_SerialCommunication.SuspendLayout();
			this.tabPage_Signals.SuspendLayout();
			this.groupBox_Channel.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl_ELS2100
			// 
			resources.ApplyResources(this.tabControl_ELS2100, "tabControl_ELS2100");
			this.tabControl_ELS2100.Controls.Add(this.tabPage_General);
			this.tabControl_ELS2100.Controls.Add(this.tabPage_Signals);
			this.tabControl_ELS2100.Name = "tabControl_ELS2100";
			this.tabControl_ELS2100.SelectedIndex = 0;
			// 
			// tabPage_General
			// 
			this.tabPage_General.Controls.Add(this.groupBox_DemoMode);
			this.tabPage_General.Controls.Add(this.groupBox_SerialCommunication);
			this.tabPage_General.Controls.Add(this.textBox_DeviceName);
			this.tabPage_General.Controls.Add(this.label_DeviceName);
			resources.ApplyResources(this.tabPage_General, "tabPage_General");
			this.tabPage_General.Name = "tabPage_General";
			this.tabPage_General.UseVisualStyleBackColor = true;
			// 
			// groupBox_DemoMode
			// 
			this.groupBox_DemoMode.Controls.Add(this.comboBox_DemoFileName);
			this.groupBox_DemoMode.Controls.Add(this.label12);
			this.groupBox_DemoMode.Controls.Add(this.radioButton_DemoModeWrite);
			this.groupBox_DemoMode.Controls.Add(this.radioButton_DemoModeRead);
			this.groupBox_DemoMode.Controls.Add(this.radioButton_DemoModeOff);
			resources.ApplyResources(this.groupBox_DemoMode, "groupBox_DemoMode");
			this.groupBox_DemoMode.Name = "groupBox_DemoMode";
			this.groupBox_DemoMode.TabStop = false;
			// 
			// comboBox_DemoFileName
			// 
			this.comboBox_DemoFileName.FormattingEnabled = true;
			resources.ApplyResources(this.comboBox_DemoFileName, "comboBox_DemoFileName");
			this.comboBox_DemoFileName.Name = "comboBox_DemoFileName";
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.Name = "label12";
			// 
			// radioButton_DemoModeWrite
			// 
			resources.ApplyResources(this.radioButton_DemoModeWrite, "radioButton_DemoModeWrite");
			this.radioButton_DemoModeWrite.Name = "radioButton_DemoModeWrite";
			this.radioButton_DemoModeWrite.TabStop = true;
			this.radioButton_DemoModeWrite.UseVisualStyleBackColor = true;
			this.radioButton_DemoModeWrite.Click += new System.EventHandler(this.radioButton_DemoModeWrite_Click);
			// 
			// radioButton_DemoModeRead
			// 
			resources.ApplyResources(this.radioButton_DemoModeRead, "radioButton_DemoModeRead");
			this.radioButton_DemoModeRead.Name = "radioButton_DemoModeRead";
			this.radioButton_DemoModeRead.TabStop = true;
			this.radioButton_DemoModeRead.UseVisualStyleBackColor = true;
			this.radioButton_DemoModeRead.Click += new System.EventHandler(this.radioButton_DemoModeRead_Click);
			// 
			// radioButton_DemoModeOff
			// 
			resources.ApplyResources(this.radioButton_DemoModeOff, "radioButton_DemoModeOff");
			this.radioButton_DemoModeOff.Name = "radioButton_DemoModeOff";
			this.radioButton_DemoModeOff.TabStop = true;
			this.radioButton_DemoModeOff.UseVisualStyleBackColor = true;
			this.radioButton_DemoModeOff.Click += new System.EventHandler(this.radioButton_DemoModeOff_Click);
			// 
			// groupBox_SerialCommunication
			// 
			this.groupBox_SerialCommunication.Controls.Add(this.label_HanshakeOff);
			this.groupBox_SerialCommunication.Controls.Add(this.label_Handshake);
			this.groupBox_SerialCommunication.Controls.Add(this.label_1Stop);
			this.groupBox_SerialCommunication.Controls.Add(this.label_StopBits);
			this.groupBox_SerialCommunication.Controls.Add(this.label_Parity);
			this.groupBox_SerialCommunication.Controls.Add(this.label_19200);
			this.groupBox_SerialCommunication.Controls.Add(this.label_8);
			this.groupBox_SerialCommunication.Controls.Add(this.label_NoParity);
			this.groupBox_SerialCommunication.Controls.Add(this.label_DataBits);
			this.groupBox_SerialCommunication.Controls.Add(this.label_Baudrate);
			this.groupBox_SerialCommunication.Controls.Add(this.comboBox_Port);
			this.groupBox_SerialCommunication.Controls.Add(this.label_Port);
			resources.ApplyResources(this.groupBox_SerialCommunication, "groupBox_SerialCommunication");
			this.groupBox_SerialCommunication.Name = "groupBox_SerialCommunication";
			this.groupBox_SerialCommunication.TabStop = false;
			// 
			// label_HanshakeOff
			// 
			resources.ApplyResources(this.label_HanshakeOff, "label_HanshakeOff");
			this.label_HanshakeOff.Name = "label_HanshakeOff";
			// 
			// label_Handshake
			// 
			resources.ApplyResources(this.label_Handshake, "label_Handshake");
			this.label_Handshake.Name = "label_Handshake";
			// 
			// label_1Stop
			// 
			resources.ApplyResources(this.label_1Stop, "label_1Stop");
			this.label_1Stop.Name = "label_1Stop";
			// 
			// label_StopBits
			// 
			resources.ApplyResources(this.label_StopBits, "label_StopBits");
			this.label_StopBits.Name = "label_StopBits";
			// 
			// label_Parity
			// 
			resources.ApplyResources(this.label_Parity, "label_Parity");
			this.label_Parity.Name = "label_Parity";
			// 
			// label_19200
			// 
			resources.ApplyResources(this.label_19200, "label_19200");
			this.label_19200.Name = "label_19200";
			// 
			// label_8
			// 
			resources.ApplyResources(this.label_8, "label_8");
			this.label_8.Name = "label_8";
			// 
			// label_NoParity
			// 
			resources.ApplyResources(this.label_NoParity, "label_NoParity");
			this.label_NoParity.Name = "label_NoParity";
			// 
			// label_DataBits
			// 
			resources.ApplyResources(this.label_DataBits, "label_DataBits");
			this.label_DataBits.Name = "label_DataBits";
			// 
			// label_Baudrate
			// 
			resources.ApplyResources(this.label_Baudrate, "label_Baudrate");
			this.label_Baudrate.Name = "label_Baudrate";
			// 
			// comboBox_Port
			// 
			this.comboBox_Port.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_Port.FormattingEnabled = true;
			resources.ApplyResources(this.comboBox_Port, "comboBox_Port");
			this.comboBox_Port.Name = "comboBox_Port";
			this.comboBox_Port.SelectedValueChanged += new System.EventHandler(this.comboBox_Port_SelectedValueChanged);
			// 
			// label_Port
			// 
			resources.ApplyResources(this.label_Port, "label_Port");
			this.label_Port.Name = "label_Port";
			// 
			// textBox_DeviceName
			// 
			resources.ApplyResources(this.textBox_DeviceName, "textBox_DeviceName");
			this.textBox_DeviceName.Name = "textBox_DeviceName";
			// 
			// label_DeviceName
			// 
			resources.ApplyResources(this.label_DeviceName, "label_DeviceName");
			this.label_DeviceName.Name = "label_DeviceName";
			// 
			// tabPage_Signals
			// 
			this.tabPage_Signals.Controls.Add(this.groupBox_Channel);
			resources.ApplyResources(this.tabPage_Signals, "tabPage_Signals");
			this.tabPage_Signals.Name = "tabPage_Signals";
			this.tabPage_Signals.UseVisualStyleBackColor = true;
			// 
			// groupBox_Channel
			// 
			this.groupBox_Channel.Controls.Add(this.textBox_ChannelName);
			this.groupBox_Channel.Controls.Add(this.label_Enable);
			this.groupBox_Channel.Controls.Add(this.label_Type);
			this.groupBox_Channel.Controls.Add(this.label_Name);
			this.groupBox_Channel.Controls.Add(this.label_DummyType);
			this.groupBox_Channel.Controls.Add(this.checkBox_Enable);
			resources.ApplyResources(this.groupBox_Channel, "groupBox_Channel");
			this.groupBox_Channel.Name = "groupBox_Channel";
			this.groupBox_Channel.TabStop = false;
			// 
			// textBox_ChannelName
			// 
			resources.ApplyResources(this.textBox_ChannelName, "textBox_ChannelName");
			this.textBox_ChannelName.Name = "textBox_ChannelName";
			// 
			// label_Enable
			// 
			resources.ApplyResources(this.label_Enable, "label_Enable");
			this.label_Enable.Name = "label_Enable";
			// 
			// label_Type
			// 
			resources.ApplyResources(this.label_Type, "label_Type");
			this.label_Type.Name = "label_Type";
			// 
			// label_Name
			// 
			resources.ApplyResources(this.label_Name, "label_Name");
			this.label_Name.Name = "label_Name";
			// 
			// label_DummyType
			// 
			resources.ApplyResources(this.label_DummyType, "label_DummyType");
			this.label_DummyType.Name = "label_DummyType";
			// 
			// checkBox_Enable
			// 
			resources.ApplyResources(this.checkBox_Enable, "checkBox_Enable");
			this.checkBox_Enable.MaximumSize = new System.Drawing.Size(100, 0);
			this.checkBox_Enable.Name = "checkBox_Enable";
			this.checkBox_Enable.UseVisualStyleBackColor = true;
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
			this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.UseVisualStyleBackColor = true;
			this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
			// 
			// button_Help
			// 
			resources.ApplyResources(this.button_Help, "button_Help");
			this.button_Help.Name = "button_Help";
			this.button_Help.UseVisualStyleBackColor = true;
			this.button_Help.Click += new System.EventHandler(this.button_Help_Click);
			// 
			// ELS2100Config
			// 
			this.AcceptButton = this.button_OK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button_Cancel;
			this.Controls.Add(this.button_Help);
			this.Controls.Add(this.button_Cancel);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.tabControl_ELS2100);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "ELS2100Config";
			this.Load += new System.EventHandler(this.ELS2100Config_Load);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ELS2100Config_HelpRequested);
			this.tabControl_ELS2100.ResumeLayout(false);
			this.tabPage_General.ResumeLayout(false);
			this.tabPage_General.PerformLayout();
			this.groupBox_DemoMode.ResumeLayout(false);
			this.groupBox_DemoMode.PerformLayout();
			this.groupBox_SerialCommunication.ResumeLayout(false);
			this.groupBox_SerialCommunication.PerformLayout();
			this.tabPage_Signals.ResumeLayout(false);
			this.groupBox_Channel.ResumeLayout(false);
			this.groupBox_Channel.PerformLayout();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.TabPage tabPage_General;
		private System.Windows.Forms.TabPage tabPage_Signals;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Button button_Cancel;
		private System.Windows.Forms.Button button_Help;
		private System.Windows.Forms.TextBox textBox_DeviceName;
		private System.Windows.Forms.Label label_DeviceName;
		private System.Windows.Forms.GroupBox groupBox_SerialCommunication;
		private System.Windows.Forms.Label label_Handshake;
		private System.Windows.Forms.Label label_1Stop;
		private System.Windows.Forms.Label label_StopBits;
		private System.Windows.Forms.Label label_Parity;
		private System.Windows.Forms.Label label_19200;
		private System.Windows.Forms.Label label_8;
		private System.Windows.Forms.Label label_NoParity;
		private System.Windows.Forms.Label label_DataBits;
		private System.Windows.Forms.Label label_Baudrate;
		private System.Windows.Forms.ComboBox comboBox_Port;
		private System.Windows.Forms.Label label_Port;
		private System.Windows.Forms.GroupBox groupBox_DemoMode;
		private System.Windows.Forms.RadioButton radioButton_DemoModeWrite;
		private System.Windows.Forms.RadioButton radioButton_DemoModeRead;
		private System.Windows.Forms.RadioButton radioButton_DemoModeOff;
		private System.Windows.Forms.Label label_HanshakeOff;
		private System.Windows.Forms.ComboBox comboBox_DemoFileName;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.GroupBox groupBox_Channel;
		private System.Windows.Forms.Label label_DummyType;
		private System.Windows.Forms.CheckBox checkBox_Enable;
		private System.Windows.Forms.Label label_Type;
		private System.Windows.Forms.Label label_Name;
		private System.Windows.Forms.Label label_Enable;
		private System.Windows.Forms.TextBox textBox_ChannelName;

		#endregion
	}
}
