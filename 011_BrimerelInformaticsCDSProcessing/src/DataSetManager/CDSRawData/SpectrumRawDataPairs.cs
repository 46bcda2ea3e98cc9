/*
 * Extends RawDataPairs with Start, Stop and Step values kept next to the pair array; nothing in
 * this class derives them from the pairs or checks them against NumOfPoints.
 */
using System;
using System.Xml.Serialization;

namespace Brimerel.Informatics.CDS.Processing.DataSetManager.CDSRawData
{
    [Serializable]
    class SpectrumRawDataPairs : RawDataPairs
    {
        //
        // Extra information on the MassScan that sets the next m_RawDataPairs
        //

        private double m_dStart;
        private double m_dStep;
        private double m_dStop;

        public double Start
        {
            get { return m_dStart; }
            set { m_dStart = value; }
        }
        public double Stop
        {
            get { return m_dStop; }
            set { m_dStop = value; }
        }
        public double Step
        {
            get { return m_dStep; }
            set { m_dStep = value; }
        }

 
        /// <summary>
        /// The base class sizes the array, and its slots stay null until filled.
        /// </summary>
        public SpectrumRawDataPairs(int NumOfPoints) : base(NumOfPoints) {}

    }
}
