/*
 * Builds or reloads one valve's configuration as three XML sections (fixed, variable and extended)
 * under the device node held by the DeviceConfig base. There are two paths. The five-argument
 * constructor followed by Create writes values taken from the GC_ConfigurationFixedValve and
 * VariableConfigurationValve objects into the XML. The parameterless constructor followed by
 * CreateFromDeviceNode reads an existing node back into the three section objects. Only the Create
 * path copies the variable Type and the fixed ConfiguredForGC flag into the extended section
 * afterwards.
 */
using System;
using System.Xml;
using Agilent.Analytical.WS7890.Client;
using GC7890BaseSchemaHelper;

using GC7890Toolbox;

namespace GC7890ConfigHelper
{
    public class ValveConfig : DeviceConfig 
    {
        #region Private Data Members ************************************************

        ////////////////////////////////////////////////////////////////////////////
        private GC_ConfigurationFixedValve m_FixedConfig;

        ////////////////////////////////////////////////////////////////////////////
        protected VariableConfigurationValve m_VariableConfig;

        ////////////////////////////////////////////////////////////////////////////
        private Int32 m_Index;
        /// <summary>
        /// These three section objects stay null until Create or CreateFromDeviceNode runs, so the
        /// properties below return null before then.
        /// </summary>
        private ValveFixedConfig m_ValveFixedConfig;
        private ValveVariableConfig m_ValveVariableConfig;
        private ValveExtendedConfig m_ValveExtendedConfig;

        #endregion Private Data Members **********************************************

        #region Public Properties

        ////////////////////////////////////////////////////////////////////////////
        public ValveFixedConfig FixedConfiguration
        {
            get
            {
                return m_ValveFixedConfig;
            }
        }

        ////////////////////////////////////////////////////////////////////////////
        public ValveVariableConfig VariableConfiguration
        {
            get
            {
                return m_ValveVariableConfig;
            }
        }

        ////////////////////////////////////////////////////////////////////////////
        public ValveExtendedConfig ExtendedConfiguration
        {
            get
            {
                return m_ValveExtendedConfig;
            }
        }

        #endregion Public Properties

        #region Construction ****************************************************

        ////////////////////////////////////////////////////////////////
        public ValveConfig (	XmlNode		ValveListNode, 
                                XmlNode		ValveTemplateNode, 
                                GC_ConfigurationFixedValve  FixedConfig, 
                                VariableConfigurationValve	VariableConfig,
                                Int32		Index )
        : base(ValveListNode, ValveTemplateNode ) 
        {
            // These are only stored here; nothing reaches the XML until Create runs.
            m_FixedConfig = FixedConfig;
            m_VariableConfig = VariableConfig;
            m_Index = Index;
        }

        ////////////////////////////////////////////////////////////////
        internal override bool Create()
        {
            Boolean retVal = true;

            // The fixed and variable sections are built before the extended one because
            // UpdateExtendedFromFixedAndVariableConfig reads their Type and ConfiguredForGC
            // values.
            m_ValveFixedConfig = new ValveFixedConfig(	GetFixedNode(m_DeviceNode), 
                                                        m_FixedConfig    );
            // Because &= on bool evaluates its right side every time, each section's Create still
            // runs after an earlier one fails; the result is false if any of them returned false.
            retVal &= m_ValveFixedConfig.Create();

            m_ValveVariableConfig = new ValveVariableConfig( GetVariableNode(m_DeviceNode),
                                                               m_VariableConfig    );
            retVal &= m_ValveVariableConfig.Create();

            m_ValveExtendedConfig = new ValveExtendedConfig(GetExtendedNode(m_DeviceNode), m_Index);
            retVal &= m_ValveExtendedConfig.Create();

            //-----------------------------------------------------------------------
            // Create other derived properties and members
            if (retVal == true)
            {
                // base.Create runs only when all three sections succeeded, and its own return
                // value is not added to retVal.
                base.Create();
            }

            // This runs whatever retVal is; it needs all three section objects to be non-null,
            // which the assignments above ensure.
            UpdateExtendedFromFixedAndVariableConfig();

            return retVal;
        }

        //**************************************************************
        internal void UpdateExtendedFromFixedAndVariableConfig()
        {
            // The extended Type setter also writes the "Type" parameter into the extended XML
            // node, so this updates both the field and the document.
            m_ValveExtendedConfig.Type = m_ValveVariableConfig.Type;
            m_ValveExtendedConfig.Installed = m_ValveFixedConfig.ConfiguredForGC;        
        }

        #endregion Construction *************************************************

        #region Constructor and Create From Device Node

        //**************************************************************
        public ValveConfig()
        {
        }

        //**************************************************************
        public override bool CreateFromDeviceNode(XmlNode WorkingConfigurationDeviceNode)
        {
            Boolean retVal = true;

            // This runs first; the node lookups below read m_DeviceNode.
            retVal &= base.CreateFromDeviceNode(WorkingConfigurationDeviceNode);

            // Create FixedConfig object
            m_ValveFixedConfig = new ValveFixedConfig(GetFixedNode(m_DeviceNode));

            retVal &= m_ValveFixedConfig.InitializeFromXml();

            // Create VariableConfig object
            m_ValveVariableConfig = new ValveVariableConfig(GetVariableNode(m_DeviceNode));

            retVal &= m_ValveVariableConfig.InitializeFromXml();


            // Create ExtendedConfig object
            m_ValveExtendedConfig = new ValveExtendedConfig(GetExtendedNode(m_DeviceNode),
                                                                    m_Index);

            retVal &= m_ValveExtendedConfig.InitializeFromXml();

            // No copy from the fixed and variable sections into the extended one happens here; the
            // extended values come from the XML exactly as stored.
            return retVal;
        }

        #endregion Constructors and Create From Device Node

    }

}
