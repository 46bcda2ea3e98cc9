// Stand-in for the trace and points interfaces of the COM raw-data readers DS2KRIOLib, XCALRIOLib and CHROMQUESTRIOLib
// (the same COM interfaces, imported into each library's namespace).
namespace DS2KRIOLib
{
    public interface IRawDataPoints
    {
        int Count { get; }
        void get_Point(int index, ref double x, ref double y);
    }

    public interface IRawDataTrace
    {
        IRawDataPoints RawDataPoints { get; }
        object get_Property(string name);
        double xMin { get; }
        double xMax { get; }
        double yMin { get; }
        double yMax { get; }
        double yFSDMin { get; }
        double yFSDMax { get; }
        double xFactor { get; }
    }
}

namespace XCALRIOLib
{
    public interface IRawDataPoints : DS2KRIOLib.IRawDataPoints { }

    public interface IRawDataTrace : DS2KRIOLib.IRawDataTrace
    {
        new IRawDataPoints RawDataPoints { get; }
    }
}

namespace CHROMQUESTRIOLib
{
    public interface IRawDataPoints : DS2KRIOLib.IRawDataPoints { }

    public interface IRawDataTrace : DS2KRIOLib.IRawDataTrace
    {
        new IRawDataPoints RawDataPoints { get; }
    }
}
