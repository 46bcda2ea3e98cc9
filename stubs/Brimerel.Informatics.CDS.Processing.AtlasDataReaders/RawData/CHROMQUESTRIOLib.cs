// Stand-in for the COM raw-data reader CHROMQUESTRIOLib (ChromQuest files), over plain trace files: the raw
// file of "file!1,1,1!channel" holds the trace and its spectra.
using Brimerel.Informatics.CDS.Processing.AtlasDataReaders.RawData;

namespace CHROMQUESTRIOLib
{
    public class CQRawData
    {
        TraceFile _file;

        public void Open(string identifier) { _file = TraceFile.Open(identifier); }

        public void OpenTrace(string identifier, out IRawDataTrace trace) { trace = new Trace(_file); }

        public void GetSpectra(string identifier, out CQRawDataSpectra spectra) { spectra = new CQRawDataSpectra(_file); }

        public void Close(string identifier) { _file = null; }
    }

    public class CQRawDataSpectra
    {
        readonly TraceFile _file;

        internal CQRawDataSpectra(TraceFile file) { _file = file; }

        public int Count { get { return _file.Spectra.Count; } }

        /// <summary>The 1-based spectrum.</summary>
        public IRawDataTrace Item(int index) { return new Trace(_file.Spectra[index - 1]); }

        /// <summary>The spectrum of a 1-based scan; the scan number is handed back.</summary>
        public IRawDataTrace GetSpectrumAtScanNumber(int index, ref int scan)
        {
            scan = index;
            return Item(index);
        }
    }
}
