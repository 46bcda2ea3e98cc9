/*
 * Mirrors a detector's variable settings (lit offset, three gas names, bead voltage and
 * electrometer-only flag) as read-only properties. On the firmware path, Create copies them from a
 * VariableConfigurationDetector into the fields and writes each one to a named parameter. On the
 * other path, InitializeFromXml reads the same parameter names back.
 */
using System.Xml;
using System.Globalization;
using Agilent.Analytical.WS7890.Client;

namespace GC7890ConfigHelper
{
    public class DetectorVariableConfig : VariableConfig
    {
        // data 
        #region Data
        protected VariableConfigurationDetector m_VariableConfig;
        private double m_LitOffset;
        private string m_FuelGas;
        private string m_UtilityGas;
        private string m_MakeupGas;
        private double m_BeadVoltage;
        private bool m_ElectrometerOnly;
        #endregion
        #region Accessor
        public double LitOffset
        {
            get
            {
                return m_LitOffset;
            }
        }
        public string FuelGas
        {
            get
            {
                return m_FuelGas;
            }
        }
        public string UtilityGas
        {
            get
            {
                return m_UtilityGas;
            }
        }
        public string MakeupGas
        {
            get
            {
                return m_MakeupGas;
            }
        }
        public double BeadVoltage
        {
            get
            {
                return m_BeadVoltage;
            }
        }
        public bool ElectrometerOnly
        {
            get
            {
                return m_ElectrometerOnly;
            }
        }
        #endregion

        #region Constructor 
        public DetectorVariableConfig(XmlNode VariableNode, VariableConfigurationDetector VariableConfig)
            :base(VariableNode)
        {
            m_VariableConfig = VariableConfig;
        }

        internal override bool Create()
        {
            bool bSuccess=true;
            // The base section is created first; all later writes still run if it fails, since the
            // results are combined with &=.
            bSuccess &= base.Create();

            m_LitOffset = m_VariableConfig.LitOffset;
            // Gas values are kept as the ToString text of the source values, so they are written
            // and read back as strings.
            m_FuelGas = m_VariableConfig.FuelGas.ToString();
            m_UtilityGas = m_VariableConfig.UtilityGas.ToString();
            m_MakeupGas = m_VariableConfig.MakeupGas.ToString();
            m_BeadVoltage = m_VariableConfig.BeadVoltage;
            m_ElectrometerOnly = m_VariableConfig.ElectrometerOnly;

            // Doubles use the invariant culture, so 1.5 is written as "1.5"; the bool is written
            // by bool.ToString as True or False.
            bSuccess &= AssignParameterValue("LitOffset", m_LitOffset.ToString(CultureInfo.InvariantCulture));
            bSuccess &= AssignParameterValue("FuelGas", m_FuelGas);
            bSuccess &= AssignParameterValue("UtilityGas", m_UtilityGas);
            bSuccess &= AssignParameterValue("MakeupGas", m_MakeupGas);
            bSuccess &= AssignParameterValue("BeadVoltage", m_BeadVoltage.ToString(CultureInfo.InvariantCulture));
            bSuccess &= AssignParameterValue("ElectrometerOnly", m_ElectrometerOnly.ToString());

            return bSuccess;
        }

        #endregion

        #region Constructor for non-firmware create
        /// <summary>
        /// Non-firmware path: m_VariableConfig stays null and the fields stay at their defaults
        /// until InitializeFromXml runs.
        /// </summary>
        public DetectorVariableConfig(XmlNode FixedNode)
            : base(FixedNode)
        {
        }

        public override bool InitializeFromXml()
        {
            bool bSuccess = true;

            bSuccess &= base.InitializeFromXml();

            // Reads use the same parameter names that Create writes; each read runs even if an
            // earlier one failed.
            bSuccess &= GetParameterValueAsDouble("LitOffset", out m_LitOffset);
            bSuccess &= GetParameterValueAsString("FuelGas", out m_FuelGas);
            bSuccess &= GetParameterValueAsString("UtilityGas", out m_UtilityGas);
            bSuccess &= GetParameterValueAsString("MakeupGas", out m_MakeupGas);
            bSuccess &= GetParameterValueAsDouble("BeadVoltage", out m_BeadVoltage);
            bSuccess &= GetParameterValueAsBool("ElectrometerOnly", out m_ElectrometerOnly);

            return bSuccess;
        }

        #endregion
    }

}
