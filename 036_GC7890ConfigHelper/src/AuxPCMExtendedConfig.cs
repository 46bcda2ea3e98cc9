/*
 * Holds the extended settings of an auxiliary PCM: its index and its pressure and pressure-rate
 * limits. Create writes only the index. InitializeFromXml reads the index and all six limits back.
 * Each setter updates its field and writes the value as an invariant-culture string, keeping the
 * field and the XML in step. The index also determines the device name through a fixed table.
 */
using System;
using System.Xml;
using System.Globalization;

using Agilent.Analytical.WS7890.Client;

namespace GC7890ConfigHelper
{
    public class AuxPCMExtendedConfig : ExtendedConfig
    {
        #region Construction/Initialization

        /// <summary>
        /// Keeps the index for Create and for BuildDeviceName; this constructor writes no parameter
        /// itself.
        /// </summary>
        public AuxPCMExtendedConfig(XmlNode ExtendedNode, int Index) : base(ExtendedNode)
        {
            m_Index = Index;
        }

        override internal bool Create()
        {
            bool bSuccess = true;
            // The base part comes first, then the index is added; the limits are not written here.
            bSuccess &= base.Create();

            // store further Information
            bSuccess &= AssignParameterValue("Index", m_Index.ToString());

            return bSuccess;
        }

        public override bool InitializeFromXml()
        {
            bool bSuccess = true;

            bSuccess &= base.InitializeFromXml();

            // All reads run even after a failure, and the result is false if any failed; m_Index
            // takes the stored value.
            bSuccess &= GetParameterValueAsInt("Index", out m_Index);
            bSuccess &= GetParameterValueAsDouble("MinPressure", out m_MinPressure);
            bSuccess &= GetParameterValueAsDouble("MaxPressure", out m_MaxPressure);
            bSuccess &= GetParameterValueAsDouble("GuiMinPressure", out m_GuiMinPressure);
            bSuccess &= GetParameterValueAsDouble("GuiMaxPressure", out m_GuiMaxPressure);
            bSuccess &= GetParameterValueAsDouble("MinPressureRate", out m_MinPressureRate);
            bSuccess &= GetParameterValueAsDouble("MaxPressureRate", out m_MaxPressureRate);

            return bSuccess;
        }

        #endregion

        #region Member Access

        public int Index
        {
            get { return m_Index; }
            // Invariant culture keeps the text independent of the machine's locale, so 2.5 is
            // written as "2.5".
            set
            {
                m_Index = value;
                AssignParameterValue("Index", m_Index.ToString(CultureInfo.InvariantCulture));
            }
        }
        public double MinPressure
        {
            get { return m_MinPressure; }
            set
            {
                m_MinPressure = value;
                AssignParameterValue("MinPressure", m_MinPressure.ToString(CultureInfo.InvariantCulture));
            }
        }
        public double MaxPressure
        {
            get { return m_MaxPressure; }
            set
            {
                m_MaxPressure = value;
                AssignParameterValue("MaxPressure", m_MaxPressure.ToString(CultureInfo.InvariantCulture));
            }
        }
        public double GuiMinPressure
        {
            get { return m_GuiMinPressure; }
            set
            {
                m_GuiMinPressure = value;
                AssignParameterValue("GuiMinPressure", m_GuiMinPressure.ToString(CultureInfo.InvariantCulture));
            }
        }
        public double GuiMaxPressure
        {
            get { return m_GuiMaxPressure; }
            set
            {
                m_GuiMaxPressure = value;
                AssignParameterValue("GuiMaxPressure", m_GuiMaxPressure.ToString(CultureInfo.InvariantCulture));
            }
        }
        public double MinPressureRate
        {
            get { return m_MinPressureRate; }
            set
            {
                m_MinPressureRate = value;
                AssignParameterValue("MinPressureRate", m_MinPressureRate.ToString(CultureInfo.InvariantCulture));
            }
        }
        public double MaxPressureRate
        {
            get { return m_MaxPressureRate; }
            set
            {
                m_MaxPressureRate = value;
                AssignParameterValue("MaxPressureRate", m_MaxPressureRate.ToString(CultureInfo.InvariantCulture));
            }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Indices 0 to 5 map to fixed names in pairs: even indices give "PCM_", odd ones
        /// "AuxPCM_", and each pair shares a letter A, B or C, so index 3 gives "AuxPCM_B". Any
        /// other index, including a negative one, falls to the default branch, where 6 gives
        /// "PCM_7" and -1 gives "PCM_0".
        /// </summary>
        override protected string BuildDeviceName()
        {
            string sDeviceName=string.Empty;

            switch (m_Index)
            {
                case 0:
                    sDeviceName="PCM_A";
                    break;

                case 1:
                    sDeviceName="AuxPCM_A";
                    break;

                case 2:
                    sDeviceName="PCM_B";
                    break;

                case 3:
                    sDeviceName="AuxPCM_B";
                    break;

                case 4:
                    sDeviceName="PCM_C";
                    break;

                case 5:
                    sDeviceName="AuxPCM_C";
                    break;

                default:
                    sDeviceName = "PCM_" + (m_Index + 1);
                    break;
            }
            return sDeviceName;
        }

        #endregion

        #region Members

        /// <summary>
        /// Zero-based index, set by the constructor or setter, or read from XML.
        /// </summary>
        private int m_Index;

        // Read Only Parameters
        private double m_MinPressure;
        private double m_MaxPressure;
        private double m_GuiMinPressure;
        private double m_GuiMaxPressure;
        private double m_MinPressureRate;
        private double m_MaxPressureRate;

        #endregion
    } // AuxPCMExtendedConfig
} // namespace GC7890ConfigHelper
