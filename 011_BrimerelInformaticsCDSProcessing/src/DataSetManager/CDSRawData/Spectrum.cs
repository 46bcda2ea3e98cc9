/*
 * Holds one spectrum's header values and data points in memory and converts between them and a
 * CDSCommFileSpectrumDataBlock. The block constructor is used when reading: it copies each header
 * field and keeps the block's data array reference. The parameterless constructor is for new
 * spectra from Spectra.CreateSpectrum, whose values are set through the properties.
 * ToSpectrumDataBlock then builds the block that Spectra writes.
 */
using Brimerel.Informatics.CDS.Core.Server.RawData;
using System.Xml.Serialization;

namespace Brimerel.Informatics.CDS.Processing.DataSetManager.CDSRawData
{
    /// <summary>
    /// Hold the values associated with a spectrum.
    /// </summary>
    internal class Spectrum
    {
        private uint _count;
        private double _yMin;
        private double _yMax;
        private double _yFSDMin;
        private double _yFSDMax;
        private double _RT;
        private double _TIC;
        private double _BPI;
        private double _BPM;

        private double[] _data;
        
        internal Spectrum(CDSCommFileSpectrumDataBlock spectrumData)
        {
            _yMin = spectrumData.m_dYMin;
            _yMax = spectrumData.m_dYMax;
            _yFSDMin = spectrumData.m_dYFsdMin;
            _yFSDMax = spectrumData.m_dYFsdMAX;
            _RT = spectrumData.m_dRT;
            _TIC = spectrumData.m_dTIC;
            _BPI = spectrumData.m_dBPI;
            _BPM = spectrumData.m_dBPM;
            _count = (uint)spectrumData.m_dwDataPointCount;
            // Only the array reference is stored, so changes made through Data, such as the
            // in-place division by 1000 in Spectra.GetSpectrumAtRT, act on the same array the
            // block holds.
            _data = spectrumData.m_dataPoints;
        }

        /// <summary>
        /// All values start at zero and Data starts null until the caller assigns it.
        /// </summary>
        internal Spectrum()
        {
        }

        public double yMin
        {
            get { return _yMin; }
            set { _yMin = value; }
        }

        public double yMax
        {
            get { return _yMax; }
            set { _yMax = value; }
        }

        public double yFSDMin
        {
            get { return _yFSDMin; }
            set { _yFSDMin = value; }
        }

        public double yFSDMax
        {
            get { return _yFSDMax; }
            set { _yFSDMax = value; }
        }

        public double RT
        {
            get { return _RT; }
            set { _RT = value; }
        }

        public double TIC
        {
            get { return _TIC; }
            set { _TIC = value; }
        }

        public double BPI
        {
            get { return _BPI; }
            set { _BPI = value; }
        }

        public double BPM
        {
            get { return _BPM; }
            set { _BPM = value; }
        }

        public uint Count
        {
            get
            {
                // Count comes from the array length, not from the point count read from the block,
                // and a spectrum with no Data reports 0.
                if (_data == null)
                    return 0;
                return (uint)_data.Length;
            }
        }

        public double[] Data
        {
            get { return _data; }
            set { _data = value; }
        }

        internal CDSCommFileSpectrumDataBlock ToSpectrumDataBlock()
        {
            CDSCommFileSpectrumDataBlock commSpectrumDataBlock = new CDSCommFileSpectrumDataBlock();
            commSpectrumDataBlock.m_dYMin = _yMin;
            commSpectrumDataBlock.m_dYMax = _yMax;
            commSpectrumDataBlock.m_dYFsdMin = _yFSDMin;
            commSpectrumDataBlock.m_dYFsdMAX = _yFSDMax;
            commSpectrumDataBlock.m_dRT = _RT;
            commSpectrumDataBlock.m_dTIC = _TIC;
            commSpectrumDataBlock.m_dBPI = _BPI;
            commSpectrumDataBlock.m_dBPM = _BPM;
            // Data must be set before this call: a null array throws NullReferenceException here,
            // and the written point count always equals the array length.
            commSpectrumDataBlock.m_dwDataPointCount = _data.Length;
            commSpectrumDataBlock.m_dataPoints = _data;

            return commSpectrumDataBlock;
        }
    }
}
