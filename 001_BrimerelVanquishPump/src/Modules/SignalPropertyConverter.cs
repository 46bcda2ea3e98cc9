/*
 * Feeds one double property from signal arrays: Update takes the newest sample of a packet whose
 * header matches, divides it by a conversion factor, and Clear empties the property.
 */
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Pump.Modules
{
    class SignalPropertyConverter
    {
        private IDoubleProperty m_prop;
        private double m_conversionFactor;
        private string m_signalHeader;

        internal SignalPropertyConverter(IDoubleProperty prop, double factor, string signalHeader)
        {
            m_prop = prop;
            m_conversionFactor = factor;
            m_signalHeader = signalHeader;
        }

        internal void Update(string header, int[] array)
        {
            if (m_signalHeader.CompareTo(header) == 0)
            {
                // A null or empty array leaves the property unchanged; otherwise only the last
                // element counts, e.g. [900, 1234] with factor 10 gives 123.4.
                if (array != null && array.Length > 0)
                {
                    // divide by conversion factor to get bar
                    double newValue = array[array.Length - 1] / m_conversionFactor;
                    m_prop.Update(newValue);
                }
            }
        }

        internal void Clear()
        {
            if (m_prop != null)
                m_prop.Update(null);
        }
    }
}
