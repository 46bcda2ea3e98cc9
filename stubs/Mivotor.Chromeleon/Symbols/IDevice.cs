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
        ICommand CreateStandardCommand(StandardCommandID id);
        /// <summary>An int property of 0 (falseName) and 1 (trueName).</summary>
        IIntProperty CreateBooleanProperty(string name, string helpText, string falseName, string trueName);
        /// <summary>The device this one belongs to in the symbol table.</summary>
        void SetOwner(IDevice owner);
        AuditLevel AuditLevel { get; set; }
        /// <summary>The device's symbols; one by name (null when there is none).</summary>
        System.Collections.Generic.IEnumerable<ISymbol> Children { get; }
        ISymbol Child(string name);

        /// <summary>Writes a property change of a program step to the audit trail.</summary>
        void AuditSetProperty(RetentionTime retentionTime, AuditLevel level, string propertyName, string newValue);
        IStruct CreateStruct(string name, string helpText);
        /// <summary>The instruments the device belongs to (one bit each).</summary>
        long InstrumentMap { get; }
        /// <summary>A pump device's flow handler: flow and solvent components.</summary>
        IFlowHandler CreateFlowHandler(ITypeDouble flowType, int numberOfComponents, int numberOfFlowUnits);

        /// <summary>Raised at the start and at the end of a preflight check of a program.</summary>
        event PreflightEventHandler OnPreflightBegin;
        event PreflightEventHandler OnPreflightEnd;
        /// <summary>A checked program is about to run.</summary>
        event PreflightEventHandler OnTransferPreflightToRun;
        /// <summary>The preflight meets a Sync / Latch step; the run reaches it.</summary>
        event PreflightEventHandler OnPreflightSync;
        event PreflightEventHandler OnPreflightLatch;
        event RuntimeEventHandler OnSync;
        event RuntimeEventHandler OnLatch;
        event BatchPreflightEventHandler OnBatchPreflightBegin;
        event BatchPreflightEventHandler OnBatchPreflightEnd;
        event SequencePreflightEventHandler OnSequenceStart;
        event SequenceChangeEventHandler OnSequenceChange;
        event SequencePreflightEventHandler OnSequenceEnd;
        event BroadcastEventHandler OnBroadcast;
        event BroadcastEventHandler OnPreflightBroadcast;
        event SamplePreflightEventHandler OnBatchPreflightSample;
        /// <summary>A sampler's Inject command with its Position and Volume, and the Position and Volume properties.</summary>
        IInjectHandler CreateInjectHandler(ITypeDouble volumeType, ITypeInt positionType);
        /// <summary>While true the host waits, up to TerminationTimeout seconds, before it ends the sample.</summary>
        bool DelayTermination { get; set; }
        int TerminationTimeout { get; set; }
        bool ImmediateNotReady { get; set; }
        /// <summary>The driver aborts the running sample, with its reason.</summary>
        void AbortSample(string message);
        /// <summary>Audit messages from now on belong to that sample of the sequence (0: none).</summary>
        void SetAuditContextSample(int sample);
    }
}
