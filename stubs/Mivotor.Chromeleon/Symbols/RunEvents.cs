// Stand-in for the host kit's run and preflight events beyond a program's preflight: sequences and batches (their
// entries), broadcasts to all devices, and the sync/latch points of a running program.
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Symbols
{
    public delegate void SequencePreflightEventHandler(SequencePreflightEventArgs args);
    /// <summary>The running sequence changes: the old one and the new one.</summary>
    public delegate void SequenceChangeEventHandler(SequencePreflightEventArgs oldSequence, SequencePreflightEventArgs newSequence);
    public delegate void BatchPreflightEventHandler(BatchPreflightEventArgs args);
    public delegate void BroadcastEventHandler(BroadcastEventArgs args);
    public delegate void RuntimeEventHandler(RuntimeEventArgs args);

    /// <summary>A sequence of the instrument.</summary>
    public interface ISequencePreflight
    {
        string Name { get; }
        IList<ISamplePreflight> Samples { get; }
        IBatchEntryPreflightList Entries { get; }
        ISamplePreflight RunningSample { get; }
        /// <summary>The running sample's index in Samples.</summary>
        int RunningIndex { get; }
        /// <summary>The samples the host prepares ahead of the running one (indexes into Samples).</summary>
        int? FirstPreparingIndex { get; set; }
        int? LastPreparingIndex { get; set; }
        /// <summary>The driver wants the host to tell it of changes.</summary>
        bool UpdatesWanted { get; set; }
        string RunningID { get; }
        Mivotor.Chromeleon.DDK.InstrumentID InstrumentID { get; }
    }

    /// <summary>A sample (injection) of a sequence or batch.</summary>
    public interface ISamplePreflight
    {
        string Name { get; }
        IRunContext RunContext { get; }
        /// <summary>Where the sample's sequence lies, and the sample's number in it.</summary>
        string LocalUrl { get; }
        int Number { get; }
        /// <summary>The vial position the sample is injected from.</summary>
        string Position { get; }
        SampleType SampleType { get; }
        /// <summary>The injection's custom variables (columns of the sequence), and its volume.</summary>
        IList<ICustomVariable> CustomInjectionVariables { get; }
        double InjectVolume { get; }
    }

    /// <summary>An entry of a batch.</summary>
    public interface IBatchEntryPreflight : ISamplePreflight
    {
    }

    /// <summary>The batch the host checks before it starts it.</summary>
    public interface IBatchPreflight
    {
        IBatchEntryPreflightList Entries { get; }
        Mivotor.Chromeleon.DDK.InstrumentID InstrumentID { get; }
        /// <summary>The driver wants to hear of changes of the batch; data it keeps with the batch.</summary>
        bool UpdatesWanted { get; set; }
        object CustomData { get; set; }
        /// <summary>The preflight of the emergency program (null when there is none).</summary>
        ISamplePreflight EmergencyProgramPreflight { get; }
    }

    public class SequencePreflightEventArgs : EventArgs
    {
        public SequencePreflightEventArgs(ISequencePreflight sequence, IRunContext runContext)
        {
            SequencePreflight = sequence;
            RunContext = runContext;
        }

        public ISequencePreflight SequencePreflight { get; private set; }
        public IRunContext RunContext { get; private set; }
    }

    public class BatchPreflightEventArgs : EventArgs
    {
        public BatchPreflightEventArgs(IBatchPreflight batch)
        {
            BatchPreflight = batch;
        }

        public IBatchPreflight BatchPreflight { get; private set; }
    }

    /// <summary>Events the host tells every device of the instrument.</summary>
    /// <summary>Events the host tells every device of the instrument.</summary>
    public enum Broadcast
    {
        Unknown,
        Abort,
        AbortAfterThisSample,
        AbortRun,
        AcquisitionComplete,
        AcquisitionStart,
        AnalysisStarted,
        AnalyzeAbort,
        AnalyzeEnded,
        ChromeleonExit,
        ClockStart,
        ClockStop,
        Cycle_Has_Been_Canceled,
        EndHold,
        EntryChanged,
        Error,
        ErrorClear,
        FinishedCancelVerification,
        FinishedSuccessVerification,
        Hold,
        Inject,
        Injecting,
        Injecting_via_Tray,
        InjectionStart,
        InstrumentSetup,
        InstrumentSetupNoDflt,
        LocatorStart,
        MethodProgStart,
        NetworkStartup,
        OnRunBegin,
        OnStateSetupPrepare,
        PowerFail,
        PowerOff,
        PowerOn,
        Prerun,
        ReadBarCode,
        Ready,
        Reset,
        ResumeSuspended,
        Resumed,
        Run,
        RunTest,
        SequenceAboutToForceTerminate,
        SequenceSemiEnded,
        SequenceSubmitted,
        StageChanged,
        Start,
        StartNow,
        StartVerification,
        Stop,
        StopFlow,
        StopNow,
        Unready,
        UserEnd,
        UserFinish,
        UserStart,
        SequenceStart,
        SequenceEnd,
        SampleStart,
        SampleEnd,
        InjectStart,
        InjectEnd,
        ProgramStart,
        ProgramEnd,
        BatchStart,
        BatchEnd,
        AbortBatch,
        AbortSample,
        Emergency,
    }

    public class BroadcastEventArgs : EventArgs
    {
        public BroadcastEventArgs(Broadcast broadcast, IRunContext runContext)
        {
            Broadcast = broadcast;
            RunContext = runContext;
        }

        public Broadcast Broadcast { get; private set; }
        public IRunContext RunContext { get; private set; }
        public Mivotor.Chromeleon.DDK.InstrumentID InstrumentID { get { return RunContext == null ? Mivotor.Chromeleon.DDK.InstrumentID.None : RunContext.InstrumentID; } }
    }

    public class RuntimeEventArgs : EventArgs
    {
        public RuntimeEventArgs(RetentionTime retentionTime, IRunContext runContext)
        {
            RetentionTime = retentionTime;
            RunContext = runContext;
        }

        public RetentionTime RetentionTime { get; private set; }
        public IRunContext RunContext { get; private set; }
    }
}
