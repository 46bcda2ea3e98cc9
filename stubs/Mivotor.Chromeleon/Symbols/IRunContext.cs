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
        IProgramSteps ProgramSteps { get; }
        /// <summary>Whatever a driver keeps with the checked program.</summary>
        object CustomData { get; set; }
        /// <summary>The program time the current step runs at.</summary>
        RetentionTime ProgramTime { get; }
        bool IsSample { get; }
        bool IsEmergency { get; }
        bool IsPowerFailure { get; }
        IPrecondition Precondition(IDevice device);
    }
}
