/*
 * Holds an injector's variable settings: solvent mode, syringe volume and whether a syringe volume
 * is specified. Create copies these from an ALSInjectorVariableInfo into fields and writes each as
 * a named parameter. InitializeFromXml reads the same three parameters back from the node. Only
 * SyringeVolume is exposed publicly.
 */
using System.Xml;
using System.Globalization;
using Agilent.Analytical.WS7890.Client;
using GC7890Client;

namespace GC7890ConfigHelper
{
    public class InjectorVariableConfig : VariableConfig
    {
        /// <summary>
        /// Assigned only by the two-argument constructor, which Create depends on. Unlike the fixed
        /// config, the base constructor receives only the node.
        /// </summary>
        protected ALSInjectorVariableInfo   m_VariableConfig;
        protected bool                      m_bSyringeVolumeSpecified;
        protected int                       m_SolventMode;
        private   double                    m_SyringeVolume;
        public double                       SyringeVolume
        {
            get {   return m_SyringeVolume;}
        }

        /************************************************************************/
        public InjectorVariableConfig(XmlNode VariableNode, ALSInjectorVariableInfo VariableConfig)
            : base(VariableNode)
        {
            m_VariableConfig = VariableConfig;
        }
        internal override bool Create()
        {
            bool bResult = true;

            bResult &= base.Create();

            // The values are copied into fields as well as written out, so the SyringeVolume
            // getter works without a reload. The volume uses the invariant culture, while the int
            // and the bool use a plain ToString().
            m_SolventMode    = m_VariableConfig.SolventMode;
            m_SyringeVolume  = m_VariableConfig.SyringeVolume;
            m_bSyringeVolumeSpecified    = m_VariableConfig.SyringeVolumeSpecified;

            bResult &= AssignParameterValue("SolventMode",              m_VariableConfig.SolventMode.ToString());
            bResult &= AssignParameterValue("SyringeVolume",            m_VariableConfig.SyringeVolume.ToString(CultureInfo.InvariantCulture));
            bResult &= AssignParameterValue("SyringeVolumeSpecified",   m_VariableConfig.SyringeVolumeSpecified.ToString());

            return bResult;
        }
        /************************************************************************/
        public InjectorVariableConfig(XmlNode FixedNode)
            : base(FixedNode)
        {
        }
        /// <summary>
        /// All three reads run even if one fails. The method returns true only if the base part and
        /// every read succeed.
        /// </summary>
        public override bool InitializeFromXml()
        {
            bool bResult = true;

            bResult &= base.InitializeFromXml();
            
            bResult &= GetParameterValueAsBool("SyringeVolumeSpecified",    out m_bSyringeVolumeSpecified);
            bResult &= GetParameterValueAsInt("SolventMode",                out m_SolventMode);
            bResult &= GetParameterValueAsDouble("SyringeVolume",               out m_SyringeVolume);

            return bResult;
        }
    }
}
