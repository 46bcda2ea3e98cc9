// Stand-in for the COM raw-data reader XCALRIOLib (PDA spectra), over plain trace files: the raw file of
// "file!s,i,c!channel" holds the trace and its spectra.
using Brimerel.Informatics.CDS.Processing.AtlasDataReaders.RawData;

namespace XCALRIOLib
{
    public class XcalRawData
    {
        TraceFile _file;

        public void Open(string identifier) { _file = TraceFile.Open(identifier); }

        public void GetSpectra(string identifier, out XcalRawDataSpectra spectra) { spectra = new XcalRawDataSpectra(_file); }

        public void OpenTrace(string identifier, out IRawDataTrace trace) { trace = new Trace(_file); }

        public void Close(string identifier) { _file = null; }
    }

    public class XcalRawDataSpectra
    {
        readonly TraceFile _file;

        internal XcalRawDataSpectra(TraceFile file) { _file = file; }

        public int Count { get { return _file.Spectra.Count; } }

        /// <summary>The 1-based spectrum.</summary>
        public object Item(int index) { return new Trace(_file.Spectra[index - 1]); }
    }
}
