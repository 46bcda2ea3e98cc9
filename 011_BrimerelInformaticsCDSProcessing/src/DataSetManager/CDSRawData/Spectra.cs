using System;
using Brimerel.Informatics.CDS.Core.Server.RawData;
using System.IO;
using Brimerel.Informatics.CDS.Processing.Common;
using Brimerel.Informatics.CDS.Processing.CDSMathsUtilities;

namespace Brimerel.Informatics.CDS.Processing.DataSetManager.CDSRawData
{
    /// <summary>
    /// Contains all the spectra in a Spectral Raw Data file and provides methods to access and create spectra.
    /// </summary>
    internal class Spectra : IDisposable, ISynchronizable
    {
        /// <summary>
        /// Constructs an instance of a spectra object from the specified stream.
        /// </summary>
        /// <param name="stream">A seekable stream.</param>
        /// <param name="writeMode">Supply true to write new spectra to this stream.</param>
        public Spectra(Stream stream, bool writeMode)
        {
            // Only write mode creates the pending header that the property setters fill and Close
            // writes. In read mode no header object exists, so the setters need write mode.
            m_writeMode = writeMode;
            if (writeMode)
            {
                m_ds2kRawDataFile = new DS2KRawData(stream, true);
                m_spectralHeader = new CDSCommFileSpectralHeader();
            }
            else
            {
                m_ds2kRawDataFile = new DS2KRawData(stream);
            }
        }

        #region Destructor, dispose and finalize methods

        /// <summary>
        /// Finalizes this instance.
        /// </summary>
        ~Spectra() { Dispose(false); }

        #endregion

        #region Methods
        /// <summary>
        /// Gets the syncronization object used by this instance of the <see cref="Spectra"/> class.
        /// </summary>
        public object GetSyncObject()
        {
            // Locking on the file helper's object shares one lock with any other code that locks
            // through the same helper.
            return m_ds2kRawDataFile.GetSyncObject();
        }


        #endregion

        #region Properties

        /// <summary>
        /// Gets the number of spectra in this file.
        /// </summary>
        /// <value>This value will be 0 if newly created and 1 or more once the Close value has been called.</value>
        public uint Count
        {
            get
            {
                lock (GetSyncObject())
                {
                    return (uint)m_ds2kRawDataFile.SpectrumCount;
                }
            }
        }

        /// <summary>
        /// Gets or sets the X-factor of the spectra.
        /// </summary>
        public double xFactor
        {
            get
            {
                lock (GetSyncObject())
                {
                    return m_ds2kRawDataFile.SpectralHeader.m_dXFactor;
                }
            }

            set
            {
                // Setters fill the pending header to be written. Getters read the file's header
                // instead, so the two can differ before Close.
                m_spectralHeader.m_dXFactor = value;
            }
        }

