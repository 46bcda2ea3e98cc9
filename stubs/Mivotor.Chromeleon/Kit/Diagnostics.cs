// Stand-in for the host program's diagnostics record and driver log (behind IDiagnostics, ILogger): prints what the driver reports.
using System;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.DDK.DiagnosticsV2;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class Diagnostics : IDiagnostics, ILogger
    {
        private readonly Ddk m_Ddk;

        public Diagnostics(Ddk ddk)
        {
            m_Ddk = ddk;
        }

        /// <summary>The result of the last diagnostic test that ended.</summary>
        public Result? LastResult { get; private set; }

        public void AddStartInformation(string serialNumber, string physicalRegion, ICommand command)
        {
            m_Ddk.Write("diagnostics: " + (command == null ? "" : command.Name) + " started on " + serialNumber + " (" + physicalRegion + ")");
        }

        public void Stop(Result result, ICommand command)
        {
            LastResult = result;
            m_Ddk.Write("diagnostics: " + (command == null ? "" : command.Name) + " ended: " + result);
        }

        public void Abort(ICommand command)
        {
            Stop(Result.Aborted, command);
        }

        /// <summary>Set DRIVER_LOG=1 to print the driver's log lines.</summary>
        public void LogMessage(LogLevel level, string source, string message)
        {
            if (Environment.GetEnvironmentVariable("DRIVER_LOG") == "1")
                m_Ddk.Write("log [" + level + "] " + source + ": " + message);
        }

        public void LogException(string source, Exception ex)
        {
            m_Ddk.Write("log [Error] " + source + ": " + ex.Message);
        }
    }
}
