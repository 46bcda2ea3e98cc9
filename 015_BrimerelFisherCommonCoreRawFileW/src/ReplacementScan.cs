using BrimerelFisher.CommonCore.Data.Interfaces;

namespace BrimerelFisher.CommonCore.RawFileWriter
{
    /// <summary>
    /// a scan that replaces a spectrum of an existing raw file 
    /// when a new raw file is created from it
    /// </summary>
    public class ReplacementScan
    {
        /// <summary>
        /// is the spectrum that you want to overwrite - able tpo replace a centroid with a profile 
        /// spectrum, etc
        /// </summary>
        public int OriginalScanNumber { get; set; }

        /// <summary>
        /// is the data that you want to overwrite it with
        /// </summary>
        public IMsInstrumentData NewScanData { get; set; }
    }
}
