/*
 * Holds a heater's five fixed settings: GC configuration flag, position, power, cryo-valve flag
 * and cryo valve. Built from a library HeaterFixedInfo, Create() copies each value into its field
 * and hands it as text to AssignParameterValue by name. Built from XML alone, InitializeFromXml()
 * reads the same five names back into the fields. The names on both sides must match, or the value
 * is lost on a round trip.
 */
using Agilent.Analytical.WS7890.Client;
using System.Xml;

namespace GC7890ConfigHelper
{
    public class HeaterFixedConfig : FixedConfig
    {
        /// <summary>
        /// Source object for Create(). It stays null when the XML-only constructor is used, so
        /// Create() must not be called on such an instance.
        /// </summary>
        protected HeaterFixedInfo m_FixedConfig;
        #region parameter field declarations

        protected bool m_bConfiguredForGC;
        protected int m_Position;
        protected double m_Power;
        protected bool m_bCryoValveSpecified;
        protected int m_CryoValve;
        #endregion parameter field declarations

        #region parameter properties

        public bool ConfiguredForGC
        {
            get { return m_bConfiguredForGC; }
            set
            {
                m_bConfiguredForGC = value;
                // Keeps the stored parameter in step with the field. ConfiguredForGC is the only
                // setting here with a public setter; the others change only through Create or
                // InitializeFromXml.
                AssignParameterValue("ConfiguredForGC", m_bConfiguredForGC.ToString());
            }
        }

        #endregion parameter properties

        // constructor that creates the fixed configuration from an object created by Lib_WS7890
        public HeaterFixedConfig(System.Xml.XmlNode FixedNode, HeaterFixedInfo FixedConfig)
            : base(FixedNode)
        {
            m_FixedConfig = FixedConfig;
        }

        internal override bool Create()
        {
            bool bSuccess = true;
            // &= evaluates every call even after one returns false, so all five parameters are
            // still written, and the result is true only if every step returned true.
            bSuccess &= base.Create();

            m_bConfiguredForGC = m_FixedConfig.ConfiguredForGC;
            m_Position = m_FixedConfig.Position;
            m_Power = m_FixedConfig.Power;
            m_bCryoValveSpecified = m_FixedConfig.CryoValveSpecified;
            m_CryoValve = m_FixedConfig.CryoValve;

            bSuccess &= AssignParameterValue("ConfiguredForGC", m_FixedConfig.ConfiguredForGC.ToString());
            bSuccess &= AssignParameterValue("Position", m_FixedConfig.Position.ToString());
            // Invariant culture fixes the decimal point, so a power of 1.5 is stored as "1.5" even
            // on a machine whose culture writes "1,5".
            bSuccess &= AssignParameterValue("Power", m_FixedConfig.Power.ToString(System.Globalization.CultureInfo.InvariantCulture));
            bSuccess &= AssignParameterValue("CryoValveSpecified", m_FixedConfig.CryoValveSpecified.ToString());
            bSuccess &= AssignParameterValue("CryoValve", m_FixedConfig.CryoValve.ToString());

            return bSuccess;
        }

        // constructor that creates the fixed configuration from xml
        public HeaterFixedConfig(System.Xml.XmlNode FixedNode) : base(FixedNode)
        { }

        // Initialize all fields from XML
        public override bool InitializeFromXml()
        {
            bool bSuccess = true;

            // The base class reads its own data first. Each field lookup then runs even if an
            // earlier one failed.
            bSuccess &= base.InitializeFromXml();
            bSuccess &= GetParameterValueAsBool("ConfiguredForGC", out m_bConfiguredForGC);
            bSuccess &= GetParameterValueAsInt("Position", out m_Position);
            bSuccess &= GetParameterValueAsDouble("Power", out m_Power);
            bSuccess &= GetParameterValueAsBool("CryoValveSpecified", out m_bCryoValveSpecified);
            bSuccess &= GetParameterValueAsInt("CryoValve", out m_CryoValve);

            return bSuccess;
        }
    }
}