        /// <summary>
        /// Gets or sets the minimum X value of the spectra.
        /// </summary>
        public double xMin
        {
            get
            {
                lock (GetSyncObject())
                {
                    return m_ds2kRawDataFile.SpectralHeader.m_dXMin;
                }
            }

            set
            {
                m_spectralHeader.m_dXMin = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum X value of the spectra.
        /// </summary>
        public double xMax
        {
            get
            {
                lock (GetSyncObject())
                {
                    return m_ds2kRawDataFile.SpectralHeader.m_dXMax;
                }
            }

            set
            {
                m_spectralHeader.m_dXMax = value;
            }
        }

        /// <summary>
        /// Gets or sets the retention time spacing between spectra.
        /// </summary>
        public double RTSpacing
        {
            get
            {
                lock (GetSyncObject())
                {
                    return m_ds2kRawDataFile.SpectralHeader.m_dRTSpacing;
                }
            }

            set
            {
                m_spectralHeader.m_dRTSpacing = value;
            }
        }

        /// <summary>
        /// Gets or sets the acquisition time of the spectra.
        /// </summary>
        public long AcquTime
        {
            get
            {
                lock (GetSyncObject())
                {
                    return m_ds2kRawDataFile.SpectralHeader.m_dwStartTime;
                }
            }

            set
            {
                // The header field is an int, so the long is narrowed here.
                m_spectralHeader.m_dwStartTime = (int)value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether CRC calculated for all spectra read during this session were correct.
        /// </summary>
        public bool CRCFailed
        {
            get
            {
                lock (GetSyncObject())
                {
                    // Inverts the helper's flag: true means a CRC check failed.
                    return !m_ds2kRawDataFile.CRCIsValid;
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Creates a new spectrum to be written to the file.
        /// </summary>
        /// <remarks>The spectrum is not saved to file until the next spectrum is created
        /// or the instance is closed.</remarks>
        /// <param name="unused">temp value</param>
        public Spectrum CreateSpectrum(uint unused)
        {
            // Writes the previously created spectrum first, so at most one unsaved spectrum is
            // held at a time. Close writes the last one.
            SaveNewSpectrum();
            m_newSpectrum = new Spectrum();
            return m_newSpectrum;
        }

        /// <summary>
        /// Gets the <see cref="Spectrum"/> at the specified index.
        /// </summary>
        /// <value>The spectrum index.</value>
        public Spectrum this[uint spectrumIndex]
        {
            get
            {
                lock (GetSyncObject())
                {
                    CDSCommFileSpectrumDataBlock foundSpectrum = m_ds2kRawDataFile.GetSpectrumAtIndex((int)spectrumIndex);
                    // An index with no spectrum in the file gives null rather than an exception.
                    if (foundSpectrum == null)
                        return null;

                    return new Spectrum(foundSpectrum);
                }
            }
        }

        /// <summary>
        /// Closes the instance and saves the file.
        /// </summary>
        public void Close()
        {
            if (m_writeMode)
            {
                // Order matters: the last pending spectrum is written first, then the header, then
                // the file is closed. In read mode Close does nothing.
                SaveNewSpectrum();
                m_ds2kRawDataFile.WriteBlock(m_spectralHeader);
                m_ds2kRawDataFile.Close();
            }
        }


        /// <summary>
        /// Determines a spectrum index for the spectra with the specified retention time.
        /// </summary>
        /// <param name="RT">The retention time.</param>
        /// <param name="actualRT">Gets theactual retention time of the spectrum.</param>
        /// <param name="index">Gets the index of the spectrum. Use this index to search for the spectrum in the Spectral Raw Data file.</param>
        public void RetentionTimeToIndex(double RT, out double actualRT, out uint index)
        {
            // Retention time out of range
            int maxIndex = (int)Count - 1;
            // The first and last spectra are taken as the lowest and highest retention times. An
            // RT outside them throws ArgumentOutOfRangeException.
            double maxRT = this[(uint)maxIndex].RT;
            double minRT = this[0].RT;
            if ((RT > maxRT) || (RT < minRT))
                throw new ArgumentOutOfRangeException();

            // Basic trial-and-error calcualtion of RT
            int i = 0;
            if (Count == 1)
            {
                Spectrum singleSpectrum = this[0];
                actualRT = singleSpectrum.RT;
                index = 0;
                return;
            }

            // Steps through the spectra by how many spacings RT lies from the current one. Example
            // with spectra at 0.0, 0.5, 1.0, 1.5 and RT 1.2: from i=0 the step is 1.2/0.5 = 2.4,
            // truncated to 2. At i=2 the step is 0.2/0.5 = 0.4, truncated to 0, so index 2 is
            // returned with actual RT 1.0.
            while (true)
            {
                int high;
                // At the last spectrum low and high are the same, so the step is zero and the last
                // index is returned.
                if (i >= maxIndex)
                {
                    i = maxIndex;
                    high = i;
                }
                else
                {
                    // A negative step can overshoot below the first spectrum, so the search
                    // restarts from index 0.
                    if (i < 0)
                    { i = 0; }
                    high = i + 1;
                }
                Spectrum lowSpectrum = this[(uint)i];
                double lowRT = lowSpectrum.RT;
                Spectrum highSpectrum = this[(uint)high];
                double highRT = highSpectrum.RT;
                // Equal neighbouring retention times would divide by zero. A step of zero instead
                // ends the search at the low spectrum.
                double newIndex = CDSMaths.Equal(lowRT, highRT) ? 0 : (RT - lowRT) /
                    (highRT - lowRT);
                // The cast truncates toward zero, so any step between -1 and 1 stops here, small
                // negative ones included.
                if ((int)newIndex == 0)
                {
                    actualRT = lowSpectrum.RT;
                    index = (uint)i;
                    return;
                }
                i += (int)newIndex;
            }
        }

        /// <summary>
        ///     Gets the spectrum at the specified retention time.
        /// </summary>
        /// <param name="RT">The retention time.</param>
        public Spectrum GetSpectrumAtRT(double RT)
        {
            double actualRT;
            uint index;
            RetentionTimeToIndex(RT, out actualRT, out index);

            Spectrum spectrum = this[index];

            double[] rawDataArray = spectrum.Data;

            // Divides in place the array the spectrum returns, so callers get each value divided
            // by 1000; for example, 2500 becomes 2.5.
            for (int i = 0, count = rawDataArray.Length; i < count; i++)
            {
                rawDataArray[i] /= 1000.0;
            }
            
            return spectrum;
        }

        private void SaveNewSpectrum()
        {
            if (m_newSpectrum != null)
            {
                m_ds2kRawDataFile.WriteBlock(m_newSpectrum.ToSpectrumDataBlock());
                // Cleared so a later save does not write the same spectrum twice.
                m_newSpectrum = null;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes the instance without saving it. Use <see cref="Close"/> to save the file before disposing.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The field is nulled after disposal, so repeated calls do nothing.
            if (m_ds2kRawDataFile != null)
            {
                m_ds2kRawDataFile.Dispose();
                m_ds2kRawDataFile = null;
            }
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Contains the file helper that does all the read/write operations to the Spectral Raw Data file.
        /// </summary>
        private DS2KRawData m_ds2kRawDataFile;
        private CDSCommFileSpectralHeader m_spectralHeader;
        /// <summary>
        /// The spectrum from the last CreateSpectrum call, not yet written. Null when nothing is
        /// pending.
        /// </summary>
        private Spectrum m_newSpectrum;
        private bool m_writeMode;
        #endregion
    }
}
