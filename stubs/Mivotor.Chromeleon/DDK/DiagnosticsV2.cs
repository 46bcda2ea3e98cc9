// Stand-in for the host kit's diagnostics (IDDK.Diagnostics): the host records the start and the result of a diagnostic test a command runs.
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.DDK.DiagnosticsV2
{
    public enum Result
    {
        Unknown = -1,
        Failed = 0,
        Passed = 1,
        Aborted = 2,
        FailureOverridden = 3,
    }

    public interface IDiagnostics
    {
        void AddStartInformation(string serialNumber, string physicalRegion, ICommand command);
        void Stop(Result result, ICommand command);
        void Abort(ICommand command);
    }
}
