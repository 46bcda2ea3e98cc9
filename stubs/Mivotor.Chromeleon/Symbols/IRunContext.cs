// Stand-in for the host kit's IRunContext: what a preflight check or a run is (manual, ready check, sample...), its
// program steps, the user, and data the driver keeps with it.
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK;

namespace Mivotor.Chromeleon.Symbols
{
    public enum InstrumentMethodTypeID
    {
        MeInstrumentMethod = 0,
        MeEmergencyMethod = 1,
        MeSmartStartup = 2,
        MeSmartShutdown = 3,
        MeManual = 4,
        MeSmartStandby = 5,
    }

    public interface IUserInfo
    {
        string Name { get; }
        bool MayOverrideFailedDiagnostics { get; }
    }

    public interface IRunContext
    {
        bool IsSemanticCheck { get; }
        bool IsReadyCheck { get; }
        bool IsPreExecCheck { get; }
        bool IsManual { get; }
        /// <summary>The program runs (not a check).</summary>
        bool IsExecution { get; }
        bool IsSample { get; }
        bool IsEmergency { get; }
        bool IsPowerFailure { get; }
        IProgramSteps ProgramSteps { get; }
        IPrecondition Precondition(IDevice device);
        /// <summary>The time of the step being checked (null outside a program).</summary>
        RetentionTime ProgramTime { get; }
        InstrumentMethodTypeID InstrumentMethodType { get; }
        InstrumentID InstrumentID { get; }
        IUserInfo UserInfo { get; }
        /// <summary>Data a driver keeps with the run, from preflight to run.</summary>
        object CustomData { get; set; }
    }
}
