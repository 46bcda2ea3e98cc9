// Stand-in for the host kit's IDevice: a device of the symbol tree, with its properties, commands, structs and audit trail.
namespace Mivotor.Chromeleon.Symbols
{
    public interface IDevice : ISymbol
    {
        IStringProperty CreateProperty(string name, string helpText, ITypeString dataType);
        IIntProperty CreateProperty(string name, string helpText, ITypeInt dataType);
        IDoubleProperty CreateProperty(string name, string helpText, ITypeDouble dataType);
        IStringProperty CreateStandardProperty(StandardPropertyID id, ITypeString dataType);
        IIntProperty CreateStandardProperty(StandardPropertyID id, ITypeInt dataType);
        ICommand CreateCommand(string name, string helpText);
        IStruct CreateStruct(string name, string helpText);
        void AuditMessage(AuditLevel level, string text);
        /// <summary>Raised at the end of a preflight check of a program.</summary>
        event PreflightEventHandler OnPreflightEnd;
        event PreflightEventHandler OnPreflightBegin;
        /// <summary>Raised when a checked program is handed to the run.</summary>
        event PreflightEventHandler OnTransferPreflightToRun;
        event BroadcastEventHandler OnBroadcast;
        event BroadcastEventHandler OnPreflightBroadcast;
        event SequencePreflightEventHandler OnSequenceStart;
        event SequencePreflightEventHandler OnSequenceEnd;
        event SequenceChangeEventHandler OnSequenceChange;
        event BatchPreflightEventHandler OnBatchPreflightBegin;
        event SamplePreflightEventHandler OnBatchPreflightSample;
        IInjectHandler CreateInjectHandler(ITypeDouble speedType, ITypeInt volumeType);
        /// <summary>While true, the host waits (up to TerminationTimeout seconds) before it ends the sample.</summary>
        bool DelayTermination { get; set; }
        int TerminationTimeout { get; set; }
        bool ImmediateNotReady { get; set; }
        /// <summary>The driver aborts the running sample, with its reason.</summary>
        void AbortSample(string message);
        /// <summary>Audit messages from now on belong to that sample of the sequence (0: none).</summary>
        void SetAuditContextSample(int sample);
    }
}
