/*
 * Shows a modal settings dialog for a UV detector driver and keeps its values in an XML
 * configuration document supplied by the host. The Configuration setter parses that XML and caches
 * one node per parameter, and the Configuration getter, ConfigurationReport,
 * ShowConfigurationDialog and the OK handler all work through those cached nodes. So the setter
 * must run first. ShowConfigurationDialog asks the host for '#'-separated lists of ports, demo
 * files and wavelength ranges, fills the combo boxes and shows the form. On OK the control values
 * are written back into the nodes, so a later Configuration get returns the edited XML, while
 * Cancel leaves the nodes unchanged.
 */
namespace GalleVan.LC200Series.TalraTra
{
	using System;
    using System.Xml;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Text;
    using System.Text.RegularExpressions;

    using Mivotor.Chromeleon.DDK;
    using Mivotor.Chromeleon.DDK.HelpTopics;    
    using GalleVan.LC200Series.TalraTra.Properties;
         
    [DriverID("Mivotor.GalleVan.LC200.UV")]
    [CustomIcon("DRAMETO.bmp")]
    public class TalraTra : System.Windows.Forms.Form, Mivotor.Chromeleon.DDK.IConfigurationPlugin
    {
        /// <summary>
        /// Builds the designer controls first, then the help manager that the two help handlers
        /// use.
        /// </summary>
        public TalraTra()
        {
            InitializeComponent();

            m_HelpManager = new HelpManager();
        }

        #region IConfigurationPlugin Members

        /// <summary>
        /// The getter serializes the /Configuration node, which includes any edits that
        /// buttonOK_Click wrote into the cached child nodes.
        /// </summary>
        string IConfigurationPlugin.Configuration
        {
            get
            {
                return m_ConfigurationNode.OuterXml;
            }
            set
            {
                XmlDocument document = new XmlDocument();
                // Each XPath below has to match a node in the supplied XML, because every result
                // is read through InnerText at once and again when the dialog or report runs.
                document.LoadXml(value);
                m_ConfigurationNode = document.SelectSingleNode("/Configuration");

                m_DeviceNameNode = m_ConfigurationNode.SelectSingleNode("Driver/Device[@name=\"MainDevice\"]/Parameter[@name=\"Device Name\"]");
                textBoxDeviceName.Tag = m_DeviceNameNode;
                textBoxDeviceName.Text = m_DeviceNameNode.InnerText;
				// Stores the loaded name as the last accepted value, so
				// textBoxDeviceName_Validating skips the check while the text is unchanged.
				m_UVDeviceName = m_DeviceNameNode.InnerText;

                m_COMPortNode = m_ConfigurationNode.SelectSingleNode("Driver/Communication/Parameter[@name=\"Port\"]");
                comboBoxCOMPort.Tag = m_COMPortNode;
                comboBoxCOMPort.Text = m_COMPortNode.InnerText;

                m_DemoModeNode = m_ConfigurationNode.SelectSingleNode("Driver/Parameter[@name=\"Demo Mode\"]");

                radioButtonOff.Tag = m_DemoModeNode;
                // Demo mode is stored as "0" (off), "1" (read) or "2" (write). Any other text
                // leaves all three buttons unchecked, and a later OK then stores "0" because
                // neither read nor write is checked.
                radioButtonOff.Checked = (String.Compare(m_DemoModeNode.InnerText, "0") == 0);
                radioButtonRead.Tag = m_DemoModeNode;
                radioButtonRead.Checked = (String.Compare(m_DemoModeNode.InnerText, "1") == 0);
                radioButtonWrite.Tag = m_DemoModeNode;
                radioButtonWrite.Checked = (String.Compare(m_DemoModeNode.InnerText, "2") == 0);
                
                m_DemoFileNameNode = m_ConfigurationNode.SelectSingleNode("Driver/Parameter[@name=\"Demo Filename\"]");
                comboBoxDemoFileName.Tag = m_DemoFileNameNode;
                comboBoxDemoFileName.Text = m_DemoFileNameNode.InnerText;

                m_ChannelNameNode = m_ConfigurationNode.SelectSingleNode("Driver/Channels/Channel[@name=\"UV_VIS\"]/Parameter[@name=\"Device Name\"]");
                textBoxChannel.Tag = m_ChannelNameNode;
                textBoxChannel.Text = m_ChannelNameNode.InnerText;
				m_UVChannelName = m_ChannelNameNode.InnerText;

                m_SamplesNode = m_ConfigurationNode.SelectSingleNode("Driver/Channels/Channel[@name=\"UV_VIS\"]/Parameter[@name=\"Samples Per Buffer\"]");
                textBoxSamples.Tag = m_SamplesNode;
                textBoxSamples.Text = m_SamplesNode.InnerText;
                
                m_WavelengthNode = m_ConfigurationNode.SelectSingleNode("Driver/Channels/Channel[@name=\"UV_VIS\"]/Parameter[@name=\"Wavelength Range\"]");
                comboBoxWavelengthRange.Tag = m_WavelengthNode;
                comboBoxWavelengthRange.Text = m_WavelengthNode.InnerText;

                m_UsedNode = m_ConfigurationNode.SelectSingleNode("Driver/Channels/Channel[@name=\"UV_VIS\"]/Parameter[@name=\"Used\"]");
                checkBoxEnable.Tag = m_UsedNode;
                // bool.Parse accepts "True" or "False" in any case and throws on other text;
                // buttonOK_Click writes Checked.ToString(), which reads back the same way.
                checkBoxEnable.Checked = bool.Parse(m_UsedNode.InnerText);
            }
        }

