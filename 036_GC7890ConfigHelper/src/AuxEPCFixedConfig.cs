/*
 * Fixed-configuration part of an auxiliary EPC device that adds nothing of its own: the
 * constructors, Create and InitializeFromXml all pass straight through to Standard2FixedConfig.
 */
using System.Xml;

using Agilent.Analytical.WS7890.Client;

namespace GC7890ConfigHelper
{
    public class AuxEPCFixedConfig : Standard2FixedConfig
    {
        #region Construction/Initialization

        public AuxEPCFixedConfig(
            XmlNode FixedNode,
            PoP_DeviceInfo FixedConfig) : base(FixedNode, FixedConfig)
        {
        }

        override internal bool Create()
        {
			bool bSuccess = true;

			bSuccess &= base.Create();

            return bSuccess;
        }

        /// <summary>
        /// Used on the loading path; no PoP_DeviceInfo is supplied, so the values come from
        /// InitializeFromXml.
        /// </summary>
        public AuxEPCFixedConfig(XmlNode FixedNode) : base(FixedNode)
        {
        }

        public override bool InitializeFromXml()
        {
            bool bSuccess = true;

            bSuccess &= base.InitializeFromXml();

            return bSuccess;
        }

        #endregion
    } // AuxEPCFixedConfig
} // namespace GC7890ConfigHelper
