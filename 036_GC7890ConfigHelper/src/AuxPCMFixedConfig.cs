/*
 * Fixed-configuration part of an auxiliary PCM device; the constructors, Create and
 * InitializeFromXml only pass through to Standard2FixedConfig.
 */
using System.Xml;

using Agilent.Analytical.WS7890.Client;

namespace GC7890ConfigHelper
{
    public class AuxPCMFixedConfig : Standard2FixedConfig
    {
        #region Construction/Initialization

        public AuxPCMFixedConfig(
            XmlNode FixedNode,
            GC_ConfigurationFixedPCM FixedConfig) : base(FixedNode, FixedConfig)
        {
        }

        override internal bool Create()
        {
            bool bSuccess = true;

            bSuccess &= base.Create();

            return bSuccess;
        }

        /// <summary>
        /// Used on the loading path; no GC_ConfigurationFixedPCM is supplied, so the values come
        /// from InitializeFromXml.
        /// </summary>
        public AuxPCMFixedConfig(XmlNode FixedNode) : base(FixedNode)
        {
        }

        public override bool InitializeFromXml()
        {
            bool bSuccess = true;

            bSuccess &= base.InitializeFromXml();

            return bSuccess;
        }

        #endregion
    } // AuxPCMFixedConfig
} // namespace GC7890ConfigHelper
