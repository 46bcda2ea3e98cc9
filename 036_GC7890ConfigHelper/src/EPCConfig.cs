/*
 * Groups the fixed and extended subsections of an EPC node. Unlike DetectorConfig, both
 * constructors build the subsections at once. The firmware constructor hands the PoP_DeviceInfo to
 * the fixed section for a later Create, while the working-configuration constructor reads both
 * sections from XML immediately.
 */
using System.Xml;
using Agilent.Analytical.WS7890.Client;

namespace GC7890ConfigHelper
{
    public class EPCConfig : DeviceConfig
    {
        #region Data
        EPCFixedConfig m_EPCFixedConfig;
        EPCExtendedConfig m_EPCExtendedConfig;
        #endregion

        #region Constructor 
        public EPCConfig(XmlNode EPCNode, PoP_DeviceInfo FixedConfig)
            : base(EPCNode)
        {
            m_EPCFixedConfig = new EPCFixedConfig(GetFixedNode(EPCNode), FixedConfig);
            m_EPCExtendedConfig = new EPCExtendedConfig(GetExtendedNode(EPCNode));
        }
        /// <summary>
        /// Called from DetectorConfig.Create; it adds nothing beyond the two subsection results.
        /// </summary>
        internal override bool Create()
        {
            bool bSuccess=true;
            // we don't want to prevent generating the other nodes when one error occures
            // thus we don't use a && expression but assign to another variable and this is
            // used on return.
            bSuccess &= m_EPCFixedConfig.Create();
            bSuccess &= m_EPCExtendedConfig.Create();
            return bSuccess;

        }

        #endregion

        #region Constructor for non-firmware create
        public EPCConfig(XmlNode EPCWorkingConfigNode)
            : base(EPCWorkingConfigNode)
        {
            m_EPCFixedConfig = new EPCFixedConfig(GetFixedNode(EPCWorkingConfigNode));
            // The InitializeFromXml results are discarded, so a failed read here reaches no
            // caller.
            m_EPCFixedConfig.InitializeFromXml();
            m_EPCExtendedConfig = new EPCExtendedConfig(GetExtendedNode(EPCWorkingConfigNode));
            m_EPCExtendedConfig.InitializeFromXml();
        }

        #endregion

        #region Sections
        /// <summary>
        /// DetectorConfig reads ConfiguredForGC and TypeID through this section to choose the
        /// detector type.
        /// </summary>
        public EPCFixedConfig FixedConfiguration
        {
            get
            {
                return m_EPCFixedConfig;
            }
        }

        public EPCExtendedConfig ExtendedConfiguration
        {
            get
            {
                return m_EPCExtendedConfig;
            }
        }

        #endregion
    }
}
