/*
 * Stores one x,y point of a raw data trace as two doubles with plain get and set properties, and
 * is the element type of the pair arrays used in this namespace.
 */
using System;
using System.Xml.Serialization;

namespace Brimerel.Informatics.CDS.Processing.DataSetManager.CDSRawData
{
    [Serializable]
    class RawDataPair
    {
        private double m_x;
        private double m_y;

        public RawDataPair(double _x, double _y)
        {
            x = _x;
            y = _y;
        }

        public double x
        {
            get { return m_x; }
            set { m_x = value; }
        }
        public double y
        {
            get { return m_y; }
            set { m_y = value; }
        }
    }
}
