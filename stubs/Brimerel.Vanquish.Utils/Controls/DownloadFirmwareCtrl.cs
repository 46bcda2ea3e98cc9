// Stand-in for the Vanquish framework's DownloadFirmwareCtrl: the module's firmware and the files the driver offers;
// whether a download may start is asked of the dialog and the driver (the download itself needs the module).
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Brimerel.Vanquish.Utils.Controls
{
    public class DownloadFirmwareCtrl : UserControl
    {
        private readonly Label labelVersion = new Label { Name = "labelVersion", Location = new Point(3, 3), Width = 300 };
        private readonly ListBox listBoxFirmware = new ListBox { Name = "listBoxFirmware", Location = new Point(3, 26), Size = new Size(300, 56) };
        private readonly Button buttonDownload = new Button { Name = "buttonDownload", Text = "Download", Location = new Point(310, 26), Width = 80 };
        private IFirmwareCtrlCallback m_Callback;

        public DownloadFirmwareCtrl()
        {
            Size = new Size(400, 90);
            Controls.AddRange(new Control[] { labelVersion, listBoxFirmware, buttonDownload });
            buttonDownload.Click += (s, e) => CheckDownload();
        }

        public void InitCallback(IFirmwareCtrlCallback callback)
        {
            m_Callback = callback;
        }

        /// <summary>Asks the driver for the module's version and the firmware files it has.</summary>
        public void UpdateFirmwareList()
        {
            string reply;
            m_Callback.SendReceive("<GetFirmwareList/>", out reply);
            listBoxFirmware.Items.Clear();
            if (string.IsNullOrEmpty(reply))
                return;
            var doc = new XmlDocument();
            doc.LoadXml(reply);
            labelVersion.Text = "Firmware: " + doc.SelectSingleNode("SendReceiveResponse/FirmwareList/Module/Version")?.InnerText;
            foreach (XmlNode file in doc.SelectNodes("SendReceiveResponse/FirmwareList/Firmware"))
                listBoxFirmware.Items.Add(file.SelectSingleNode("Name").InnerText + " (" + file.SelectSingleNode("Version").InnerText + ")");
        }

        /// <summary>Stops the download's worker; the stand-in starts none.</summary>
        public void OnFormClosed()
        {
        }

        private void CheckDownload()
        {
            if (!m_Callback.CanUpgradeFirmware)
            {
                labelVersion.Text = "The firmware of this module cannot be updated from here.";
                return;
            }
            string reply;
            m_Callback.SendReceive("<IsFirmwareDownloadPossible/>", out reply);
            var doc = new XmlDocument();
            doc.LoadXml(reply);
            labelVersion.Text = "Download possible: " + doc.SelectSingleNode("SendReceiveResponse/IsFirmwareDownloadPossible/Result")?.InnerText;
        }
    }
}
