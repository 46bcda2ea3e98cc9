/*
 * Builds a heater's configuration from a fixed part and an extended part, each bound to its own
 * child node taken from the heater node. One constructor takes a library HeaterFixedInfo, and
 * Create() must then run to copy it in. The other constructor reads a saved working configuration
 * and fills both parts from XML at once.
 */
using Agilent.Analytical.WS7890.Client;
using System.Xml;

namespace GC7890ConfigHelper
{
    public class HeaterConfig : DeviceConfig
    {
        HeaterFixedConfig m_HeaterFixedConfig;
        HeaterExtendedConfig m_HeaterExtendedConfig;

        public HeaterConfig(System.Xml.XmlNode HeaterNode, HeaterFixedInfo FixedConfig) : base(HeaterNode)
        {
            m_HeaterFixedConfig = new HeaterFixedConfig(GetFixedNode(HeaterNode), FixedConfig);
            m_HeaterExtendedConfig = new HeaterExtendedConfig(GetExtendedNode(HeaterNode));
        }

        internal override bool Create()
        {
            // The fixed part is created before the extended part; the value returned is the one
            // the extended part's Create reports.
            m_HeaterFixedConfig.Create();
            return m_HeaterExtendedConfig.Create();
        }

        /// <summary>
        /// Loading path: both parts are parsed here, so Create() is not needed. The fixed part has
        /// no HeaterFixedInfo on this path, and its Create would dereference null.
        /// </summary>
        public HeaterConfig(System.Xml.XmlNode HeaterWorkingConfigNode) : base(HeaterWorkingConfigNode)
        {
            m_HeaterFixedConfig = new HeaterFixedConfig(GetFixedNode(HeaterWorkingConfigNode));
            m_HeaterFixedConfig.InitializeFromXml();

            m_HeaterExtendedConfig = new HeaterExtendedConfig(GetExtendedNode(HeaterWorkingConfigNode));
            m_HeaterExtendedConfig.InitializeFromXml();
        }

        public HeaterFixedConfig FixedConfiguration
        {
            get { return this.m_HeaterFixedConfig; }
        }

        public HeaterExtendedConfig ExtendedConfiguration
        {
            get { return this.m_HeaterExtendedConfig; }
        }
    }
}
