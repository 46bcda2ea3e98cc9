// Stand-in for the maker's Brimerel.GCMS.Hermes.Controls.Config pages: each edits its part of the GC configuration.
using System.Net;
using System.Windows.Forms;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Controls.Config
{
    /// <summary>Device name and address; shows whether the driver reports the GC connected.</summary>
    public class GeneralConfigCmControl : EditorControl
    {
        private readonly TextBox m_Name, m_Address;
        private readonly Label m_Connection;

        public GeneralConfigCmControl()
        {
            m_Name = Row("textBoxDeviceName", "Device name:", new TextBox());
            m_Address = Row("textBoxIPAddress", "IP address:", new TextBox());
            m_Connection = Row("labelConnection", null, new Label { Text = "Not connected" });
        }

        public bool IsConnected
        {
            get { return m_Connection.Text == "Connected"; }
            set { m_Connection.Text = value ? "Connected" : "Not connected"; }
        }

        public override void SetConfig(HermesConfig config)
        {
            m_Name.Text = config.DeviceName;
            m_Address.Text = config.IPAddress.ToString();
        }

        /// <summary>An address that does not parse keeps the one before.</summary>
        public override void CommitConfig(HermesConfig config)
        {
            config.DeviceName = m_Name.Text;
            IPAddress address;
            if (IPAddress.TryParse(m_Address.Text, out address))
                config.IPAddress = address;
        }
    }

    public class HandshakeConfigControl : EditorControl
    {
        private readonly CheckBox m_StartIn, m_ReadyOut;

        public HandshakeConfigControl()
        {
            m_StartIn = Row("checkBoxStartIn", null, new CheckBox { Text = "Start in" });
            m_ReadyOut = Row("checkBoxReadyOut", null, new CheckBox { Text = "Ready out" });
        }

        public override void SetConfig(HermesConfig config)
        {
            m_StartIn.Checked = config.StartInEnabled;
            m_ReadyOut.Checked = config.ReadyOutEnabled;
        }

        public override void CommitConfig(HermesConfig config)
        {
            config.StartInEnabled = m_StartIn.Checked;
            config.ReadyOutEnabled = m_ReadyOut.Checked;
        }
    }

    /// <summary>The two inlets: type and (where shown) name.</summary>
    public class InletConfigControl : EditorControl
    {
        private readonly ComboBox[] m_Types = new ComboBox[2];
        private readonly TextBox[] m_Names = new TextBox[2];

        public InletConfigControl()
        {
            for (int i = 0; i < 2; i++)
            {
                m_Types[i] = Combo<InletType>("comboBoxInletType" + i, (i == 0 ? "Front" : "Back") + " inlet:");
                m_Names[i] = Row("textBoxInletName" + i, "Name:", new TextBox());
            }
        }

        public bool ShowInletNames
        {
            get { return m_Names[0].Visible; }
            set { foreach (TextBox name in m_Names) name.Visible = value; }
        }

        public override void SetConfig(HermesConfig config)
        {
            for (int i = 0; i < 2; i++)
            {
                m_Types[i].SelectedItem = config.Inlet[i].InletType;
                m_Names[i].Text = config.Inlet[i].Name;
            }
        }

        public override void CommitConfig(HermesConfig config)
        {
            for (int i = 0; i < 2; i++)
            {
                config.Inlet[i].InletType = (InletType)(m_Types[i].SelectedItem ?? InletType.None);
                config.Inlet[i].Name = m_Names[i].Text;
            }
        }
    }

    /// <summary>The two detectors: type and channel name.</summary>
    public class DetectorConfigControl : EditorControl
    {
        private readonly ComboBox[] m_Types = new ComboBox[2];
        private readonly TextBox[] m_Names = new TextBox[2];

        public DetectorConfigControl()
        {
            for (int i = 0; i < 2; i++)
            {
                m_Types[i] = Combo<DetectorType>("comboBoxDetectorType" + i, "Detector " + (i + 1) + ":");
                m_Names[i] = Row("textBoxChannelName" + i, "Channel name:", new TextBox());
            }
        }

        public override void SetConfig(HermesConfig config)
        {
            for (int i = 0; i < 2; i++)
            {
                m_Types[i].SelectedItem = config.Detector[i].DetectorType;
                m_Names[i].Text = config.Detector[i].ChannelName;
            }
        }

        public override void CommitConfig(HermesConfig config)
        {
            for (int i = 0; i < 2; i++)
            {
                config.Detector[i].DetectorType = (DetectorType)(m_Types[i].SelectedItem ?? DetectorType.None);
                config.Detector[i].ChannelName = m_Names[i].Text;
            }
        }
    }

    public class ValveOvenConfigControl : EditorControl
    {
        private readonly CheckBox m_Installed;
        private readonly NumericUpDown m_Temperature;

        public ValveOvenConfigControl()
        {
            m_Installed = Row("checkBoxValveOven", null, new CheckBox { Text = "Valve oven installed" });
            m_Temperature = Number("numericValveOvenTemperature", "Temperature [°C]:");
        }

        public override void SetConfig(HermesConfig config)
        {
            m_Installed.Checked = config.ValveOvenInstalled;
            m_Temperature.Value = (decimal)config.ValveOvenTemperature;
        }

        public override void CommitConfig(HermesConfig config)
        {
            config.ValveOvenInstalled = m_Installed.Checked;
            config.ValveOvenTemperature = (double)m_Temperature.Value;
        }
    }

    public class AuxTempConfigControl : EditorControl
    {
        private readonly NumericUpDown m_Temperature;

        public AuxTempConfigControl()
        {
            m_Temperature = Number("numericAuxTemperature", "Aux temperature [°C]:");
        }

        public override void SetConfig(HermesConfig config)
        {
            m_Temperature.Value = (decimal)config.AuxTemperature;
        }

        public override void CommitConfig(HermesConfig config)
        {
            config.AuxTemperature = (double)m_Temperature.Value;
        }
    }

    public class AuxCarrierConfigControl : EditorControl
    {
        private readonly ComboBox m_Gas;

        public AuxCarrierConfigControl()
        {
            m_Gas = Row("comboBoxAuxCarrierGas", "Carrier gas:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            m_Gas.Items.AddRange(new object[] { "He", "H2", "N2" });
        }

        public override void SetConfig(HermesConfig config)
        {
            m_Gas.SelectedItem = config.AuxCarrierGas;
        }

        public override void CommitConfig(HermesConfig config)
        {
            if (m_Gas.SelectedItem != null)
                config.AuxCarrierGas = (string)m_Gas.SelectedItem;
        }
    }
}
