/*
 * Holds the extended, per-instance settings of an auxiliary EPC: its index and its pressure and
 * pressure-rate limits. Create writes only the index into the extended node. InitializeFromXml
 * reads the index and all six limits back. Each property setter updates its field and writes the
 * new value as an invariant-culture string, so the field and the XML stay in step.
 */
using System;
using System.Xml;
using System.Globalization;

using Agilent.Analytical.WS7890.Client;

namespace GC7890ConfigHelper
{
    public class AuxEPCExtendedConfig : ExtendedConfig
    {
        #region Construction/Initialization

        /// <summary>
        /// The index is kept for Create and for the device name; this constructor itself writes no
        /// parameter.
        /// </summary>
        public AuxEPCExtendedConfig(XmlNode ExtendedNode, int Index) : base(ExtendedNode)
        {
            m_Index = Index;
        }

        override internal bool Create()
        {
        	bool bSuccess = true;
            // The base part is created first and Index is added to it; the pressure limits are not
            // written here.
            bSuccess &= base.Create();

            // store further Information
            bSuccess &= AssignParameterValue("Index", m_Index.ToString());

            return bSuccess;
        }

        public override bool InitializeFromXml()
        {
       		bool bSuccess = true;

    		bSuccess &= base.InitializeFromXml();

            // Every read runs even if an earlier one failed, so a missing parameter makes the
            // result false without skipping the rest. m_Index is replaced by the stored value.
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
            // Like every setter here, this one writes with invariant culture, so a double such as
            // 1.5 is stored as "1.5" on any locale rather than "1,5".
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
        /// Numbers devices from one: index 0 gives "AuxPress1" and index 2 gives "AuxPress3".
        /// </summary>
        override protected string BuildDeviceName()
        {
            return "AuxPress" + (m_Index + 1);
        }

        #endregion

        #region Members

        /// <summary>
        /// Zero-based; set by the constructor or the Index setter, or read from XML by
        /// InitializeFromXml.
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
    } // AuxEPCExtendedConfig
} // namespace GC7890ConfigHelper