        string IConfigurationPlugin.ConfigurationReport
        {
            get
            {
                // int.Parse throws on non-numeric text. A number other than 1 or 2 falls into the
                // default branch and is reported like demo mode off.
                int demoMode = int.Parse(m_DemoModeNode.InnerText);
                
                StringBuilder builder = new StringBuilder();
                // Report lines get one tab of indent, and lines about the channel get two, under
                // the channel-type heading.
                builder.AppendFormat("	" + Resources.MSG_REP_DEVICE_NAME_F + "\r\n", m_DeviceNameNode.InnerText);

                switch (demoMode)
                {
                    case 1: // Demo mode read
                        builder.AppendLine("	" + Resources.MSG_REP_DEMO_READ);
                        builder.AppendFormat("	" + Resources.MSG_REP_DEMO_FILE_NAME + "\r\n", m_DemoFileNameNode.InnerText);
                        break;
                    case 2: // Demo mode write
                        builder.AppendLine("	" + Resources.MSG_REP_DEMO_WRITE);
                        builder.AppendFormat("	" + Resources.MSG_REP_DEMO_FILE_NAME + "\r\n", m_DemoFileNameNode.InnerText);
                        break;
                    // Only this branch reports the COM port; in the read and write demo modes the
                    // demo file name is shown instead.
                    case 0: // Demo mode off
                    default:
                        builder.AppendFormat("	" + Resources.MSG_REP_COM_PORT_F + "\r\n", m_COMPortNode.InnerText);
                        builder.AppendLine("	" + Resources.MSG_REP_DEMO_OFF);
                        break;
                }
                
                builder.AppendLine("	" + Resources.MSG_REP_CHANNEL_TYPE);

                if (bool.Parse(m_UsedNode.InnerText))
                {
                    builder.AppendFormat("		" + Resources.MSG_REP_CHANNEL_NAME + "\r\n", m_ChannelNameNode.InnerText);
                    builder.AppendFormat("		" + Resources.MSG_REP_WAVELENGTH_RANGE + "\r\n", m_WavelengthNode.InnerText);
                }
                else
                {
                    builder.AppendLine("		" + Resources.MSG_REP_CHANNEL_NOT_USED);
                }

                return builder.ToString();
			}
		}

