/*
 * Builds or reloads one column's device entry. When creating, a cloned template gets its Variable
 * and Extended sections filled from a GC_ColumnInfo and an index, and is then appended to the
 * device list. When reloading, an existing device node is adopted and its sections are read back.
 * Create constructs m_ColumnExtendedConfig, so it must run before
 * UpdateExtendedFromFixedAndVariableConfig.
 */
using Agilent.Analytical.WS7890.Client;
using System.Xml;
using XmlTools;


namespace GC7890ConfigHelper
{
    public class ColumnConfig : DeviceConfig
    {
        /// <summary>
        /// Zero-based position; the extended section turns it into the device name index+1.
        /// </summary>
        private int m_Index;

        /// <summary>
        /// Set only by the four-argument constructor; it stays null on the parameterless, reload
        /// path.
        /// </summary>
        private GC_ColumnInfo m_VariableConfig;

        private ColumnVariableConfig m_ColumnVariableConfig;
        private ColumnExtendedConfig m_ColumnExtendedConfig;


        public ColumnConfig(XmlNode ColumnListNode, XmlNode ColumnTemplateNode, GC_ColumnInfo VariableConfig, int index)
            : base(ColumnListNode, ColumnTemplateNode)
        {
            m_VariableConfig = VariableConfig;
            m_Index = index;
        }

        /// <summary>
        /// Both sections are filled in the clone before it is attached, and it is attached only if
        /// both succeeded. The inlet side is written afterwards in either case, but the return
        /// value reflects only the section steps.
        /// </summary>
        internal override bool Create()
        {
            bool bCreateSuccessful = true;

            m_ColumnVariableConfig = new ColumnVariableConfig(GetVariableNode(m_DeviceNode), m_VariableConfig);
            bCreateSuccessful &= m_ColumnVariableConfig.Create();

            m_ColumnExtendedConfig = new ColumnExtendedConfig(GetExtendedNode(m_DeviceNode),m_Index);
            bCreateSuccessful &= m_ColumnExtendedConfig.Create();

            if (bCreateSuccessful) 
            { 
                base.Create(); 
            }

            UpdateExtendedFromFixedAndVariableConfig();

            return bCreateSuccessful;
        }

        public ColumnConfig() 
        {
        }

        /// <summary>
        /// Adopts a node already in a working configuration; nothing is appended, and
        /// m_VariableConfig stays null, so the inlet-to-side mapping is not applied on this path.
        /// </summary>
        public override bool CreateFromDeviceNode(XmlNode WorkingConfigurationDeviceNode)
        {
            bool bCreateSuccessful = true;

            bCreateSuccessful &= base.CreateFromDeviceNode(WorkingConfigurationDeviceNode);

            m_ColumnVariableConfig = new ColumnVariableConfig(GetVariableNode(m_DeviceNode));
            bCreateSuccessful &= m_ColumnVariableConfig.InitializeFromXml();

            m_ColumnExtendedConfig = new ColumnExtendedConfig(GetExtendedNode(m_DeviceNode));
            bCreateSuccessful &= m_ColumnExtendedConfig.InitializeFromXml();

            return bCreateSuccessful;
        }

        public ColumnVariableConfig VariableConfiguration
        {
            get { return m_ColumnVariableConfig; }
        }

        public ColumnExtendedConfig ExtendedConfiguration
        {
            get { return m_ColumnExtendedConfig; }
        }



        /// <summary>
        /// Inlet A maps to the left side and inlet B to the right; any other connection leaves
        /// InstalledOnInstrument as it was. Assigning through the property also rewrites the
        /// InstalledOnInstrument parameter.
        /// </summary>
        internal void UpdateExtendedFromFixedAndVariableConfig()
        {
            switch (m_VariableConfig.InletConnection)
            {
                case PneumaticConnectionEnum.InletA:
                    m_ColumnExtendedConfig.InstalledOnInstrument = GC7890Client.TimebaseLocation.Left;
                    break;
                case PneumaticConnectionEnum.InletB:
                    m_ColumnExtendedConfig.InstalledOnInstrument = GC7890Client.TimebaseLocation.Right;
                    break;
            }

        }
    }
}
