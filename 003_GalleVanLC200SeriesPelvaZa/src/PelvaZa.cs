/*
 * A WinForms dialog that serves as the pump driver's configuration plugin for the host. The host
 * first assigns Configuration; the setter loads the XML, caches its parameter nodes and copies
 * their values into the controls. ShowConfigurationDialog then fills the port list from the host,
 * lays out the form for debug or normal mode and shows it modally. OK writes the control values
 * back into the cached nodes, which belong to the same document the Configuration getter
 * serializes. The limits and solvents nodes depend on the pump type and micro-pump box and are
 * chosen again by UpdateXmlNodes. The setter must run before the dialog or report is used, since
 * both dereference the cached nodes.
 */
using Mivotor.Chromeleon.DDK;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Text;
using Mivotor.Chromeleon.DDK.HelpTopics;

namespace GalleVan.LC200Series.PelvaZa
{
	[DriverID("Mivotor.GalleVan.LC200.Pump")]
	[CustomIcon ("ALDETRAPump.bmp")]

	public class PelvaZa : Form, IConfigurationPlugin
	{
		/// <summary>
		/// The member names are compared as text with the Module parameter and saved back with
		/// ToString, so renaming a member changes the values read from and written to stored
		/// configurations.
		/// </summary>
		public enum	PumpType     {Isocratic=0,Binary=1,Quarternary=2};

		/// <summary>
		/// Pairs a pump type with its localized caption; the combo shows DisplayName, and
		/// buttonOK_Click stores the Type of the selected item.
		/// </summary>
		public class PumpTypeDisplayItem
		{
			string m_NameToDisplay;
			PumpType m_Type;
			public PumpTypeDisplayItem(PumpType type, string name)
			{
				m_NameToDisplay = name;
				m_Type = type;
			}
			public string DisplayName
			{
				get
				{
					return m_NameToDisplay;
				}
			}
			public PumpType Type
			{
				get
				{
					return m_Type;
				}
			}
		}
		/// <summary>
		/// Root element of the document loaded by the Configuration setter; every other node field
		/// points into this same document, so writes through them appear in its OuterXml.
		/// </summary>
		private XmlNode m_ConfigurationNode;
		private XmlNode m_DeviceNameNode;
		private XmlNode m_DemoModeNode;
		private XmlNode m_COMPortNode;
		/// <summary>
		/// Stays null for a configuration without a Module parameter, even after AddModuleAttribute
		/// adds one, so the pump type is then neither saved nor reported in this session.
		/// </summary>
		private XmlNode m_PumpTypeNode;
		private XmlNode m_MicroOptionNode;
		/// <summary>
		/// Chosen by UpdateXmlNodes and null if the configuration lacks the selected element.
		/// </summary>
		private XmlNode m_LimitsNode;
		private XmlNode m_SolventsNode;
		private IConfigSendReceive m_SendReceive;
		private string[] m_PortNames;
		private HelpManager m_HelpManager;
		private List<PumpTypeDisplayItem> m_PumpLocalizedNameLut;
		private FlowPressLimitsCtrl m_LimitsCtrl;
		private PumpConfigSolventsCtrl m_SolventCfgCtrl;
		private TabControl	m_TabControl;
		private TabPage		m_SystemTab;
		private TabPage		m_LimitsTab;
		private TabPage		m_SolventsTab;
		/// <summary>
		/// Keeps its default, Isocratic, when the Module parameter is missing or holds no defined
		/// type name.
		/// </summary>
		private PumpType	m_SelectedPumpType;

		private System.ComponentModel.IContainer components;
		private TextBox textBoxDeviceName;
		private ComboBox comboBoxCOMPort;
		private CheckBox checkBoxDemoMode;
		private Button buttonOK;
		private Button buttonCancel;
		private GroupBox groupBox1;
		private Label label1;
		private Label label2;

