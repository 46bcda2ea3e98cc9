/*
 * Holds an inlet's variable settings: cryo type, flow sensor auto-calibration, gas and septum
 * purge regulator auto-calibration. Create writes them from a GC_InletInfo as named text
 * parameters. InitializeFromXml reads them back into typed fields and turns the enum text into
 * values through GC7890Converter.
 */
using System.Xml;
using Agilent.Analytical.WS7890.Client;
using GC7890Client;

namespace GC7890ConfigHelper
{
    public class InletVariableConfig : VariableConfig
    {
        protected GC_InletInfo      m_VariableConfig;
        protected CryoTypeID        m_CryoType;
        protected int               m_FlowSensorAutoCal;
        protected GasID             m_Gas;
        protected int               m_SeptumPurgeRegulaterAutoCal;
        /************************************************************************/
        public InletVariableConfig(XmlNode VariableNode, GC_InletInfo VariableConfig)
            : base(VariableNode)
        {
            // Set only by the two-argument constructor. Create reads from it, so Create needs that
            // constructor.
            m_VariableConfig = VariableConfig;
        }
        internal override bool Create()
        {
            bool bResult = true;

            bResult &= base.Create();

            // Only the XML parameters are written. The protected fields keep their defaults until
            // InitializeFromXml runs. The enums are written as their member names.
            bResult &= AssignParameterValue("CryoType",                         m_VariableConfig.CryoType.ToString());
            bResult &= AssignParameterValue("FlowSensorAutoCal",                m_VariableConfig.FlowSensorAutoCal.ToString());
            bResult &= AssignParameterValue("Gas",                              m_VariableConfig.Gas.ToString());
            bResult &= AssignParameterValue("SeptumPurgeRegulaterAutoCal",      m_VariableConfig.SeptumPurgeRegulaterAutoCal.ToString());

            return bResult;
        }
        /************************************************************************/
        public InletVariableConfig(XmlNode FixedNode)
            : base(FixedNode)
        {
        }
        public override bool InitializeFromXml()
        {
            bool bResult = true;

            bResult &= base.InitializeFromXml();

            // Initialize member variables and parameter values from Xml
            string sTemp;
            // The same sTemp is reused for CryoType and Gas. Each converter call runs even if the
            // read before it returned false.
            bResult &= GetParameterValueAsString("CryoType",        out sTemp);
            m_CryoType = GC7890Converter.Get_CryoTypeID_FromString(sTemp);
          
            bResult &= GetParameterValueAsInt("FlowSensorAutoCal",  out m_FlowSensorAutoCal);

            bResult &= GetParameterValueAsString("Gas",             out sTemp);
            m_Gas = GC7890Converter.Get_GasID_FromString(sTemp);

            bResult &= GetParameterValueAsInt("SeptumPurgeRegulaterAutoCal",    out m_SeptumPurgeRegulaterAutoCal);

            return bResult;

        }

    }
}
