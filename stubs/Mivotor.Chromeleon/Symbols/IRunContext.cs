// Stand-in for the host kit's IRunContext: the kind of check, the program's steps and the state the program starts from.
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Symbols
{
    public interface IRunContext
    {
        bool IsSemanticCheck { get; }
        bool IsReadyCheck { get; }
        bool IsPreExecCheck { get; }
        bool IsManual { get; }
        IEnumerable<IProgramStep> ProgramSteps { get; }
        IPrecondition Precondition(IDevice device);
    }
}