		private Label label_HanshakeOff;
		private Label label_Handshake;
		private Label label_1Stop;
		private Label label_StopBits;
		private Label label_Parity;
		private Label label_19200;
		private Label label_8;
		private Label label_NoParity;
		private Label label_DataBits;
		private Label label_Baudrate;
		private Button buttonHelp;
		private ComboBox m_coboType;
		private Panel m_SystemPanel;
		private Panel m_UseableArea;
		private ErrorProvider m_LimitsErrProv;
        private CheckBox checkBoxMicroPump;
		private Label laModel;

		public PelvaZa()
		{
			InitializeComponent();
			m_HelpManager = new HelpManager();
			m_PumpLocalizedNameLut = new List<PumpTypeDisplayItem>
										{
											new PumpTypeDisplayItem(PumpType.Isocratic,GalleVan.LC200Series.PelvaZa.Properties.Resources.Isocratic),
											new PumpTypeDisplayItem(PumpType.Binary,GalleVan.LC200Series.PelvaZa.Properties.Resources.Binary),
											new PumpTypeDisplayItem(PumpType.Quarternary,GalleVan.LC200Series.PelvaZa.Properties.Resources.Quarternary)
										};
			// DisplayMember must match the DisplayName property name exactly, or the combo shows
			// the item objects' ToString output.
			m_coboType.DataSource = m_PumpLocalizedNameLut;
			m_coboType.DisplayMember = "DisplayName";
		}

		#region IConfigurationPlugin Members

		/// <summary>
		/// Serializes the whole root, so edits made through the cached nodes after OK are included.
		/// </summary>
		string IConfigurationPlugin.Configuration
		{
			get 
			{
				// always return ALL configurations (driver AND device)
				return m_ConfigurationNode.OuterXml;
			}
			set
			{
				XmlDocument	configDoc	= new XmlDocument();
				// LoadXml throws on malformed XML; the demo, device name and port parameters below
				// must exist and demo mode must hold True or False, or the lookups and bool.Parse
				// throw.
				configDoc.LoadXml(value);

				m_ConfigurationNode = configDoc.SelectSingleNode("/Configuration");

				// Demo Mode
				m_DemoModeNode = m_ConfigurationNode.SelectSingleNode("Driver/Parameter[@name=\"Demo Mode\"]");
				checkBoxDemoMode.Tag = m_DemoModeNode;
				checkBoxDemoMode.Checked = bool.Parse(m_DemoModeNode.InnerText);

				// Device Name
				m_DeviceNameNode = m_ConfigurationNode.SelectSingleNode("Driver/Device[@name=\"MainDevice\"]/Parameter[@name=\"Device Name\"]");
				textBoxDeviceName.Tag = m_DeviceNameNode;
				textBoxDeviceName.Text = m_DeviceNameNode.InnerText;

				// COM Port
				m_COMPortNode = m_ConfigurationNode.SelectSingleNode("Driver/Communication/Parameter[@name=\"Port\"]");
				comboBoxCOMPort.Tag = m_COMPortNode;
				comboBoxCOMPort.Text = m_COMPortNode.InnerText;

				// Pump Type
				// Attention: This is a configration parameter of the device instead of driver!
				//            this configuration node might not exist at all due to legacy project
				m_PumpTypeNode = m_ConfigurationNode.SelectSingleNode("Driver/Device[@name=\"MainDevice\"]/Parameter[@name=\"Module\"]");
				if (m_PumpTypeNode != null)
				{
					// IsDefined on a string matches member names exactly and case-sensitively, so
					// "Binary" selects Binary while "binary" or "1" leaves the default type in
					// place.
					if (Enum.IsDefined(typeof (PumpType), m_PumpTypeNode.InnerText))
					{
						m_SelectedPumpType = (PumpType)Enum.Parse(typeof (PumpType), m_PumpTypeNode.InnerText);
						m_coboType.SelectedItem = m_PumpLocalizedNameLut.Find( delegate (PumpTypeDisplayItem elem) 
						{
							return (elem.Type == m_SelectedPumpType);
						});
					}
					m_coboType.Text = m_PumpTypeNode.InnerText;
				}
				else
					AddModuleAttribute( configDoc ); // Add the missing attribute now will save a lot of work later

				// Micro pump
				// Attention: This is a configration parameter of the device instead of driver!
				//            this configuration node might not exist at all due to legacy project
				m_MicroOptionNode = m_ConfigurationNode.SelectSingleNode("Driver/Device/IsMicroPump");
                if (m_MicroOptionNode != null)
                {
                    checkBoxMicroPump.Tag = m_MicroOptionNode;
                    // bool.Parse accepts only True or False, ignoring case and surrounding spaces,
                    // and throws on anything else.
                    checkBoxMicroPump.Checked = bool.Parse(m_MicroOptionNode.InnerText);
                }
                else
                {
                    // m_MicroOptionNode stays null here too, so the micro option is neither saved
                    // nor reported in this session. It is added as False, the unchecked box, so
                    // that the next load parses it.
                    AddNode(configDoc, "IsMicroPump", bool.FalseString); // Add the missing node now will save a lot of work later
                }
			}
		}

