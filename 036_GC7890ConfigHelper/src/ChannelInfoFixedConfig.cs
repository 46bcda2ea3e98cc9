/*
 * Fixed-configuration part of one detector channel. The base receives only the selected Signal
 * entry, while the whole detector configuration is kept for subclasses. Create and
 * InitializeFromXml only delegate to the base.
 */
using System.Xml;

using Agilent.Analytical.WS7890.Client;

namespace GC7890ConfigHelper
{
    public class ChannelInfoFixedConfig : Standard2FixedConfig
    {
        #region Construction/Initialization

        /// <summary>
        /// channel indexes FixedConfig.Signal, so it must be within that array; ChannelInfoConfig
        /// passes the ID's parity, 0 or 1.
        /// </summary>
        public ChannelInfoFixedConfig(
            XmlNode FixedNode,
            GC_ConfigurationFixedDetector FixedConfig,
            int channel) : base(FixedNode, FixedConfig.Signal[channel])
        {
            m_FixedConfig = FixedConfig;
        }

        override internal bool Create()
        {
			bool bSuccess = true;

			bSuccess &= base.Create();


            return bSuccess;
        }

        /// <summary>
        /// Leaves m_FixedConfig null.
        /// </summary>
        public ChannelInfoFixedConfig(XmlNode FixedNode) : base(FixedNode)
        {
        }

        public override bool InitializeFromXml()
        {
            bool bSuccess = true;

            bSuccess &= base.InitializeFromXml();


            return bSuccess;
        }

        #endregion

        #region Members

        protected GC_ConfigurationFixedDetector m_FixedConfig;

        #endregion
    } // ChannelInfoFixedConfig
} // namespace GC7890ConfigHelper