        bool IConfigurationPlugin.ShowConfigurationDialog(IConfigDriverExchange configDriverExchange)
        {
            // The exchange object has to implement IConfigSendReceive, because the as-cast result
            // is used without a null check.
            m_SendReceive = configDriverExchange as IConfigSendReceive;

            string replyData = null;
            string portName = m_COMPortNode.InnerText;
            // The reply is split on '#'. For example, "COM1#COM2#COM3" adds three items, and a
            // stored port of "COM2" selects index 1. A stored value that is not in the list leaves
            // index 0 selected, and an empty reply adds one empty item.
            m_SendReceive.SendReceive("ListComPorts", out replyData);
            m_PortNames = replyData.Split('#');

            if (m_PortNames != null)
            {
                int select = 0;
                int i = 0;

                foreach (string name in m_PortNames)
                {
                    comboBoxCOMPort.Items.Add(name);
                    if (name == portName)
                    {
                        select = i;
                    }
                    ++i;
                }
                comboBoxCOMPort.SelectedIndex = select;
            }

            // Sets the same enable rules as radioButtonDemoMode_CheckedChanged: the port is locked
            // in read mode and the file name is locked when demo mode is off.
            comboBoxCOMPort.Enabled = !radioButtonRead.Checked;

            replyData = null;
            string demoFileName = m_DemoFileNameNode.InnerText;
            m_SendReceive.SendReceive("ListDemoFileNames", out replyData);
            m_DemoFileNames = replyData.Split('#');

            if (m_DemoFileNames != null)
            {
                int select = 0;
                int i = 0;

                foreach (string name in m_DemoFileNames)
                {
                    comboBoxDemoFileName.Items.Add(name);
                    if (name == demoFileName)
                    {
                        select = i;
                    }
                    ++i;
                }
                comboBoxDemoFileName.SelectedIndex = select;
            }

            comboBoxDemoFileName.Enabled = !radioButtonOff.Checked;

            replyData = null;
            string wavelengthRange = m_WavelengthNode.InnerText;
            m_SendReceive.SendReceive("ListWavelengthRanges", out replyData);
            m_WavelengthRanges = replyData.Split('#');
            
            if (m_WavelengthRanges != null)
            {
                int select = 0;
                int i = 0;

                foreach (string range in m_WavelengthRanges)
                {
                    comboBoxWavelengthRange.Items.Add(range);
                    if (range == wavelengthRange)
                    {
                        select = i;
                    }
                    ++i;
                }
                comboBoxWavelengthRange.SelectedIndex = select;
            }

            // Blocks until DialogResult is set to something other than None. A DialogResult of
            // None from buttonOK_Click keeps the form open.
            ShowDialog(configDriverExchange.ParentWindow);

            // Closing through the window's close box also gives Cancel, so only the OK path
            // returns true.
            if (this.DialogResult == DialogResult.Cancel)
            {
                return false;
            }
            
            return true;
        }

		/// <summary>
		/// The OK button has no DialogResult of its own, so the form stays open until this handler
		/// assigns one.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
            // In write mode the name "Demo" is refused in any case, so "demo" fails while "Demo1"
            // passes. Setting None keeps the dialog open, and the Communication tab is shown where
            // the field lives.
            if (radioButtonWrite.Checked &&
                String.Compare(comboBoxDemoFileName.Text, "Demo", true) == 0)
            {
                MessageBox.Show(
                    Resources.InvalidDemoFileName
                    , Resources.Error
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Error
                );

                this.DialogResult = DialogResult.None;
                tabControlConfigPages.SelectedTab = tabPageCommunication;
                tabPageCommunication.Focus();
                return;
            }

            // Maps the radio buttons back to the same "0"/"1"/"2" codes that the Configuration
            // setter reads.
            if (radioButtonRead.Checked)
            {
                m_DemoModeNode.InnerText = "1";
            }
            else if (radioButtonWrite.Checked)
            {
                m_DemoModeNode.InnerText = "2";
            }
            else
            {
                m_DemoModeNode.InnerText = "0";
            }

            // Writes into the cached nodes of the loaded document. This only happens on a valid
            // OK, so Cancel leaves the configuration as it was.
            m_DeviceNameNode.InnerText = textBoxDeviceName.Text;
            m_COMPortNode.InnerText = comboBoxCOMPort.Text;
            m_DemoFileNameNode.InnerText = comboBoxDemoFileName.Text;
            