		/// <summary>
		/// Appends an empty Parameter named Module to the first Driver/Device element found. On the
		/// next load the empty text is not a defined type name, so the type falls back to
		/// Isocratic. If no Device element exists, nothing is added.
		/// </summary>
		void AddModuleAttribute(XmlDocument configDoc) // Add the missing attribute
		{
			XmlNode deviceNode = m_ConfigurationNode.SelectSingleNode("Driver/Device");
			if (deviceNode != null  )
			{
				XmlNode newNode = configDoc.CreateNode(XmlNodeType.Element, "Parameter", string.Empty);

				XmlAttribute attribute = configDoc.CreateAttribute("name");
				attribute.InnerText = "Module";  // Add the name attribute
				newNode.Attributes.Append(attribute);

				attribute = configDoc.CreateAttribute("Description");
				attribute.InnerText = "Specifies the type of the pump";  // Add the Description attribute
				newNode.Attributes.Append(attribute);

				deviceNode.AppendChild(newNode);
			}
		}

		/// <summary>
		/// Appends an element with the given text to the first Driver/Device element, and does
		/// nothing when there is none.
		/// </summary>
		void AddNode(XmlDocument configDoc, string nodeName, string value) // Add the missing node
		{
			XmlNode deviceNode = m_ConfigurationNode.SelectSingleNode("Driver/Device");
			if (deviceNode != null)
			{
				XmlNode newNode = configDoc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
				newNode.InnerText = value;
				deviceNode.AppendChild(newNode);
			}
		}

		/// <summary>
		/// Builds tab-indented lines from the resource format strings. The type and micro-option
		/// lines appear only when a Module node was loaded, a missing micro node is reported as not
		/// installed, and the port is listed only when demo mode is off.
		/// </summary>
		string IConfigurationPlugin.ConfigurationReport
		{
			get 
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("\t" + GalleVan.LC200Series.PelvaZa.Properties.Resources.MSG_REP_DEVICE_NAME_F + "\r\n", m_DeviceNameNode.InnerText);

				//parameters are defined for pump only, do not use type device node
				if (m_PumpTypeNode != null)
					sb.AppendFormat("\t"+GalleVan.LC200Series.PelvaZa.Properties.Resources.MSG_REP_DEVICE_TYPE_F +"\r\n", m_PumpTypeNode.InnerText);

				//parameters are defined for pump only, do not use type device node
				if (m_PumpTypeNode != null)
				{
					if (m_MicroOptionNode != null && bool.Parse(m_MicroOptionNode.InnerText))
						sb.AppendLine("\t"+GalleVan.LC200Series.PelvaZa.Properties.Resources.MSG_REP_MICRO_OPTION_INSTALLED);
					else
						sb.AppendLine("\t"+GalleVan.LC200Series.PelvaZa.Properties.Resources.MSG_REP_MICRO_OPTION_NOTINSTALLED);
				}
				if (bool.Parse(m_DemoModeNode.InnerText))
				{
					sb.AppendLine("\t"+GalleVan.LC200Series.PelvaZa.Properties.Resources.MSG_REP_DEMO_ON);
				}
				else
				{
					sb.AppendFormat("\t"+GalleVan.LC200Series.PelvaZa.Properties.Resources.MSG_REP_COM_PORT_F+"\r\n", m_COMPortNode.InnerText);
					sb.AppendLine("\t"+GalleVan.LC200Series.PelvaZa.Properties.Resources.MSG_REP_DEMO_OFF);
				}

				// make sure the stored xmlnode is valid.
				UpdateXmlNodes();

				// The two child controls exist only after SetupTabPanel, so their sections are
				// reported only when the dialog ran in debug mode.
				if (m_LimitsCtrl != null)
					m_LimitsCtrl.GenerateReport(sb, "\t",m_LimitsNode );

				if (m_SolventCfgCtrl != null)
					m_SolventCfgCtrl.GenerateReport(sb, "\t", m_SolventsNode);
				return sb.ToString();
			}
		}

