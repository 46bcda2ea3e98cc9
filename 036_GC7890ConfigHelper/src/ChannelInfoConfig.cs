using System.Xml;

using Agilent.Analytical.WS7890.Client;

namespace GC7890ConfigHelper
{
    /// <summary>
    /// One detector signal channel. The detector's fixed configuration holds two signals and two
    /// heaters, and the parity of channelInfoID selects which pair this channel uses. For example, ID 3 uses
    /// Signal[1] and Heater[1].
    /// </summary>
    public class ChannelInfoConfig : DeviceConfig
    {
        #region Construction/Initialization

        public ChannelInfoConfig(
            XmlNode ChannelInfoListNode,
            XmlNode ChannelInfoTemplateNode,

            GC_ConfigurationFixedDetector FixedConfig,
            int channelInfoID) : base(ChannelInfoListNode, ChannelInfoTemplateNode)
        {
            m_FixedConfig = FixedConfig;
            m_ChannelInfoID = channelInfoID;
        }

        /// <summary>
        /// When neither signal is configured, this returns true without building anything.
        /// FixedConfiguration, ExtendedConfiguration and HeaterConfiguration then stay null, and no
        /// device element is written.
        /// </summary>
        override internal bool Create()
        {
            // Should not need to access the channelInfo Details
            // if ALL of the signals are turned off (i.e not Installed)
			if (!m_FixedConfig.Signal[0].ConfiguredForGC && !m_FixedConfig.Signal[1].ConfiguredForGC)
				return true;

			bool bSuccess = true;

            // Signal and heater are chosen by the parity of channelInfoID, but the extended part receives
            // the full ID.
            m_ChannelInfoFixedConfig = new ChannelInfoFixedConfig(GetFixedNode(m_DeviceNode), m_FixedConfig, m_ChannelInfoID & 1);
            bSuccess &= m_ChannelInfoFixedConfig.Create();

            m_ChannelInfoExtendedConfig = new ChannelInfoExtendedConfig(GetExtendedNode(m_DeviceNode), m_ChannelInfoID);
            bSuccess &= m_ChannelInfoExtendedConfig.Create();

            m_HeaterConfig = new HeaterConfig(GetHeaterConfigSubNode(), m_FixedConfig.Heater[m_ChannelInfoID & 1]);
            bSuccess &= m_HeaterConfig.Create();


            // only create the device element in the working config file
            // if all of the sub node elements could be built and installed
            if (bSuccess)
        		base.Create();

            // This runs even when a part failed. It sets Installed from ID >= 0 and reassigns
            // ChannelInfoID, which also rewrites DeviceName.
            UpdateExtendedFromFixedAndVariableConfig();

            return bSuccess;
        }

        public ChannelInfoConfig()
        {
        }

        /// <summary>
        /// The extended part receives no ID here and reads it from the XML. The heater is only
        /// wrapped around its node: it is not read and does not affect the result.
        /// </summary>
        public override bool CreateFromDeviceNode(XmlNode WorkingConfigurationDeviceNode)
        {
            bool bSuccess = true;

            bSuccess &= base.CreateFromDeviceNode(WorkingConfigurationDeviceNode);

            m_ChannelInfoFixedConfig = new ChannelInfoFixedConfig(GetFixedNode(m_DeviceNode));
            bSuccess &= m_ChannelInfoFixedConfig.InitializeFromXml();

            m_ChannelInfoExtendedConfig = new ChannelInfoExtendedConfig(GetExtendedNode(m_DeviceNode));
            bSuccess &= m_ChannelInfoExtendedConfig.InitializeFromXml();

            m_HeaterConfig = new HeaterConfig(GetHeaterConfigSubNode());

            return bSuccess;
        }

        #endregion

        #region Member Access


        public ChannelInfoFixedConfig FixedConfiguration
        {
            get { return m_ChannelInfoFixedConfig; }
        }

        public ChannelInfoExtendedConfig ExtendedConfiguration
        {
            get { return m_ChannelInfoExtendedConfig; }
        }
        public HeaterConfig HeaterConfiguration
        {
            get { return m_HeaterConfig; }
        }
        #endregion

        #region Implementation

        private XmlNode GetHeaterConfigSubNode()
        {
            return GetConfigSubNode("Heater");
        }

        internal void UpdateExtendedFromFixedAndVariableConfig()
        {
            // A negative ID marks the channel as not installed.
            m_ChannelInfoExtendedConfig.Installed = m_ChannelInfoID >= 0;
            m_ChannelInfoExtendedConfig.ChannelInfoID = m_ChannelInfoID;
        }

        #endregion

        #region Members

        private GC_ConfigurationFixedDetector m_FixedConfig;
        private int m_ChannelInfoID;

        private ChannelInfoFixedConfig m_ChannelInfoFixedConfig;
        private ChannelInfoExtendedConfig m_ChannelInfoExtendedConfig;
        private HeaterConfig m_HeaterConfig;

        #endregion
    } // class ChannelInfoConfig
} // namespace GC7890ConfigHelper