            m_ChannelNameNode.InnerText = textBoxChannel.Text;
            m_SamplesNode.InnerText = textBoxSamples.Text;
            m_WavelengthNode.InnerText = comboBoxWavelengthRange.Text;
            // Stores "True" or "False", which bool.Parse reads back in the setter and in the
            // report.
            m_UsedNode.InnerText = checkBoxEnable.Checked.ToString();

            this.DialogResult = DialogResult.OK;
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			// The designer also gives this button DialogResult.Cancel, so this assignment sets the
			// same value.
			this.DialogResult = DialogResult.Cancel;
		}
		#endregion
				
	
		/// <summary>
		/// Shared by all three demo-mode radio buttons. Write mode uses DropDown so a new file name
		/// can be typed, and the other modes use DropDownList so only a listed name can be chosen.
		/// </summary>
		private void radioButtonDemoMode_CheckedChanged(object sender, System.EventArgs e)
		{
			comboBoxCOMPort.Enabled = !radioButtonRead.Checked;
			comboBoxDemoFileName.Enabled = !radioButtonOff.Checked;
			comboBoxDemoFileName.DropDownStyle = radioButtonWrite.Checked ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
		}

		private void buttonHelp_Click_1(object sender, EventArgs e)
		{
			m_HelpManager.CallHelpSystem(this.Handle, this.GetCurrentHelpTopic());
		}

