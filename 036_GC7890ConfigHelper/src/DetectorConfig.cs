/*
 * Builds and reads the detector section of a configuration. On the firmware path, the constructor
 * takes fixed and variable detector data plus channel and column information, and Create builds
 * the variable, extended and EPC subsections. On the other path, the parameterless constructor
 * with CreateFromDeviceNode rebuilds the same subsections from an existing device node. After
 * Create, UpdateExtendedFromFixedAndVariableConfig copies installation state, channel references,
 * type and inlet location into the extended subsection through its property setters.
 */
using System;
using System.Linq;
using System.Xml;
using Agilent.Analytical.WS7890.Client;
using GC7890Client;

namespace GC7890ConfigHelper
{
    public class DetectorConfig : DeviceConfig
    {
        // data 
        #region Data
        private GC_ConfigurationFixedDetector m_FixedConfig;
        private VariableConfigurationDetector m_VariableConfig;
        private string m_sLocation;
        /// <summary>
        /// Replaced by the constructor argument; UpdateExtendedFromFixedAndVariableConfig reads
        /// elements 0 and 1, so the passed array needs at least two entries.
        /// </summary>
        private int[] m_ChannelIDs = new int[2]; 
        private GC_ColumnInfo[] m_ColumnInfo;

        // saved data 
        private DetectorVariableConfig m_DetectorVariableConfig;
        private DetectorExtendedConfig m_DetectorExtendedConfig;
        private EPCConfig m_EPCConfig;
        #endregion

        #region Constructor 
        public DetectorConfig(XmlNode DetectorListNode, XmlNode DetectorTemplateNode, GC_ConfigurationFixedDetector FixedConfig, VariableConfigurationDetector VariableConfig, string sLocation, int[] channelIDs, GC_ColumnInfo[] columnInfo)
            : base(DetectorListNode, DetectorTemplateNode)
        {
            m_FixedConfig = FixedConfig;
            m_VariableConfig = VariableConfig;
            m_sLocation = sLocation;
            m_ChannelIDs = channelIDs;
            m_ColumnInfo = columnInfo;
        }
        
        internal override bool Create()
        {
            // When neither of the two signals is configured for the GC, nothing is built and the
            // three subsection properties stay null.
            if (!m_FixedConfig.Signal[0].ConfiguredForGC && !m_FixedConfig.Signal[1].ConfiguredForGC)
                return true;

            bool bSuccess = true;

            m_DetectorVariableConfig = new DetectorVariableConfig(GetVariableNode(m_DeviceNode),m_VariableConfig);
            // Each result is folded in with &= so every subsection is still created after a
            // failure; base.Create runs only when all three succeeded, but the extended values are
            // copied in either case.
            bSuccess &= m_DetectorVariableConfig.Create();

            m_DetectorExtendedConfig = new DetectorExtendedConfig(GetExtendedNode(m_DeviceNode), m_sLocation);
            bSuccess &= m_DetectorExtendedConfig.Create();

            m_EPCConfig = new EPCConfig(GetEPCConfigSubNode(), m_FixedConfig.EPC);
            bSuccess &=m_EPCConfig.Create();

            if (bSuccess) base.Create();

            UpdateExtendedFromFixedAndVariableConfig();

            return bSuccess;
        }

        #endregion

        #region Constructor for non-firmware create
        public DetectorConfig():base()
        {
        }
        public override bool CreateFromDeviceNode(XmlNode WorkingConfigurationDeviceNode)
        {
            bool bSuccess = true;
            bSuccess &= base.CreateFromDeviceNode(WorkingConfigurationDeviceNode);

            // The base call runs before these subsection lookups, which use m_DeviceNode.
            m_DetectorVariableConfig = new DetectorVariableConfig(GetVariableNode(m_DeviceNode));
            bSuccess &= m_DetectorVariableConfig.InitializeFromXml();

            m_DetectorExtendedConfig = new DetectorExtendedConfig(GetExtendedNode(m_DeviceNode));
            bSuccess &= m_DetectorExtendedConfig.InitializeFromXml();

            // The EPC constructor reads its own subsections and reports no result, so it does not
            // affect bSuccess.
            m_EPCConfig = new EPCConfig(GetEPCConfigSubNode());

            return bSuccess;
        }
        #endregion

        #region Sections
        public DetectorVariableConfig VariableConfiguration
        {
            get
            {
                return m_DetectorVariableConfig;
            }
        }

        public DetectorExtendedConfig ExtendedConfiguration
        {
            get
            {
                return m_DetectorExtendedConfig;
            }
        }

        public EPCConfig EPCConfig
        {
            get
            {
                return m_EPCConfig;
            }
        }

        private XmlNode GetEPCConfigSubNode()
        {
            return GetConfigSubNode("EPC");
        }

        #endregion

        internal void UpdateExtendedFromFixedAndVariableConfig()
        {
            m_DetectorExtendedConfig.Installed = m_FixedConfig.Signal[0].ConfiguredForGC || m_FixedConfig.Signal[1].ConfiguredForGC;
            
            m_DetectorExtendedConfig.ChannelRef_0 = m_ChannelIDs[0];
            m_DetectorExtendedConfig.ChannelRef_1 = m_ChannelIDs[1];

            // TypeID comes from the EPC fixed section when that section is configured for the GC,
            // otherwise from signal 0.
            if (m_EPCConfig.FixedConfiguration.ConfiguredForGC)
                m_DetectorExtendedConfig.TypeID = m_EPCConfig.FixedConfiguration.TypeID;
            else 
                m_DetectorExtendedConfig.TypeID = m_FixedConfig.Signal[0].TypeID;

            if (m_ColumnInfo != null)
                foreach (var columnInfo in m_ColumnInfo)
                {
                    var connector = columnInfo.OutletConnection;
                    // A column belongs to this detector when the name of its outlet connection
                    // contains the upper-cased Location text. Its inlet then sets
                    // InstalledOnInstrument: INLET_PRE gives Front_Inlet and INLET_POST gives
                    // Back_Inlet, other inlets leave it unchanged, and a later matching column
                    // overwrites an earlier one.
                    if (connector.ToString().Contains(m_DetectorExtendedConfig.Location.ToUpper()))
                    {
                        connector = columnInfo.InletConnection;
                        if(connector == PneumaticConnectionEnum.INLET_PRE) 
                            m_DetectorExtendedConfig.InstalledOnInstrument = TimebaseLocation.Front_Inlet;
                        else if(connector == PneumaticConnectionEnum.INLET_POST) 
                            m_DetectorExtendedConfig.InstalledOnInstrument = TimebaseLocation.Back_Inlet;
                    }
                }
        }
    }
}
