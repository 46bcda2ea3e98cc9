/*
 * Builds the GC main device's configuration from an extended part and a variable part taken from
 * child nodes of the device node. Create() builds both from a library VariableConfiguration, lets
 * the base class create only after both parts succeed, and then copies the pressure unit from the
 * variable part into the extended part. CreateFromDeviceNode() instead rebuilds both parts from a
 * saved device node.
 */
using System.Xml;
using Agilent.Analytical.WS7890.Client;

namespace GC7890ConfigHelper
{
    public class MainDeviceConfig : DeviceConfig
    {

        VariableConfiguration m_VariableConfig;
        private MainDeviceExtendedConfig m_MainDeviceExtendedConfig;
        private MainDeviceVariableConfig m_MainDeviceVariableConfig;

        public MainDeviceConfig(System.Xml.XmlNode MainDeviceListNode, System.Xml.XmlNode MainDeviceTemplateNode, VariableConfiguration variableConfiguration) :
            base(MainDeviceListNode, MainDeviceTemplateNode)
        {
            m_VariableConfig = variableConfiguration;
        }


        internal override bool Create()
        {
            bool bSuccess = true;
            m_MainDeviceExtendedConfig = new MainDeviceExtendedConfig(GetExtendedNode(m_DeviceNode));
            bSuccess &= m_MainDeviceExtendedConfig.Create();
            // The pressure unit enum is turned into text inside MainDeviceVariableConfig, so
            // m_VariableConfig must be non-null here, which only the three-argument constructor
            // ensures.
            m_MainDeviceVariableConfig = new MainDeviceVariableConfig(GetVariableNode(m_DeviceNode), m_VariableConfig.PressureUnits);
            bSuccess &= m_MainDeviceVariableConfig.Create();
            // Base creation runs only when both parts returned true.
            if (bSuccess)
            {
                base.Create();
            }
            // Runs whether or not the parts succeeded. After Create, the extended part carries the
            // same pressure unit text as the variable part.
            UpdateExtendedFromFixedAndVariableConfig();
            return bSuccess;

        }

        public MainDeviceConfig()             
        {
        }

        /// <summary>
        /// Loading path: the base reads the device node first, then each part is built from its
        /// child node and parsed. UpdateExtendedFromFixedAndVariableConfig is not called on this
        /// path.
        /// </summary>
        public override bool CreateFromDeviceNode(System.Xml.XmlNode WorkingConfigurationDeviceNode)
        {
            bool bSuccess = true;
            bSuccess &= base.CreateFromDeviceNode(WorkingConfigurationDeviceNode);
            m_MainDeviceExtendedConfig = new MainDeviceExtendedConfig(GetExtendedNode(m_DeviceNode));
            bSuccess &= m_MainDeviceExtendedConfig.InitializeFromXml();
            m_MainDeviceVariableConfig = new MainDeviceVariableConfig(GetVariableNode(m_DeviceNode));
            bSuccess &= m_MainDeviceVariableConfig.InitializeFromXml();
            return bSuccess;
        }

        public MainDeviceExtendedConfig ExtendedConfiguration
        {
            get { return m_MainDeviceExtendedConfig; }
        }

        public MainDeviceVariableConfig VariableConfiguration
        {
            get { return m_MainDeviceVariableConfig; }
        }


        /// <summary>
        /// Both parts must already exist; called before Create or CreateFromDeviceNode, the fields
        /// are null and this line throws.
        /// </summary>
        internal void UpdateExtendedFromFixedAndVariableConfig()
        {
            m_MainDeviceExtendedConfig.PressureUnit = m_MainDeviceVariableConfig.PressureUnit;

        }
    }
}
