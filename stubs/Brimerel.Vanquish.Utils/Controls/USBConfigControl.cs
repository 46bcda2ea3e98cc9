// Stand-in for the Vanquish framework's USBConfigControl: the module's address in a configuration dialog, typed or
// found by browsing through the driver (BrowseForHardware begin, poll, end).
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Chromeleon.DDK;

namespace Brimerel.Vanquish.Utils.Controls
{
    public class USBConfigControl : UserControl
    {
        private readonly TextBox textBoxAddress = new TextBox { Name = "textBoxAddress", Location = new Point(3, 3), Width = 220 };
        private readonly Button buttonBrowse = new Button { Name = "buttonBrowse", Text = "Browse...", Location = new Point(230, 1), Width = 80 };
        private XmlNode m_AddressNode;
        private IConfigSendReceive m_SendReceive;
        private bool m_VirtualMode;

        public event DialogStateUpdate OnDialogStateUpdated;
        public event BrowseHardwareNewSelection OnBrowseHardwareUpdate;

        public USBConfigControl()
        {
            Size = new Size(320, 28);
            Controls.Add(textBoxAddress);
            Controls.Add(buttonBrowse);
            textBoxAddress.Validated += (s, e) => Select(textBoxAddress.Text);
            buttonBrowse.Click += (s, e) => Browse();
        }

        /// <summary>The address chosen now.</summary>
        public string ConnectInfo { get; private set; } = string.Empty;

        public void Init(XmlNode addressNode, IConfigSendReceive sendReceive, HelpManager helpManager)
        {
            m_AddressNode = addressNode;
            m_SendReceive = sendReceive;
            ConnectInfo = textBoxAddress.Text = addressNode.InnerText;
        }

        /// <summary>Writes the chosen address into the configuration.</summary>
        public void SaveSettings()
        {
            m_AddressNode.InnerText = ConnectInfo;
        }

        /// <summary>In demo mode no address is needed; otherwise a missing one is reported to the dialog.</summary>
        public void UpdateVirtualModeStatus(bool virtualMode)
        {
            m_VirtualMode = virtualMode;
            UpdateDialogState();
        }

        private void UpdateDialogState()
        {
            OnDialogStateUpdated?.Invoke(!m_VirtualMode && string.IsNullOrEmpty(ConnectInfo)
                ? VanquishUtilities.DialogState.HasExitAndFitsButNoAddress : VanquishUtilities.DialogState.NoError);
        }

        private void Select(string address)
        {
            if (address == ConnectInfo)
                return;
            ConnectInfo = textBoxAddress.Text = address;
            UpdateDialogState();
            OnBrowseHardwareUpdate?.Invoke();
        }

        /// <summary>Asks the driver for the modules it finds; the first one found is chosen.</summary>
        private void Browse()
        {
            if (m_SendReceive == null)
                return;
            string reply;
            m_SendReceive.SendReceive("<BrowseForHardware state=\"begin\"/>", out reply);
            string found = null;
            for (int poll = 0; poll < 10 && found == null; ++poll)
            {
                m_SendReceive.SendReceive("<BrowseForHardware state=\"poll\"/>", out reply);
                var doc = new XmlDocument();
                doc.LoadXml(reply);
                found = doc.SelectSingleNode("SendReceiveResponse/HardwareList/Hardware/Address")?.InnerText;
            }
            m_SendReceive.SendReceive("<BrowseForHardware state=\"end\"/>", out reply);
            if (!string.IsNullOrEmpty(found))
                Select(found);
        }
    }
}
