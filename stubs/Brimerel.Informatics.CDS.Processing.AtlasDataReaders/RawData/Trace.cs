// Stand-in for the trace objects the COM raw-data readers hand out: a trace of a plain trace file, which is its own
// list of points.
namespace Brimerel.Informatics.CDS.Processing.AtlasDataReaders.RawData
{
    internal class Trace : XCALRIOLib.IRawDataTrace, XCALRIOLib.IRawDataPoints, CHROMQUESTRIOLib.IRawDataTrace, CHROMQUESTRIOLib.IRawDataPoints
    {
        readonly TraceFile _file;

        public Trace(TraceFile file) { _file = file; }

        DS2KRIOLib.IRawDataPoints DS2KRIOLib.IRawDataTrace.RawDataPoints { get { return this; } }
        XCALRIOLib.IRawDataPoints XCALRIOLib.IRawDataTrace.RawDataPoints { get { return this; } }
        CHROMQUESTRIOLib.IRawDataPoints CHROMQUESTRIOLib.IRawDataTrace.RawDataPoints { get { return this; } }
        public object get_Property(string name) { return _file.Property(name); }
        public double xMin { get { return _file.xMin; } }
        public double xMax { get { return _file.xMax; } }
        public double yMin { get { return _file.yMin; } }
        public double yMax { get { return _file.yMax; } }
        public double yFSDMin { get { return _file.yFSDMin; } }
        public double yFSDMax { get { return _file.yFSDMax; } }
        public double xFactor { get { return _file.xFactor; } }
        public int Count { get { return _file.Points.Count; } }
        public void get_Point(int index, ref double x, ref double y) { _file.Point(index, ref x, ref y); }
    }
}