		bool IConfigurationPlugin.ShowConfigurationDialog(IConfigDriverExchange configDriverExchange)
		{
			// The exchange must also implement IConfigSendReceive, because the port query below
			// dereferences the cast result.
			m_SendReceive = configDriverExchange as IConfigSendReceive;

			///////////////////////////////////////////////////////////////////////////////
			// only part 1: COM Port detection
			string	comPortList = null;
			string	selectedCOMPort = m_COMPortNode.InnerText;
			m_SendReceive.SendReceive("ListComPorts", out comPortList);
			// The host answers with '#'-separated port names; for example, "COM1#COM3" yields two
			// combo items.
			m_PortNames = comPortList.Split('#');
			// find out if the preferred com port is actually available 
			if (m_PortNames!=null)
			{
				int i=0;
				// Stays 0 when the saved port is not listed, so the first port is selected; for
				// example, saved COM5 with list COM1#COM3 selects COM1.
				int iSerIndex=0;
				foreach( string s in m_PortNames)
				{
					comboBoxCOMPort.Items.Add(s);
					if ( s == selectedCOMPort )
						iSerIndex = i;
					i++;
				}
				// assigned without events
				comboBoxCOMPort.SelectedIndex = iSerIndex;
			}

			// Demo mode needs no serial port, matching checkBoxDemoMode_CheckedChanged.
			comboBoxCOMPort.Enabled = ! checkBoxDemoMode.Checked;

			// set m_Limitnode , generate Solventnodes from combosel pump type
			UpdateXmlNodes();
			
			//In non-debug mode, we hide pump type, solvents and limits settings
			if(configDriverExchange.DebugMode)
				SetupTabPanel();
			else
			{
				//hide pump type
				m_coboType.Visible = m_coboType.Enabled = false;
				laModel.Visible = false;
				checkBoxMicroPump.Visible = false;
				// The gap closed by hiding the model row. For example, a group box at Y 80 and
				// laModel at Y 40 give 40, so the group box moves to 40 and the demo checkbox
				// moves up by 40.
				int loc = Math.Abs(groupBox1.Location.Y - laModel.Location.Y);
				groupBox1.Location = laModel.Location;
				checkBoxDemoMode.Location = new System.Drawing.Point(
					checkBoxDemoMode.Location.X,
					checkBoxDemoMode.Location.Y - loc);
			}

			// Blocks until the form closes; only buttonOK_Click sets OK, so Cancel, Escape or
			// closing the window returns false.
			ShowDialog(configDriverExchange.ParentWindow);

			if (DialogResult == DialogResult.Cancel)
			{
				return false;
			}
			return true;
		}

		#endregion

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// Writes straight into the shared document; on Cancel the nodes are left unchanged,
			// but the document still holds any Module or IsMicroPump elements added while loading.
			m_DemoModeNode.InnerText = checkBoxDemoMode.Checked.ToString();
			m_DeviceNameNode.InnerText = textBoxDeviceName.Text;
			m_COMPortNode.InnerText = comboBoxCOMPort.Text;

