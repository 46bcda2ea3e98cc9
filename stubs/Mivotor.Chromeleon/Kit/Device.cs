// Stand-in for the host program's device (behind IDevice): keeps the device's symbols, prints its audit trail, runs its preflight.
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class Device : Symbol, IDevice
    {
        private readonly List<Symbol> m_Symbols = new List<Symbol>();
        private IntProperty m_Ready;

        public Device(Ddk ddk, string name, string helpText)
            : base(null, name, helpText)
        {
            SetDevice(this);
            Ddk = ddk;
        }

        public Ddk Ddk { get; private set; }
        public event PreflightEventHandler OnPreflightEnd;
        public event PreflightEventHandler OnPreflightBegin;
        public event PreflightEventHandler OnTransferPreflightToRun;
        public event BroadcastEventHandler OnBroadcast;
        public event BroadcastEventHandler OnPreflightBroadcast;
        public event SequencePreflightEventHandler OnSequenceStart;
        public event SequencePreflightEventHandler OnSequenceEnd;
        public event SequenceChangeEventHandler OnSequenceChange;
        public event BatchPreflightEventHandler OnBatchPreflightBegin;
        public event SamplePreflightEventHandler OnBatchPreflightSample;

        public bool DelayTermination { get; set; }
        public int TerminationTimeout { get; set; }
        public bool ImmediateNotReady { get; set; }
        /// <summary>The sample audit messages belong to (0: none).</summary>
        public int AuditContextSample { get; private set; }
        /// <summary>The reason the driver gave when it last aborted the running sample, or null.</summary>
        public string AbortedSample { get; private set; }
        public InjectHandler InjectHandler { get; private set; }

        /// <summary>Shown in the symbol table (a channel may be excluded).</summary>
        public virtual bool Visible { get { return true; } }

        /// <summary>Properties, commands and structs, in the order the driver created them.</summary>
        public IList<Symbol> Symbols
        {
            get { lock (Ddk.Lock) return m_Symbols.ToArray(); }
        }

        public Symbol Find(string name)
        {
            foreach (Symbol s in Symbols)
                if (s.Name == name)
                    return s;
            return null;
        }

        public IStringProperty CreateProperty(string name, string helpText, ITypeString dataType)
        {
            return Add(new StringProperty(this, this, name, helpText, (StringType)dataType));
        }

        public IIntProperty CreateProperty(string name, string helpText, ITypeInt dataType)
        {
            return Add(new IntProperty(this, this, name, helpText, (IntType)dataType));
        }

        public IDoubleProperty CreateProperty(string name, string helpText, ITypeDouble dataType)
        {
            return Add(new DoubleProperty(this, this, name, helpText, (DoubleType)dataType));
        }

        public IStringProperty CreateStandardProperty(StandardPropertyID id, ITypeString dataType)
        {
            return Add(new StringProperty(this, this, StandardName(id), "", (StringType)dataType));
        }

        public IIntProperty CreateStandardProperty(StandardPropertyID id, ITypeInt dataType)
        {
            IntProperty property = Add(new IntProperty(this, this, StandardName(id), "", (IntType)dataType));
            if (id == StandardPropertyID.IntControl_Ready || id == StandardPropertyID.IsReady)
                m_Ready = property;
            return property;
        }

        public ICommand CreateCommand(string name, string helpText)
        {
            return Add(new Command(this, name, helpText));
        }

        public IStruct CreateStruct(string name, string helpText)
        {
            return Add(new Struct(this, name, helpText));
        }

        public void AuditMessage(AuditLevel level, string text)
        {
            Ddk.Audit(this, level, text);
        }

        /// <summary>A ready-offending property or command was used: the host takes the device as not ready until the driver says so.</summary>
        internal void MarkNotReady()
        {
            if (m_Ready != null)
                m_Ready.Update(0);
        }

        public IInjectHandler CreateInjectHandler(ITypeDouble speedType, ITypeInt volumeType)
        {
            InjectHandler = new InjectHandler(this, (DoubleType)speedType, (IntType)volumeType);
            return InjectHandler;
        }

        public void AbortSample(string message)
        {
            lock (Ddk.Lock)
                AbortedSample = message;
            Ddk.Audit(this, AuditLevel.Abort, "sample aborted: " + message);
        }

        public void SetAuditContextSample(int sample)
        {
            lock (Ddk.Lock)
                AuditContextSample = sample;
        }

        /// <summary>
        /// Checks a program: OnPreflightBegin, then each of the device's steps in turn (an assignment, a ramp,
        /// a command, a broadcast), then OnPreflightEnd; with transfer, OnTransferPreflightToRun last.
        /// </summary>
        public void RunPreflight(IRunContext runContext)
        {
            RunPreflight(runContext, false);
        }

        public void RunPreflight(IRunContext runContext, bool transfer)
        {
            Raise(OnPreflightBegin, runContext);
            RunContext context = runContext as RunContext;
            foreach (IProgramStep step in runContext.ProgramSteps)
            {
                if (context != null)
                    context.ProgramTime = step.Retention;
                PropertyAssignmentStep assignment = step as PropertyAssignmentStep;
                RampStep ramp = step as RampStep;
                CommandStep command = step as CommandStep;
                IBroadcastStep broadcast = step as IBroadcastStep;
                if (assignment != null && assignment.Property.Device == this)
                    assignment.Property.Preflight(runContext, step.Retention, assignment.RawValue, null);
                else if (ramp != null && ramp.Property.Device == this)
                    ramp.Property.Preflight(runContext, step.Retention, null, ramp.Args);
                else if (command != null && ((Command)command.Command).Device == this)
                    ((Command)command.Command).Preflight(runContext, step.Retention, command.Values);
                else if (broadcast != null && OnPreflightBroadcast != null)
                    OnPreflightBroadcast(new BroadcastEventArgs(broadcast.Broadcast, runContext));
            }
            Raise(OnPreflightEnd, runContext);
            if (transfer)
                Raise(OnTransferPreflightToRun, runContext);
        }

        private static void Raise(PreflightEventHandler handler, IRunContext runContext)
        {
            if (handler != null)
                handler(new PreflightEventArgs(runContext));
        }

        /// <summary>The host sends a broadcast to every device in a run.</summary>
        public void Broadcast(Broadcast broadcast, IRunContext runContext)
        {
            BroadcastEventHandler handler = OnBroadcast;
            if (handler != null)
                handler(new BroadcastEventArgs(broadcast, runContext));
        }

        public void SequenceStart(ISequencePreflight sequence)
        {
            BatchPreflightEventHandler begin = OnBatchPreflightBegin;
            if (begin != null)
                begin(new BatchPreflightEventArgs(sequence));
            SamplePreflightEventHandler sample = OnBatchPreflightSample;
            if (sample != null)
                foreach (ISamplePreflight s in sequence.Samples)
                    sample(new SamplePreflightEventArgs(s));
            SequencePreflightEventHandler handler = OnSequenceStart;
            if (handler != null)
                handler(new SequencePreflightEventArgs(sequence));
        }

        public void SequenceEnd(ISequencePreflight sequence)
        {
            SequencePreflightEventHandler handler = OnSequenceEnd;
            if (handler != null)
                handler(new SequencePreflightEventArgs(sequence));
        }

        internal T Add<T>(T symbol) where T : Symbol
        {
            lock (Ddk.Lock)
                m_Symbols.Add(symbol);
            return symbol;
        }

        internal static string StandardName(StandardPropertyID id)
        {
            switch (id)
            {
                case StandardPropertyID.Elements_ModelNo: return "ModelNo";
                case StandardPropertyID.IntControl_Ready: return "Ready";
                case StandardPropertyID.CurrentLimitValueRO: return "Nominal";
                case StandardPropertyID.CurrentReadbackRO: return "Value";
                case StandardPropertyID.EditInfo: return "EditInfo";
                case StandardPropertyID.IsReady: return "Ready";
                case StandardPropertyID.SampleTemperature: return "Value";
                case StandardPropertyID.SampleTemperatureSetpoint: return "Nominal";
                default: throw new ArgumentOutOfRangeException("id");
            }
        }
    }
}
