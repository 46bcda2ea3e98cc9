/*
 * Builds on Standard2FixedConfig and adds one flag, CryoPresent. Create writes the flag from the
 * GC fixed inlet data as "True" or "False". InitializeFromXml reads it back into m_bCryoPresent
 * after the base part has loaded.
 */
using System.Xml;
using Agilent.Analytical.WS7890.Client;
using GC7890Client;

namespace GC7890ConfigHelper
{
    public class InletFixedConfig : Standard2FixedConfig
    {
        /// <summary>
        /// Set only by the two-argument constructor, which Create requires.
        /// </summary>
        protected GC_ConfigurationFixedInlet  m_FixedConfig;
        protected bool                        m_bCryoPresent;

        /************************************************************************/
        public InletFixedConfig(XmlNode FixedNode, GC_ConfigurationFixedInlet FixedConfig)
            : base(FixedNode, FixedConfig)
        {
            m_FixedConfig = FixedConfig;
        }
        internal override bool Create()
        {
            bool bResult = true;

            bResult &= base.Create();

            // Only the parameter is written here. m_bCryoPresent is filled only on the load path.
            bResult &= AssignParameterValue("CryoPresent", m_FixedConfig.CryoPresent.ToString());

            return bResult;
        }
        /************************************************************************/
        public InletFixedConfig(XmlNode FixedNode)
            : base(FixedNode)
        {
        }
        public override bool InitializeFromXml()
        {
            bool bResult = true;

            bResult &= base.InitializeFromXml();

            bResult &= GetParameterValueAsBool("CryoPresent",   out m_bCryoPresent);

            return bResult;
        }
    }
}
