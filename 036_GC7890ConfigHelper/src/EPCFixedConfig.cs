/*
 * Fixed subsection of an EPC node built on Standard2FixedConfig. Create and InitializeFromXml only
 * forward to the base, and the firmware constructor also keeps the PoP_DeviceInfo in its own
 * field.
 */
using System.Xml;
using Agilent.Analytical.WS7890.Client;

namespace GC7890ConfigHelper
{
    public class EPCFixedConfig : Standard2FixedConfig
    {
        #region Data
        protected PoP_DeviceInfo m_FixedConfig;
        #endregion

        #region Constructor 
        public EPCFixedConfig(XmlNode FixedNode, PoP_DeviceInfo FixedConfig)
            : base(FixedNode, FixedConfig)
        {
            m_FixedConfig = FixedConfig;
        }
        internal override bool Create()
        {
            bool bSuccess = true;

            bSuccess &= base.Create();

            return bSuccess;
        }

        #endregion

        #region Constructor for non-firmware create
        /// <summary>
        /// Non-firmware path: m_FixedConfig stays null and the values come from InitializeFromXml.
        /// </summary>
        public EPCFixedConfig(XmlNode FixedNode)
            : base(FixedNode)
        {
        }

        public override bool InitializeFromXml()
        {
            bool bSuccess = true;

            bSuccess &= base.InitializeFromXml();

            return bSuccess;
        }

        #endregion
    }
}
