/*
 * Wraps a fixed-size array of RawDataPair and can print it to the console as x,y lines.
 */
using System;
using System.Xml.Serialization;

namespace Brimerel.Informatics.CDS.Processing.DataSetManager.CDSRawData
{
    [Serializable]
    class RawDataPairs
    {
        private RawDataPair[] _RawDataPairs;

        public RawDataPair[] RawData
        {
            get { return _RawDataPairs; }
        }

        public RawDataPairs(int NumOfPoints)
        {
            // Slots start null and callers fill them through RawData, which returns this same
            // array.
            _RawDataPairs = new RawDataPair[NumOfPoints];
        }

        /// <summary>
        /// Writes the Raw Data frame to the console in csv format. 
        /// </summary>
        public void WriteCsvToConsole()
        {
            // Every slot must be filled first, because a null entry throws NullReferenceException
            // here.
            foreach (RawDataPair dataPair in RawData)
            {
                Console.WriteLine("{0},{1}", dataPair.x, dataPair.y);
            }
        }
    }
}