			//save pump type
			if (m_PumpTypeNode != null)
			{
				if (m_coboType.SelectedItem != null)
					m_PumpTypeNode.InnerText = ((PumpTypeDisplayItem)m_coboType.SelectedItem).Type.ToString();
			}

			//save micro option
			if (m_MicroOptionNode != null)
			{
				m_MicroOptionNode.InnerText = checkBoxMicroPump.Checked.ToString();
			}

			// The child controls save into their own nodes before DialogResult is set and the
			// modal form closes.
			if (m_LimitsCtrl != null)
				m_LimitsCtrl.SaveSettings();

			if (m_SolventCfgCtrl != null)
				m_SolventCfgCtrl.SaveSettings();

			DialogResult = DialogResult.OK;
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void checkBoxDemoMode_CheckedChanged(object sender, EventArgs e)
		{
			comboBoxCOMPort.Enabled = ! checkBoxDemoMode.Checked;
		}

		private void buttonHelp_Click_1(object sender, EventArgs e)
		{
			m_HelpManager.CallHelpSystem(
				Handle,						//Handle of the configuration dialog
				GetCurrentHelpTopic());				//ID of the current active tab
		}

		private void Config_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			//Call to the CallHelpSystem method from here too.
			m_HelpManager.CallHelpSystem(
				Handle,						//Handle of the configuration dialog
				GetCurrentHelpTopic());				//ID of the current active tab
			hlpevent.Handled = true; //HelpEventHandler
		}

		/// <summary>
		/// Returns the same topic whichever tab is active.
		/// </summary>
		TopicId GetCurrentHelpTopic()//return default topic
		{
			return TopicId.PumpDeviceConfigDlg;
		}

		private void PelvaZa_Load( object sender, EventArgs e )
		{
		}

		/// <summary>
		/// First flushes both controls into the nodes they are bound to, so edits made on the
		/// previous tab are kept. Then, for a limits or solvents tab, it binds them again to the
		/// nodes for the current type and micro box and reloads. For example, after switching to
		/// Binary on the system tab, selecting Solvents loads BinarySolvents.
		/// </summary>
		private void m_TabControl_Selected( object sender, TabControlEventArgs e )
		{
			if ( m_LimitsCtrl != null )
				m_LimitsCtrl.SaveSettings();
			if ( m_SolventCfgCtrl != null )
				m_SolventCfgCtrl.SaveSettings();

			if ( m_TabControl.SelectedTab != m_SystemTab )
			{
				UpdateXmlNodes();
				if ( m_LimitsCtrl != null )
				{
					m_LimitsCtrl.LimitsNode = m_LimitsNode;
					m_LimitsCtrl.LoadSettings();
				}
				if ( m_SolventCfgCtrl != null )
				{
					m_SolventCfgCtrl.SolventsNode = m_SolventsNode;
					m_SolventCfgCtrl.LoadSettings();
				}
			}
		}

		//append tab control to m_UseableArea
		private void	SetupTabPanel()
		{
			//in debug mode we need the default panel again
			m_UseableArea.Controls.Remove(m_SystemPanel);

			// create the tab control
			m_TabControl = new TabControl();

			//System setting
			m_SystemTab = new TabPage(GalleVan.LC200Series.PelvaZa.Properties.Resources.TabPageCaptionConnect);
			// Moves the existing system panel, with its controls and values, into the first tab
			// instead of creating new controls.
			m_SystemPanel.Dock = DockStyle.Fill;
			m_SystemTab.Controls.Add(m_SystemPanel);
			m_TabControl.TabPages.Add(m_SystemTab);

			//Limits control
			m_LimitsTab = new TabPage(GalleVan.LC200Series.PelvaZa.Properties.Resources.TabPageCaptionLimits);
			m_LimitsCtrl = new FlowPressLimitsCtrl();
			m_LimitsCtrl.Dock = DockStyle.Fill;
			m_LimitsCtrl.MayChangeFlowUnit = true;
			// Initial binding only. m_TabControl_Selected rebinds to the node for the current pump type
			// when a non-system tab is selected.
			m_LimitsCtrl.LimitsNode = m_ConfigurationNode.SelectSingleNode("Driver/ALDETRALimits");
			m_LimitsCtrl.SetErrorProvider(m_LimitsErrProv);
			m_LimitsTab.Controls.Add(m_LimitsCtrl);
			m_TabControl.TabPages.Add(m_LimitsTab);

			//Solvent control
			m_SolventsTab = new TabPage(GalleVan.LC200Series.PelvaZa.Properties.Resources.TabPageCaptionSolvents );
			m_SolventCfgCtrl = new PumpConfigSolventsCtrl();
			m_SolventCfgCtrl.Dock = DockStyle.Fill;
			m_SolventCfgCtrl.CanChangeNumberOfSolvents = true;
            // Initial binding only. m_TabControl_Selected rebinds to the node for the current pump type
            // when a non-system tab is selected.
            m_SolventCfgCtrl.SolventsNode = m_ConfigurationNode.SelectSingleNode("Driver/QuarternarySolvents");
			m_SolventsTab.Controls.Add(m_SolventCfgCtrl);
	
			m_TabControl.TabPages.Add(m_SolventsTab);

			// append control
			m_TabControl.Dock = DockStyle.Fill;
			m_UseableArea.Controls.Add( m_TabControl );
			m_TabControl.Selected += new TabControlEventHandler(m_TabControl_Selected);
		}

		/// <summary>
		/// All three types share ALDETRALimits while each has its own solvents element. A checked
		/// micro box then replaces the limits node, so Quarternary with micro gives
		/// QuarternarySolvents and ALDETRAMicroLimits. It reads the live checkbox, so unsaved UI
		/// state decides the choice.
		/// </summary>
		private void UpdateXmlNodes()
		{
			switch (m_SelectedPumpType)
			{
				case PumpType.Isocratic:
					m_LimitsNode = m_ConfigurationNode.SelectSingleNode("Driver/ALDETRALimits");
					m_SolventsNode = m_ConfigurationNode.SelectSingleNode("Driver/IsoSolvents");
					break;
				case PumpType.Binary:
					m_LimitsNode = m_ConfigurationNode.SelectSingleNode("Driver/ALDETRALimits");
					m_SolventsNode = m_ConfigurationNode.SelectSingleNode("Driver/BinarySolvents");
					break;
				case PumpType.Quarternary:
					m_LimitsNode = m_ConfigurationNode.SelectSingleNode("Driver/ALDETRALimits");
					m_SolventsNode = m_ConfigurationNode.SelectSingleNode("Driver/QuarternarySolvents");
					break;
			}
			if (checkBoxMicroPump.Checked)
				m_LimitsNode = m_ConfigurationNode.SelectSingleNode("Driver/ALDETRAMicroLimits");   
		}
        


		private void m_coboType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Visible is false while the form is not shown and after the normal-mode layout hides
			// the combo, so those selection changes leave m_SelectedPumpType alone; the
			// Configuration setter assigns it directly.
			if (m_coboType != null && m_coboType.SelectedItem != null && m_coboType.Visible)
			{
				PumpTypeDisplayItem p = (m_coboType.SelectedItem) as PumpTypeDisplayItem;
				if (p != null)
					m_SelectedPumpType = p.Type;
			}
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PelvaZa));
			this.textBoxDeviceName = new System.Windows.Forms.TextBox();
			this.comboBoxCOMPort = new System.Windows.Forms.ComboBox();
			this.checkBoxDemoMode = new System.Windows.Forms.CheckBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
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
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.m_coboType = new System.Windows.Forms.ComboBox();
			this.m_SystemPanel = new System.Windows.Forms.Panel();
            this.checkBoxMicroPump = new System.Windows.Forms.CheckBox();
			this.m_UseableArea = new System.Windows.Forms.Panel();
			this.m_LimitsErrProv = new System.Windows.Forms.ErrorProvider(this.components);
			this.laModel = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.m_SystemPanel.SuspendLayout();
			this.m_UseableArea.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_LimitsErrProv)).BeginInit();
			this.SuspendLayout();
			// 
			// textBoxDeviceName
			// 
			resources.ApplyResources(this.textBoxDeviceName, "textBoxDeviceName");
			this.textBoxDeviceName.Name = "textBoxDeviceName";
			// 
			// comboBoxCOMPort
			// 
			this.comboBoxCOMPort.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxCOMPort, "comboBoxCOMPort");
			this.comboBoxCOMPort.Name = "comboBoxCOMPort";
			// 
			// checkBoxDemoMode
			// 
			resources.ApplyResources(this.checkBoxDemoMode, "checkBoxDemoMode");
			this.checkBoxDemoMode.Name = "checkBoxDemoMode";
			this.checkBoxDemoMode.UseVisualStyleBackColor = true;
			this.checkBoxDemoMode.CheckedChanged += new System.EventHandler(this.checkBoxDemoMode_CheckedChanged);
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label_HanshakeOff);
			this.groupBox1.Controls.Add(this.label_Handshake);
			this.groupBox1.Controls.Add(this.label_1Stop);
			this.groupBox1.Controls.Add(this.label_StopBits);
			this.groupBox1.Controls.Add(this.label_Parity);
			this.groupBox1.Controls.Add(this.label_19200);
			this.groupBox1.Controls.Add(this.label_8);
			this.groupBox1.Controls.Add(this.label_NoParity);
			this.groupBox1.Controls.Add(this.label_DataBits);
			this.groupBox1.Controls.Add(this.label_Baudrate);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.comboBoxCOMPort);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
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
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// buttonHelp
			// 
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.UseVisualStyleBackColor = true;
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click_1);
			// 
			// m_coboType
			// 
			this.m_coboType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_coboType.FormattingEnabled = true;
			resources.ApplyResources(this.m_coboType, "m_coboType");
			this.m_coboType.Name = "m_coboType";
			this.m_coboType.SelectedIndexChanged += new System.EventHandler(this.m_coboType_SelectedIndexChanged);
			// 
			// m_SystemPanel
			// 
			this.m_SystemPanel.Controls.Add(this.checkBoxMicroPump);
			this.m_SystemPanel.Controls.Add(this.m_coboType);
			this.m_SystemPanel.Controls.Add(this.laModel);
			this.m_SystemPanel.Controls.Add(this.label2);
			this.m_SystemPanel.Controls.Add(this.groupBox1);
			this.m_SystemPanel.Controls.Add(this.checkBoxDemoMode);
			this.m_SystemPanel.Controls.Add(this.textBoxDeviceName);
			resources.ApplyResources(this.m_SystemPanel, "m_SystemPanel");
			this.m_SystemPanel.Name = "m_SystemPanel";
			// 
			// checkBoxMicroPump
			// 
			resources.ApplyResources(this.checkBoxMicroPump, "checkBoxMicroPump");
			this.checkBoxMicroPump.Name = "checkBoxMicroPump";
			this.checkBoxMicroPump.UseVisualStyleBackColor = true;
			// 
			// m_UseableArea
			// 
			resources.ApplyResources(this.m_UseableArea, "m_UseableArea");
			this.m_UseableArea.Controls.Add(this.m_SystemPanel);
			this.m_UseableArea.Name = "m_UseableArea";
			// 
			// m_LimitsErrProv
			// 
			this.m_LimitsErrProv.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.m_LimitsErrProv.ContainerControl = this;
			// 
			// laModel
			// 
			resources.ApplyResources(this.laModel, "laModel");
			this.laModel.Name = "laModel";
			// 
			// PelvaZa
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.m_UseableArea);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "PelvaZa";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.PelvaZa_Load);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.Config_HelpRequested);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.m_SystemPanel.ResumeLayout(false);
			this.m_SystemPanel.PerformLayout();
			this.m_UseableArea.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_LimitsErrProv)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
