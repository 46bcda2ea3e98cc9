/*
 * Builds or loads the working-configuration entry of one auxiliary PCM device. The entry has a
 * fixed part, fed from a GC_ConfigurationFixedPCM, and an extended part that carries the device
 * index. Create builds both parts from the constructor's arguments and then the device element.
 * CreateFromDeviceNode reads an existing device node back into both parts.
 */
using System;
using System.Xml;

using Agilent.Analytical.WS7890.Client;

namespace GC7890ConfigHelper
{
    public class AuxPCMConfig : DeviceConfig
    {
        #region Construction/Initialization

        /// <summary>
        /// Only stores the fixed PCM configuration and the index; Create builds the parts.
        /// </summary>
        public AuxPCMConfig(
            XmlNode AuxPCMListNode,
            XmlNode AuxPCMTemplateNode,

            GC_ConfigurationFixedPCM FixedConfig,
            int Index) : base(AuxPCMListNode, AuxPCMTemplateNode)
        {
            m_FixedConfig = FixedConfig;
            m_Index = Index;
        }

        override internal bool Create()
        {
            // &= on bool evaluates both sides, so both parts are always attempted and any single
            // failure makes the result false.
            bool bSuccess = true;

            m_AuxPCMFixedConfig = new AuxPCMFixedConfig(GetFixedNode(m_DeviceNode), m_FixedConfig);
            bSuccess &= m_AuxPCMFixedConfig.Create();

            m_AuxPCMExtendedConfig = new AuxPCMExtendedConfig(GetExtendedNode(m_DeviceNode), m_Index);
            bSuccess &= m_AuxPCMExtendedConfig.Create();

            // The device element is created only after both parts succeeded; its own result is
            // ignored.
            if (bSuccess)
                base.Create();

            return bSuccess;
        }

        public AuxPCMConfig()
        {
        }

        public override bool CreateFromDeviceNode(XmlNode WorkingConfigurationDeviceNode)
        {
            bool bSuccess = true;

            // The device element is read first, then both parts are built from its fixed and
            // extended nodes.
            bSuccess &= base.CreateFromDeviceNode(WorkingConfigurationDeviceNode);

            m_AuxPCMFixedConfig = new AuxPCMFixedConfig(GetFixedNode(m_DeviceNode));
            bSuccess &= m_AuxPCMFixedConfig.InitializeFromXml();

            m_AuxPCMExtendedConfig = new AuxPCMExtendedConfig(GetExtendedNode(m_DeviceNode), m_Index);
            bSuccess &= m_AuxPCMExtendedConfig.InitializeFromXml();

            return bSuccess;
        }

        #endregion

        #region Member Access

        public AuxPCMFixedConfig FixedConfiguration
        {
            get { return m_AuxPCMFixedConfig; }
        }

        public AuxPCMExtendedConfig ExtendedConfiguration
        {
            get { return m_AuxPCMExtendedConfig; }
        }
        #endregion

        #region Members

        private GC_ConfigurationFixedPCM m_FixedConfig;
        private int m_Index;

        private AuxPCMFixedConfig m_AuxPCMFixedConfig;
        private AuxPCMExtendedConfig m_AuxPCMExtendedConfig;

        #endregion
    } // class AuxPCMConfig
} // namespace GC7890ConfigHelper
