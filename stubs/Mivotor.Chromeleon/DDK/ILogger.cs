// Stand-in for the host kit's driver log (IDDK.Logger): lines of the instrument's log file; the host stand-in prints them.
using System;

namespace Mivotor.Chromeleon.DDK
{
    public enum LogLevel
    {
        Trace = 0,
        Debug = Trace,
        Info = 1,
        Warning = 2,
        Error = 3,
    }

    public interface ILogger
    {
        void LogMessage(LogLevel level, string source, string message);
        void LogException(string source, Exception ex);
    }
}
