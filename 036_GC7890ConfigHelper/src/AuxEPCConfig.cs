/*
 * Builds or loads the working-configuration entry of one auxiliary EPC device. The entry has a
 * fixed part, fed from a PoP_DeviceInfo, and an extended part that carries the device index.
 * Create builds both parts from the constructor's arguments and then the device element itself.
 * CreateFromDeviceNode instead reads an existing device node back into both parts.
 */
using System;
using System.Xml;

using Agilent.Analytical.WS7890.Client;

namespace GC7890ConfigHelper
{
    public class AuxEPCConfig : DeviceConfig
    {
        #region Construction/Initialization

        /// <summary>
        /// Only stores its arguments; the fixed and extended parts are built later by Create.
        /// </summary>
        public AuxEPCConfig(
            XmlNode AuxEPCListNode,
            XmlNode AuxEPCTemplateNode,

            PoP_DeviceInfo FixedConfig,
            int Index) : base(AuxEPCListNode, AuxEPCTemplateNode)
		{
            m_FixedConfig = FixedConfig;
            m_Index = Index;
        }

        override internal bool Create()
        {
            // Results are combined with &=, which on bool always evaluates its right side. So
            // every step still runs after an earlier one fails, and the result is false if any
            // step failed.
            bool bSuccess = true;

            m_AuxEPCFixedConfig = new AuxEPCFixedConfig(GetFixedNode(m_DeviceNode), m_FixedConfig);
            bSuccess &= m_AuxEPCFixedConfig.Create();

            m_AuxEPCExtendedConfig = new AuxEPCExtendedConfig(GetExtendedNode(m_DeviceNode), m_Index);
            bSuccess &= m_AuxEPCExtendedConfig.Create();

            // The device element is created only when both parts succeeded, and its own result is
            // not folded into the return value.
            if (bSuccess)
        		base.Create();

            return bSuccess;
        }

        public AuxEPCConfig()
        {
        }

        public override bool CreateFromDeviceNode(XmlNode WorkingConfigurationDeviceNode)
        {
            bool bSuccess = true;

            bSuccess &= base.CreateFromDeviceNode(WorkingConfigurationDeviceNode);

            m_AuxEPCFixedConfig = new AuxEPCFixedConfig(GetFixedNode(m_DeviceNode));
            bSuccess &= m_AuxEPCFixedConfig.InitializeFromXml();

            // After the parameterless constructor m_Index is 0 here, but the extended part's
            // InitializeFromXml overwrites its index with the stored Index parameter.
            m_AuxEPCExtendedConfig = new AuxEPCExtendedConfig(GetExtendedNode(m_DeviceNode), m_Index);
            bSuccess &= m_AuxEPCExtendedConfig.InitializeFromXml();

			return bSuccess;
        }

        #endregion

        #region Member Access

        public AuxEPCFixedConfig FixedConfiguration
        {
            get { return m_AuxEPCFixedConfig; }
        }

        public AuxEPCExtendedConfig ExtendedConfiguration
        {
            get { return m_AuxEPCExtendedConfig; }
        }

        #endregion

        #region Members

        private PoP_DeviceInfo m_FixedConfig;
        private int m_Index;

        private AuxEPCFixedConfig m_AuxEPCFixedConfig;
        private AuxEPCExtendedConfig m_AuxEPCExtendedConfig;

        #endregion
    } // class AuxEPCConfig
} // namespace GC7890ConfigHelper
