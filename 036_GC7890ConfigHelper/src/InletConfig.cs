/*
 * Puts together one inlet's configuration from four parts: fixed, variable, extended and heater.
 * Each part sits on a sub-node of the inlet's device node. Create builds them from live GC data.
 * It skips all of them when the inlet is not configured for the GC. It updates the parent nodes
 * only when every part succeeds, and finally derives extended values from the fixed type.
 * CreateFromDeviceNode instead rebuilds the same parts from an existing device node. The inlet
 * position becomes a location string that is passed to the extended config.
 */
using System.Xml;

using Agilent.Analytical.WS7890.Client;
using GC7890Client;

namespace GC7890ConfigHelper
{
    /************************************************************************/
    public class InletConfig : DeviceConfig
    {
        /// <summary>
        /// These three fields are set only by the five-argument constructor. The parameterless
        /// constructor leaves them null, so that instance is meant for CreateFromDeviceNode.
        /// </summary>
        private GC_ConfigurationFixedInlet m_FixedConfig;
        private GC_InletInfo               m_VariableConfig;
        private InletPositionID            m_InletPosition;

        /// <summary>
        /// Location (Front/Back) of the Inlet
        /// </summary>
        private string                     m_sLocation;

        /// <summary>
        /// Devices for a Device Configuration per physical device type
        /// </summary>
        private InletFixedConfig           m_InletFixedConfig;
        private InletVariableConfig        m_InletVariableConfig;
        private InletExtendedConfig        m_InletExtendedConfig;

        /// <summary>
        /// Heater configuration of the Inlet
        /// </summary>
        private HeaterConfig               m_HeaterConfig;

        /************************************************************************/
        public InletConfig(XmlNode InletListNode, 
                            XmlNode InletTemplateNode, 
                            GC_ConfigurationFixedInlet FixedConfig,
                            GC_InletInfo VariableConfig, 
                            InletPositionID InletPosition)
            : base(InletListNode, InletTemplateNode)                   
        {
            m_FixedConfig = FixedConfig;
            m_VariableConfig = VariableConfig;
            m_InletPosition = InletPosition;
            // Becomes "Front", "Back" or "UndefinedLocation", following GetInletPositionString.
            m_sLocation = GetInletPositionString(InletPosition);
        }
        internal override bool Create()
        {
            // An inlet not configured for the GC counts as success but builds nothing. All four
            // configuration properties stay null, and UpdateExtendedFromFixedAndVariableConfig is
            // not reached.
            if (m_FixedConfig.ConfiguredForGC == false)
                return true;

            bool bResult = true;

            ///////////////////////////////////////
            // Initialize the Configuration objects
            m_InletFixedConfig = new InletFixedConfig(GetFixedNode(m_DeviceNode), m_FixedConfig);
            bResult &= m_InletFixedConfig.Create();

            m_InletVariableConfig = new InletVariableConfig(GetVariableNode(m_DeviceNode), m_VariableConfig);
            bResult &= m_InletVariableConfig.Create();

            m_InletExtendedConfig = new InletExtendedConfig(GetExtendedNode(m_DeviceNode), m_sLocation);
            bResult &= m_InletExtendedConfig.Create();

            // The heater is built from the heater block nested inside the fixed inlet data.
            m_HeaterConfig = new HeaterConfig(GetHeaterConfigSubNode(), m_FixedConfig.Heater);
            bResult &= m_HeaterConfig.Create();

            // Check if the Creation of the configurations was successful
            // then update parent nodes
            if (bResult == true)
                base.Create();

            // Runs even when bResult is false. It must come after the fixed and extended configs
            // are created, because it reads the first and writes the second.
            UpdateExtendedFromFixedAndVariableConfig();
            return bResult;

        }

        /************************************************************************/
        public InletConfig() { }
        /// <summary>
        /// Load path. The base call comes first, and the sub-config nodes below are then found from
        /// m_DeviceNode. The extended values are read from the XML rather than derived, because the
        /// update step is not called here.
        /// </summary>
        public override bool CreateFromDeviceNode(XmlNode WorkingConfigurationDeviceNode)
        {
            bool bResult = true;

            bResult &= base.CreateFromDeviceNode(WorkingConfigurationDeviceNode);
            
            ///////////////////////////////////////
            // Initialize the Configuration objects
            m_InletFixedConfig = new InletFixedConfig(GetFixedNode(m_DeviceNode));
            bResult &= m_InletFixedConfig.InitializeFromXml();

            m_InletVariableConfig = new InletVariableConfig(GetVariableNode(m_DeviceNode));
            bResult &= m_InletVariableConfig.InitializeFromXml();

            m_InletExtendedConfig = new InletExtendedConfig(GetExtendedNode(m_DeviceNode));
            bResult &= m_InletExtendedConfig.InitializeFromXml();

            // The heater wrapper is only constructed on its sub-node. Nothing here reads it from
            // XML, and it does not affect the returned result.
            m_HeaterConfig = new HeaterConfig(GetHeaterConfigSubNode());
            return bResult;
        }
        /************************************************************************/
        public InletFixedConfig FixedConfiguration
        {
            get {   return m_InletFixedConfig ;}

        }
        public InletVariableConfig VariableConfiguration
        {
            get { return m_InletVariableConfig; }
        }
        public InletExtendedConfig ExtendedConfiguration
        {
            get { return m_InletExtendedConfig; }
        }
        public HeaterConfig HeaterConfiguration
        {
            get {   return m_HeaterConfig ;}
        }
        /************************************************************************/
        protected string GetInletPositionString(InletPositionID InletPosition)
        {
            // Any value other than Front or Back maps to "UndefinedLocation" rather than throwing.
            switch (InletPosition)
            {
                case InletPositionID.Front:
                    return "Front";

                case InletPositionID.Back:
                    return "Back";

                default:
                    return "UndefinedLocation";
            }
        }
        /************************************************************************/
        private XmlNode GetHeaterConfigSubNode()
        {
            return GetConfigSubNode("Heater");
        }
        /************************************************************************/
        /// <summary>
        /// Some Fixed and Variable Parameter determine the Extended Configuration
        /// </summary>
        internal void UpdateExtendedFromFixedAndVariableConfig()
        {
            // The type ID is written to the extended config as the enum's member name. For
            // example, an Mmi inlet gets MaxInjectCount 99, while a type such as neither Mmi nor
            // CapColumn gets 1. Each assignment goes through the extended config's setters.
            m_InletExtendedConfig.TypeID = m_InletFixedConfig.TypeID.ToString();
            if (   (m_InletFixedConfig.TypeID == DeviceTypeID.Mmi)
                || (m_InletFixedConfig.TypeID == DeviceTypeID.CapColumn))
            {
                m_InletExtendedConfig.MaxInjectCount = 99;
            } 
            else
            {
                m_InletExtendedConfig.MaxInjectCount = 1;
            }
        }

    } // End of class 
} // End of namespace
