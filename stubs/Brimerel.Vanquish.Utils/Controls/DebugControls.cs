// Stand-in for the Vanquish framework's DebugControls: the debug channels (Channels of supportedtype DEBUG) and the
// service channels (SERVICE) of a configuration, on the dialog's debug page, shown in debug mode only.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Brimerel.Vanquish.Utils.Controls
{
    public class DebugControls : UserControl
    {
        private readonly DataGridView gridDebugChannels = new DataGridView
        {
            Name = "gridDebugChannels", Location = new Point(3, 3), Size = new Size(400, 150),
            AllowUserToAddRows = false, AllowUserToDeleteRows = false,
        };
        private readonly CheckBox checkBoxServiceChannels = new CheckBox { Name = "checkBoxServiceChannels", Text = "Service channels", Location = new Point(3, 160), Width = 200 };
        private readonly BindingList<PropertyRepository> m_DebugChannels = new BindingList<PropertyRepository>();
        private readonly BindingList<PropertyRepository> m_ServiceChannels = new BindingList<PropertyRepository>();
        private ParentConfigPageArguments m_Args;

        public DebugControls()
        {
            Size = new Size(410, 190);
            Controls.Add(gridDebugChannels);
            Controls.Add(checkBoxServiceChannels);
            gridDebugChannels.CellValidating += GridDebugChannels_CellValidating;
        }

        /// <summary>The device family and type the debug commands are meant for (set by the dialog from the chosen model).</summary>
        public string DeviceFamily { get; set; }

        public string DeviceType { get; set; }

        public bool ServiceChannelsEnabled => checkBoxServiceChannels.Checked;

        /// <summary>Takes the dialog's page; outside debug mode the page is taken out of the dialog.</summary>
        public void AttachToParentControl(ParentConfigPageArguments args)
        {
            m_Args = args;
            if (!args.IsDebugMode)
                args.ParentTabControl.TabPages.Remove(args.ParentPage);
        }

        public void FillSettings()
        {
            PropertyRepositoryHelpers.FillBindingList(m_Args.ConfigParser.GetChannelNodeList("SERVICE"), m_ServiceChannels, true);
            PropertyRepositoryHelpers.FillBindingList(m_Args.ConfigParser.GetChannelNodeList("DEBUG"), m_DebugChannels, m_Args.IsDebugMode);
            gridDebugChannels.DataSource = m_DebugChannels;
            foreach (PropertyRepository service in m_ServiceChannels)
                if (IsEnabled(service))
                    checkBoxServiceChannels.Checked = true;
        }

        /// <summary>Writes the debug channels, and the service channels' Enabled from the check box.</summary>
        public void FetchSettings()
        {
            PropertyRepositoryHelpers.ApplyBindingListConfiguration(m_DebugChannels);
            foreach (PropertyRepository service in m_ServiceChannels)
            {
                PropertyData enabled = service.FindProperty("Enabled");
                if (enabled != null)
                    enabled.Value = checkBoxServiceChannels.Checked;
            }
            PropertyRepositoryHelpers.ApplyBindingListConfiguration(m_ServiceChannels);
        }

        /// <summary>False with a message when an enabled debug channel (or service channel, when asked) has <paramref name="deviceName"/>.</summary>
        public bool CheckDebugChannelsForDuplicateNames(string deviceName, bool checkServiceChannels, out string errorString)
        {
            errorString = string.Empty;
            foreach (PropertyRepository channel in m_DebugChannels)
                if (IsEnabled(channel) && deviceName == (string)channel.FindProperty("Name")?.Value)
                {
                    errorString = "A debug channel is already named " + deviceName + ".";
                    return false;
                }
            if (checkServiceChannels)
                foreach (PropertyRepository channel in m_ServiceChannels)
                    if (deviceName == (string)channel.FindProperty("Name")?.Value)
                    {
                        errorString = "A service channel is already named " + deviceName + ".";
                        return false;
                    }
            return true;
        }

        private static bool IsEnabled(PropertyRepository row)
        {
            PropertyData enabled = row.FindProperty("Enabled");
            return enabled != null && enabled.Value is bool && (bool)enabled.Value;
        }

        private void GridDebugChannels_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (gridDebugChannels.IsCurrentCellDirty && gridDebugChannels.Columns[e.ColumnIndex].DataPropertyName == "Name" && m_Args.DeviceNameValidationCb != null)
            {
                string error;
                if (!m_Args.DeviceNameValidationCb(e.FormattedValue.ToString(), out error))
                {
                    gridDebugChannels.Rows[e.RowIndex].ErrorText = error;
                    e.Cancel = true;
                }
            }
        }
    }
}