		/// <summary>
		/// Marking the event handled stops the help request from being passed on to parent
		/// controls.
		/// </summary>
		private void Config_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			m_HelpManager.CallHelpSystem(this.Handle, this.GetCurrentHelpTopic());
			hlpevent.Handled = true;
		}

		/// <summary>
		/// Chooses the help topic from the selected tab's Name; an unknown name falls back to the
		/// system settings topic.
		/// </summary>
		private TopicId GetCurrentHelpTopic()
		{
			switch (this.tabControlConfigPages.SelectedTab.Name)
			{
				case "tabPageCommunication":
					return TopicId.ConfigSystemSettings;
				case "tabPageSignals":
					return TopicId.ConfigSignals;
				default:
					return TopicId.ConfigSystemSettings;
			}
		}

		/// <summary>
		/// Checks only text that differs from the last accepted name. Setting e.Cancel keeps focus
		/// in the box until the name is valid.
		/// </summary>
		private void textBoxDeviceName_Validating(object sender, CancelEventArgs e)
		{
			string errorString;
			TextBox textBox = sender as TextBox;
			
			if (!m_UVDeviceName.Equals(textBox.Text))
			{
				if (!ValidateDeviceName(textBox.Text, out errorString))
				{
					m_ErrorProvider.SetError(textBoxDeviceName, errorString);
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Runs only after validation passes: records the accepted name and clears the error icon.
		/// </summary>
		private void textBoxDeviceName_Validated(object sender, EventArgs e)
		{
			TextBox textBox = sender as TextBox;
			m_UVDeviceName = textBox.Text;
			m_ErrorProvider.SetError(textBoxDeviceName, "");
		}

		/// <summary>
		/// Applies the same naming rule to the channel name, compared against the last accepted
		/// channel name.
		/// </summary>
		private void textBoxChannel_Validating(object sender, CancelEventArgs e)
		{
			string errorString;
			TextBox textBox = sender as TextBox;
			
			if (!m_UVChannelName.Equals(textBox.Text))
			{
				if (!ValidateDeviceName(textBox.Text, out errorString))
				{
					m_ErrorProvider.SetError(textBoxChannel, errorString);
					e.Cancel = true;
				}
			}
		}

		private void textBoxChannel_Validated(object sender, EventArgs e)
		{
			TextBox textBox = sender as TextBox;
			m_UVChannelName = textBox.Text;
			m_ErrorProvider.SetError(textBoxChannel, "");
		}

		/// <summary>
		/// Returns false with a resource message for the first rule that fails: empty, bad
		/// characters, then length. For example "UV_1" passes, "1UV" fails for the leading digit,
		/// "UV-1" fails for the hyphen, and a 25-character valid name fails for length.
		/// </summary>
		private bool ValidateDeviceName(string deviceName, out string errorString)
		{
			errorString = string.Empty;

			// Device name is _not_ allowed to be empty.
			if (deviceName.Length == 0)
			{
				errorString = Resources.DeviceNameEmpty;
				return false;
			}

			// Device name is _not_ allowed to start with numbers or contain invalid characters
			Regex regex1 = new Regex(@"^\d|[^a-zA-Z0-9_%]");
			// The pattern matches a leading digit or any character other than a letter, digit, '_'
			// or '%'. Since this check comes first, an over-long name that also holds a bad
			// character is reported as invalid rather than too long.
			Match match = regex1.Match(deviceName);
			if (match.Success)
			{
				errorString = Resources.DeviceNameInvalid;
				return false;
			}
			// Maximum name length is 24 characters
			else if (deviceName.Length > 24)
			{
				errorString = Resources.DeviceNameTooLong;
				return false;
			}

			return true;
		}

		#region member veriables
		/// <summary>
		/// These nodes point into the document parsed by the Configuration setter and stay null
		/// until it runs.
		/// </summary>
		XmlNode m_ConfigurationNode;

		XmlNode m_DeviceNameNode;
        XmlNode m_DemoModeNode;
		XmlNode m_COMPortNode;
        XmlNode m_DemoFileNameNode;
        XmlNode m_ChannelNameNode;
        XmlNode m_SamplesNode;
        XmlNode m_WavelengthNode;
        XmlNode m_UsedNode;

        /// <summary>
        /// Taken from the exchange object that the host passes to ShowConfigurationDialog, and used
        /// there to request the three lists.
        /// </summary>
        IConfigSendReceive m_SendReceive;
        
		string[] m_PortNames;

		string[] m_DemoFileNames;

		string[] m_WavelengthRanges;

		HelpManager m_HelpManager;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ErrorProvider m_ErrorProvider;
		private System.Windows.Forms.TabControl tabControlConfigPages;
		private System.Windows.Forms.TabPage tabPageCommunication;
		private System.Windows.Forms.Label labelDeviceName;
		private System.Windows.Forms.GroupBox groupBoxSerialCommunication;
		private System.Windows.Forms.Label labelStop1;
		private System.Windows.Forms.Label labelStopBits;
		private System.Windows.Forms.Label labelParity;
		private System.Windows.Forms.Label label9600;
		private System.Windows.Forms.Label label8DataBits;
		private System.Windows.Forms.Label labelNoParity;
		private System.Windows.Forms.Label labelDataBits;
		private System.Windows.Forms.Label labelBaudrate;
		private System.Windows.Forms.Label labelPort;
		private System.Windows.Forms.ComboBox comboBoxCOMPort;
		private System.Windows.Forms.TextBox textBoxDeviceName;
		private System.Windows.Forms.TabPage tabPageSignals;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Label labelSamples;
		private System.Windows.Forms.TextBox textBoxSamples;
		private System.Windows.Forms.Label labelChannel;
		private System.Windows.Forms.TextBox textBoxChannel;
		private System.Windows.Forms.GroupBox groupBoxDemoMode;
		private System.Windows.Forms.Label labelDemoFileName;
		private System.Windows.Forms.ComboBox comboBoxDemoFileName;
		private System.Windows.Forms.RadioButton radioButtonWrite;
		private System.Windows.Forms.RadioButton radioButtonRead;
		private System.Windows.Forms.RadioButton radioButtonOff;
		private System.Windows.Forms.ComboBox comboBoxWavelengthRange;
		private System.Windows.Forms.Label labelWavelengthRange;
		private System.Windows.Forms.CheckBox checkBoxEnable;

		/// <summary>
		/// Last accepted device and channel names; they start empty and are set from the XML and by
		/// the Validated handlers.
		/// </summary>
		string m_UVDeviceName = string.Empty;
		string m_UVChannelName = string.Empty;
		#endregion
		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer container and the components it owns, such as the error
			// provider, only on explicit disposal.
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Wires all three radio buttons to one handler and hooks the two text boxes' validation
		/// events. OK is made the accept button and Cancel the cancel button, so Enter and Escape
		/// trigger them.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TalraTra));
			this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.tabControlConfigPages = new System.Windows.Forms.TabControl();
			this.tabPageCommunication = new System.Windows.Forms.TabPage();
			this.groupBoxSerialCommunication = new System.Windows.Forms.GroupBox();
			this.labelPort = new System.Windows.Forms.Label();
			this.comboBoxCOMPort = new System.Windows.Forms.ComboBox();
			this.labelBaudrate = new System.Windows.Forms.Label();
			this.label9600 = new System.Windows.Forms.Label();
			this.labelDataBits = new System.Windows.Forms.Label();
			this.label8DataBits = new System.Windows.Forms.Label();
			this.labelParity = new System.Windows.Forms.Label();
			this.labelNoParity = new System.Windows.Forms.Label();
			this.labelStopBits = new System.Windows.Forms.Label();
			this.labelStop1 = new System.Windows.Forms.Label();
			this.groupBoxDemoMode = new System.Windows.Forms.GroupBox();
			this.radioButtonOff = new System.Windows.Forms.RadioButton();
			this.radioButtonRead = new System.Windows.Forms.RadioButton();
			this.radioButtonWrite = new System.Windows.Forms.RadioButton();
			this.labelDemoFileName = new System.Windows.Forms.Label();
			this.comboBoxDemoFileName = new System.Windows.Forms.ComboBox();
			this.labelDeviceName = new System.Windows.Forms.Label();
			this.textBoxDeviceName = new System.Windows.Forms.TextBox();
			this.tabPageSignals = new System.Windows.Forms.TabPage();
			this.checkBoxEnable = new System.Windows.Forms.CheckBox();
			this.labelChannel = new System.Windows.Forms.Label();
			this.textBoxChannel = new System.Windows.Forms.TextBox();
			this.labelWavelengthRange = new System.Windows.Forms.Label();
			this.comboBoxWavelengthRange = new System.Windows.Forms.ComboBox();
			this.labelSamples = new System.Windows.Forms.Label();
			this.textBoxSamples = new System.Windows.Forms.TextBox();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
			this.tabControlConfigPages.SuspendLayout();
			this.tabPageCommunication.SuspendLayout();
			this.groupBoxSerialCommunication.SuspendLayout();
			this.groupBoxDemoMode.SuspendLayout();
			this.tabPageSignals.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_ErrorProvider
			// 
			this.m_ErrorProvider.ContainerControl = this;
			// 
			// tabControlConfigPages
			// 
			this.tabControlConfigPages.Controls.Add(this.tabPageCommunication);
			this.tabControlConfigPages.Controls.Add(this.tabPageSignals);
			resources.ApplyResources(this.tabControlConfigPages, "tabControlConfigPages");
			this.tabControlConfigPages.Name = "tabControlConfigPages";
			this.tabControlConfigPages.SelectedIndex = 0;
			// 
			// tabPageCommunication
			// 
			this.tabPageCommunication.Controls.Add(this.groupBoxSerialCommunication);
			this.tabPageCommunication.Controls.Add(this.groupBoxDemoMode);
			this.tabPageCommunication.Controls.Add(this.labelDeviceName);
			this.tabPageCommunication.Controls.Add(this.textBoxDeviceName);
			resources.ApplyResources(this.tabPageCommunication, "tabPageCommunication");
			this.tabPageCommunication.Name = "tabPageCommunication";
			this.tabPageCommunication.UseVisualStyleBackColor = true;
			// 
			// groupBoxSerialCommunication
			// 
			this.groupBoxSerialCommunication.Controls.Add(this.labelPort);
			this.groupBoxSerialCommunication.Controls.Add(this.comboBoxCOMPort);
			this.groupBoxSerialCommunication.Controls.Add(this.labelBaudrate);
			this.groupBoxSerialCommunication.Controls.Add(this.label9600);
			this.groupBoxSerialCommunication.Controls.Add(this.labelDataBits);
			this.groupBoxSerialCommunication.Controls.Add(this.label8DataBits);
			this.groupBoxSerialCommunication.Controls.Add(this.labelParity);
			this.groupBoxSerialCommunication.Controls.Add(this.labelNoParity);
			this.groupBoxSerialCommunication.Controls.Add(this.labelStopBits);
			this.groupBoxSerialCommunication.Controls.Add(this.labelStop1);
			resources.ApplyResources(this.groupBoxSerialCommunication, "groupBoxSerialCommunication");
			this.groupBoxSerialCommunication.Name = "groupBoxSerialCommunication";
			this.groupBoxSerialCommunication.TabStop = false;
			// 
			// labelPort
			// 
			resources.ApplyResources(this.labelPort, "labelPort");
			this.labelPort.Name = "labelPort";
			// 
			// comboBoxCOMPort
			// 
			this.comboBoxCOMPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxCOMPort.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxCOMPort, "comboBoxCOMPort");
			this.comboBoxCOMPort.Name = "comboBoxCOMPort";
			// 
			// labelBaudrate
			// 
			resources.ApplyResources(this.labelBaudrate, "labelBaudrate");
			this.labelBaudrate.Name = "labelBaudrate";
			// 
			// label9600
			// 
			resources.ApplyResources(this.label9600, "label9600");
			this.label9600.Name = "label9600";
			// 
			// labelDataBits
			// 
			resources.ApplyResources(this.labelDataBits, "labelDataBits");
			this.labelDataBits.Name = "labelDataBits";
			// 
			// label8DataBits
			// 
			resources.ApplyResources(this.label8DataBits, "label8DataBits");
			this.label8DataBits.Name = "label8DataBits";
			// 
			// labelParity
			// 
			resources.ApplyResources(this.labelParity, "labelParity");
			this.labelParity.Name = "labelParity";
			// 
			// labelNoParity
			// 
			resources.ApplyResources(this.labelNoParity, "labelNoParity");
			this.labelNoParity.Name = "labelNoParity";
			// 
			// labelStopBits
			// 
			resources.ApplyResources(this.labelStopBits, "labelStopBits");
			this.labelStopBits.Name = "labelStopBits";
			// 
			// labelStop1
			// 
			resources.ApplyResources(this.labelStop1, "labelStop1");
			this.labelStop1.Name = "labelStop1";
			// 
			// groupBoxDemoMode
			// 
			this.groupBoxDemoMode.Controls.Add(this.radioButtonOff);
			this.groupBoxDemoMode.Controls.Add(this.radioButtonRead);
			this.groupBoxDemoMode.Controls.Add(this.radioButtonWrite);
			this.groupBoxDemoMode.Controls.Add(this.labelDemoFileName);
			this.groupBoxDemoMode.Controls.Add(this.comboBoxDemoFileName);
			resources.ApplyResources(this.groupBoxDemoMode, "groupBoxDemoMode");
			this.groupBoxDemoMode.Name = "groupBoxDemoMode";
			this.groupBoxDemoMode.TabStop = false;
			// 
			// radioButtonOff
			// 
			resources.ApplyResources(this.radioButtonOff, "radioButtonOff");
			this.radioButtonOff.Name = "radioButtonOff";
			this.radioButtonOff.TabStop = true;
			this.radioButtonOff.UseVisualStyleBackColor = true;
			this.radioButtonOff.CheckedChanged += new System.EventHandler(this.radioButtonDemoMode_CheckedChanged);
			// 
			// radioButtonRead
			// 
			resources.ApplyResources(this.radioButtonRead, "radioButtonRead");
			this.radioButtonRead.Name = "radioButtonRead";
			this.radioButtonRead.TabStop = true;
			this.radioButtonRead.UseVisualStyleBackColor = true;
			this.radioButtonRead.CheckedChanged += new System.EventHandler(this.radioButtonDemoMode_CheckedChanged);
			// 
			// radioButtonWrite
			// 
			resources.ApplyResources(this.radioButtonWrite, "radioButtonWrite");
			this.radioButtonWrite.Name = "radioButtonWrite";
			this.radioButtonWrite.TabStop = true;
			this.radioButtonWrite.UseVisualStyleBackColor = true;
			this.radioButtonWrite.CheckedChanged += new System.EventHandler(this.radioButtonDemoMode_CheckedChanged);
			// 
			// labelDemoFileName
			// 
			resources.ApplyResources(this.labelDemoFileName, "labelDemoFileName");
			this.labelDemoFileName.Name = "labelDemoFileName";
			// 
			// comboBoxDemoFileName
			// 
			this.comboBoxDemoFileName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDemoFileName.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxDemoFileName, "comboBoxDemoFileName");
			this.comboBoxDemoFileName.Name = "comboBoxDemoFileName";
			// 
			// labelDeviceName
			// 
			resources.ApplyResources(this.labelDeviceName, "labelDeviceName");
			this.labelDeviceName.Name = "labelDeviceName";
			// 
			// textBoxDeviceName
			// 
			resources.ApplyResources(this.textBoxDeviceName, "textBoxDeviceName");
			this.textBoxDeviceName.Name = "textBoxDeviceName";
			this.textBoxDeviceName.Validated += new System.EventHandler(this.textBoxDeviceName_Validated);
			this.textBoxDeviceName.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxDeviceName_Validating);
			// 
			// tabPageSignals
			// 
			this.tabPageSignals.Controls.Add(this.checkBoxEnable);
			this.tabPageSignals.Controls.Add(this.labelChannel);
			this.tabPageSignals.Controls.Add(this.textBoxChannel);
			this.tabPageSignals.Controls.Add(this.labelWavelengthRange);
			this.tabPageSignals.Controls.Add(this.comboBoxWavelengthRange);
			this.tabPageSignals.Controls.Add(this.labelSamples);
			this.tabPageSignals.Controls.Add(this.textBoxSamples);
			resources.ApplyResources(this.tabPageSignals, "tabPageSignals");
			this.tabPageSignals.Name = "tabPageSignals";
			this.tabPageSignals.UseVisualStyleBackColor = true;
			// 
			// checkBoxEnable
			// 
			resources.ApplyResources(this.checkBoxEnable, "checkBoxEnable");
			this.checkBoxEnable.Checked = true;
			this.checkBoxEnable.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxEnable.Name = "checkBoxEnable";
			this.checkBoxEnable.UseVisualStyleBackColor = true;
			// 
			// labelChannel
			// 
			resources.ApplyResources(this.labelChannel, "labelChannel");
			this.labelChannel.Name = "labelChannel";
			// 
			// textBoxChannel
			// 
			resources.ApplyResources(this.textBoxChannel, "textBoxChannel");
			this.textBoxChannel.Name = "textBoxChannel";
			this.textBoxChannel.Validated += new System.EventHandler(this.textBoxChannel_Validated);
			this.textBoxChannel.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxChannel_Validating);
			// 
			// labelWavelengthRange
			// 
			resources.ApplyResources(this.labelWavelengthRange, "labelWavelengthRange");
			this.labelWavelengthRange.Name = "labelWavelengthRange";
			// 
			// comboBoxWavelengthRange
			// 
			this.comboBoxWavelengthRange.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxWavelengthRange.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxWavelengthRange, "comboBoxWavelengthRange");
			this.comboBoxWavelengthRange.Name = "comboBoxWavelengthRange";
			// 
			// labelSamples
			// 
			resources.ApplyResources(this.labelSamples, "labelSamples");
			this.labelSamples.Name = "labelSamples";
			// 
			// textBoxSamples
			// 
			resources.ApplyResources(this.textBoxSamples, "textBoxSamples");
			this.textBoxSamples.Name = "textBoxSamples";
			// 
			// buttonHelp
			// 
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.UseVisualStyleBackColor = true;
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click_1);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// TalraTra
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.tabControlConfigPages);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonHelp);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "TalraTra";
			this.ShowInTaskbar = false;
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.Config_HelpRequested);
			((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
			this.tabControlConfigPages.ResumeLayout(false);
			this.tabPageCommunication.ResumeLayout(false);
			this.tabPageCommunication.PerformLayout();
			this.groupBoxSerialCommunication.ResumeLayout(false);
			this.groupBoxSerialCommunication.PerformLayout();
			this.groupBoxDemoMode.ResumeLayout(false);
			this.groupBoxDemoMode.PerformLayout();
			this.tabPageSignals.ResumeLayout(false);
			this.tabPageSignals.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
