// Stand-in for the COM raw-data reader DS2KRIOLib (2D traces of the workbook's raw files), over plain trace files.
using Brimerel.Informatics.CDS.Processing.AtlasDataReaders.RawData;

namespace DS2KRIOLib
{
    public interface IRawData
    {
        void Open(string identifier);
        void OpenTrace(string identifier, out IRawDataTrace trace);
        void Close(string identifier);
    }

    public interface RawData : IRawData { }

    public interface RawDataTrace : IRawDataTrace { }

    public class DS2KRawDataClass : RawData
    {
        TraceFile _file;

        /// <summary>The identifier is the raw file's path.</summary>
        public virtual void Open(string identifier) { _file = TraceFile.Open(FileOf(identifier)); }

        public void OpenTrace(string identifier, out IRawDataTrace trace) { trace = new Trace(_file); }

        public virtual void Close(string identifier) { _file = null; }

        protected virtual string FileOf(string identifier) { return identifier; }
    }
}
