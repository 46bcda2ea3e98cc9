/*
 * Holds a column's limits for pressure, flow, diameter, length, film thickness and two rate
 * maxima, plus its index, all in the Extended section. Each setter updates its field and
 * immediately writes the matching Parameter, formatting doubles with the invariant culture so
 * InitializeFromXml parses them back unchanged. Create writes only the inherited name and
 * installed values plus the index. The limits keep whatever the template holds until they are set.
 * InitializeFromXml reads the index and all twelve limits, and reports false if any is missing.
 */
using System;
using System.Xml;
using System.Globalization;

namespace GC7890ConfigHelper
{
    public class ColumnExtendedConfig : ExtendedConfig
    {
        /// <summary>
        /// Zero-based column position; -1 for an instance built for reloading, until
        /// InitializeFromXml replaces it.
        /// </summary>
        int m_Index;

        /// <summary>
        /// Cached copies of the section's parameters; they start at 0 and match the XML only after
        /// a setter or InitializeFromXml has run.
        /// </summary>
        double m_MinPressure;
        double m_MaxPressure;
        double m_MinFlow;
        double m_MaxFlow;
        double m_MinDiameter;
        double m_MaxDiameter;
        double m_MinLength;
        double m_MaxLength;
        double m_MinFilmThickness;
        double m_MaxFilmThickness;
        double m_MaxPressureRate;
        double m_MaxFlowRate;

        #region "public properties"

        public int Index
        {
            get { return m_Index; }
            set
            {
                m_Index = value;
                // Written with int.ToString and read back by Int32.Parse, both in the current
                // culture.
                AssignParameterValue("Index", m_Index.ToString());
            }
        }

        public double MinPressure
        {
            get { return m_MinPressure; }
            set
            {
                m_MinPressure = value;
                // The invariant culture keeps "." as the separator, so 1.5 is stored as "1.5",
                // never "1,5", and reloads correctly.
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

        public double MinFlow
        {
            get { return m_MinFlow; }
            set
            {
                m_MinFlow = value;
                AssignParameterValue("MinFlow", m_MinFlow.ToString(CultureInfo.InvariantCulture));
            }
        }

        public double MaxFlow
        {
            get { return m_MaxFlow; }
            set
            {
                m_MaxFlow = value;
                AssignParameterValue("MaxFlow", m_MaxFlow.ToString(CultureInfo.InvariantCulture));
            }
        }

        public double MinDiameter
        {
            get { return m_MinDiameter; }
            set
            {
                m_MinDiameter = value;
                AssignParameterValue("MinDiameter", m_MinDiameter.ToString(CultureInfo.InvariantCulture));
            }
        }

        public double MaxDiameter
        {
            get { return m_MaxDiameter; }
            set
            {
                m_MaxDiameter = value;
                AssignParameterValue("MaxDiameter", m_MaxDiameter.ToString(CultureInfo.InvariantCulture));
            }
        }

        public double MinLength
        {
            get { return m_MinLength; }
            set
            {
                m_MinLength = value;
                AssignParameterValue("MinLength", m_MinLength.ToString(CultureInfo.InvariantCulture));
            }
        }

        public double MaxLength
        {
            get { return m_MaxLength; }
            set
            {
                m_MaxLength = value;
                AssignParameterValue("MaxLength", m_MaxLength.ToString(CultureInfo.InvariantCulture));
            }
        }

        public double MinFilmThickness
        {
            get { return m_MinFilmThickness; }
            set
            {
                m_MinFilmThickness = value;
                AssignParameterValue("MinFilmThickness", m_MinFilmThickness.ToString(CultureInfo.InvariantCulture));
            }
        }

        public double MaxFilmThickness
        {
            get { return m_MaxFilmThickness; }
            set
            {
                m_MaxFilmThickness = value;
                AssignParameterValue("MaxFilmThickness", m_MaxFilmThickness.ToString(CultureInfo.InvariantCulture));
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

        public double MaxFlowRate
        {
            get { return m_MaxFlowRate; }
            set
            {
                m_MaxFlowRate = value;
                AssignParameterValue("MaxFlowRate", m_MaxFlowRate.ToString(CultureInfo.InvariantCulture));
            }
        }

        #endregion

        /// <summary>
        /// The index must be known before Create, because the base Create calls BuildDeviceName,
        /// which derives the name from it.
        /// </summary>
        public ColumnExtendedConfig(XmlNode ExtendedNode, int index) : base(ExtendedNode) 
        {
            m_Index = index;
        }
        /// <summary>
        /// -1 marks an index that isn't known yet; InitializeFromXml overwrites it from the XML.
        /// </summary>
        public ColumnExtendedConfig(XmlNode ExtendedNode) : this( ExtendedNode, -1) 
        {
        }

        /// <summary>
        /// base.Create runs first and names the device from m_Index, so index 0 gives "Column1". A
        /// missing Index parameter still makes the result false even though the name was written.
        /// </summary>
        internal override bool Create()
        {
            bool bCreateSuccessful = true;

            bCreateSuccessful &= base.Create();

            bCreateSuccessful &= AssignParameterValue("Index", m_Index.ToString());

            return bCreateSuccessful;
        }
 
#region other stuff

        public override bool InitializeFromXml()
        {
            bool bCreateSuccessful = true;

            bCreateSuccessful &= base.InitializeFromXml();

            // Each read uses &=, so a missing parameter doesn't stop the remaining reads; that
            // field is left at -1 and the overall result becomes false.
            bCreateSuccessful &= GetParameterValueAsInt("Index", out m_Index);

            bCreateSuccessful &= GetParameterValueAsDouble("MinPressure", out m_MinPressure);
            bCreateSuccessful &= GetParameterValueAsDouble("MaxPressure", out m_MaxPressure);
            bCreateSuccessful &= GetParameterValueAsDouble("MinFlow", out m_MinFlow);
            bCreateSuccessful &= GetParameterValueAsDouble("MaxFlow", out m_MaxFlow);
            bCreateSuccessful &= GetParameterValueAsDouble("MinDiameter", out m_MinDiameter);
            bCreateSuccessful &= GetParameterValueAsDouble("MaxDiameter", out m_MaxDiameter);
            bCreateSuccessful &= GetParameterValueAsDouble("MinLength", out m_MinLength);
            bCreateSuccessful &= GetParameterValueAsDouble("MaxLength", out m_MaxLength);
            bCreateSuccessful &= GetParameterValueAsDouble("MinFilmThickness", out m_MinFilmThickness);
            bCreateSuccessful &= GetParameterValueAsDouble("MaxFilmThickness", out m_MaxFilmThickness);

            bCreateSuccessful &= GetParameterValueAsDouble("MaxPressureRate", out m_MaxPressureRate);
            bCreateSuccessful &= GetParameterValueAsDouble("MaxFlowRate", out m_MaxFlowRate);

            return bCreateSuccessful;
        }

        /// <summary>
        /// Converts the zero-based index to a one-based label: index 2 gives "Column3", and the
        /// default -1 gives "Column0".
        /// </summary>
        protected override string BuildDeviceName()
        {
            return "Column" + (m_Index + 1).ToString();
        }

#endregion


    }
}
