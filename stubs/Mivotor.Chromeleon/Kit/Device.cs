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
        public long InstrumentMap { get; internal set; } = 1;
        public event PreflightEventHandler OnPreflightBegin;
        public event PreflightEventHandler OnPreflightEnd;
        public event PreflightEventHandler OnTransferPreflightToRun;
        public event PreflightEventHandler OnPreflightSync;
        public event PreflightEventHandler OnPreflightLatch;
        public event RuntimeEventHandler OnSync;
        public event RuntimeEventHandler OnLatch;
        public event BatchPreflightEventHandler OnBatchPreflightBegin;
        public event BatchPreflightEventHandler OnBatchPreflightEnd;
        public event SequencePreflightEventHandler OnSequenceStart;
        public event SequenceChangeEventHandler OnSequenceChange;
        public event SequencePreflightEventHandler OnSequenceEnd;
        public event BroadcastEventHandler OnBroadcast;
        public event BroadcastEventHandler OnPreflightBroadcast;
        public event SamplePreflightEventHandler OnBatchPreflightSample;

        public bool DelayTermination { get; set; }
        public int TerminationTimeout { get; set; }
        public bool ImmediateNotReady { get; set; }
        /// <summary>The sample audit messages belong to (0: none).</summary>
        public int AuditContextSample { get; private set; }
        /// <summary>The reason the driver gave when it last aborted the running sample, or null.</summary>
        public string AbortedSample { get; private set; }
        public InjectHandler InjectHandler { get; private set; }

        public IInjectHandler CreateInjectHandler(ITypeDouble volumeType, ITypeInt positionType)
        {
            InjectHandler = new InjectHandler(this, (DoubleType)volumeType, (IntType)positionType);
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

        /// <summary>The host starts a sequence: the batch preflight, each sample, then the sequence start.</summary>
        public void SequenceStart(ISequencePreflight sequence)
        {
            BatchPreflightEventHandler begin = OnBatchPreflightBegin;
            if (begin != null)
                begin(new BatchPreflightEventArgs((IBatchPreflight)sequence));
            SamplePreflightEventHandler sample = OnBatchPreflightSample;
            if (sample != null)
                foreach (ISamplePreflight s in sequence.Samples)
                    sample(new SamplePreflightEventArgs(s, (IBatchPreflight)sequence));
            SequencePreflightEventHandler handler = OnSequenceStart;
            if (handler != null)
                handler(new SequencePreflightEventArgs(sequence, RunContext.Manual()));
        }

        public void SequenceEnd(ISequencePreflight sequence)
        {
            SequencePreflightEventHandler handler = OnSequenceEnd;
            if (handler != null)
                handler(new SequencePreflightEventArgs(sequence, RunContext.Manual()));
        }

        public IFlowHandler CreateFlowHandler(ITypeDouble flowType, int numberOfComponents, int numberOfFlowUnits)
        {
            return new FlowHandler(this, (DoubleType)flowType, numberOfComponents);
        }

        /// <summary>The host has handed the device every set of one time (a command line, a program step): the sync point.</summary>
        public void RaiseSync(RetentionTime time, IRunContext runContext)
        {
            RuntimeEventHandler handler = OnSync;
            if (handler != null)
                handler(new RuntimeEventArgs(time, runContext));
        }

        /// <summary>The host's events of a batch and its run: batchbegin, batchend, sequencestart, transfer, latch, sequenceend.</summary>
        public void RaiseRunEvent(string kind, Batch batch, RetentionTime time = null)
        {
            switch (kind)
            {
                case "batchbegin":
                    OnBatchPreflightBegin?.Invoke(new BatchPreflightEventArgs(batch));
                    break;
                case "batchsample":
                    OnBatchPreflightSample?.Invoke(new SamplePreflightEventArgs(batch));
                    break;
                case "batchend":
                    OnBatchPreflightEnd?.Invoke(new BatchPreflightEventArgs(batch));
                    break;
                case "sequencestart":
                    OnSequenceChange?.Invoke(null, new SequencePreflightEventArgs(batch, batch.RunContext));
                    OnSequenceStart?.Invoke(new SequencePreflightEventArgs(batch, batch.RunContext));
                    break;
                case "transfer":
                    OnTransferPreflightToRun?.Invoke(new PreflightEventArgs(batch.RunContext));
                    break;
                case "latch":
                    OnLatch?.Invoke(new RuntimeEventArgs(time, batch.RunContext));
                    break;
                case "sequenceend":
                    OnSequenceEnd?.Invoke(new SequencePreflightEventArgs(batch, batch.RunContext));
                    break;
            }
        }

        /// <summary>The host tells the device of an event of the instrument (a broadcast).</summary>
        public void RaiseBroadcast(Broadcast broadcast)
        {
            BroadcastEventHandler handler = OnBroadcast;
            if (handler != null)
                handler(new BroadcastEventArgs(broadcast, RunContext.Manual()));
        }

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
            if (id == StandardPropertyID.IntControl_Ready)
                m_Ready = property;
            return property;
        }

        public AuditLevel AuditLevel { get; set; }
        public System.Collections.Generic.IEnumerable<ISymbol> Children { get { return Symbols; } }

        public ISymbol Child(string name)
        {
            return Find(name);
        }

        /// <summary>A preflight meets a broadcast step of the program.</summary>
        public void PreflightBroadcast(Broadcast broadcast, IRunContext runContext)
        {
            OnPreflightBroadcast?.Invoke(new BroadcastEventArgs(broadcast, runContext));
        }
        public IDevice OwnerDevice { get; private set; }

        public void SetOwner(IDevice owner)
        {
            OwnerDevice = owner;
        }

        public IIntProperty CreateBooleanProperty(string name, string helpText, string falseName, string trueName)
        {
            IntType type = new IntType(0, 1);
            type.AddNamedValue(falseName, 0);
            type.AddNamedValue(trueName, 1);
            return Add(new IntProperty(this, this, name, helpText, type));
        }

        public void AuditSetProperty(RetentionTime retentionTime, AuditLevel level, string propertyName, string newValue)
        {
            AuditMessage(level, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F3} min  {1} = {2}", retentionTime == null ? 0.0 : retentionTime.Minutes, propertyName, newValue));
        }

        public ICommand CreateStandardCommand(StandardCommandID id)
        {
            return Add(new Command(this, id.ToString(), ""));
        }

        public ICommand CreateCommand(string name, string helpText)
        {
            return Add(new Command(this, name, helpText));
        }

        public IStruct CreateStruct(string name, string helpText)
        {
            return Add(new Struct(this, name, helpText));
        }

        public override void AuditMessage(AuditLevel level, string text)
        {
            Ddk.Audit(this, level, text);
        }

        /// <summary>A ready-offending property or command was used: the host takes the device as not ready until the driver says so.</summary>
        internal void MarkNotReady()
        {
            if (m_Ready != null)
                m_Ready.Update(0);
        }

        /// <summary>A preflight of a program: begin, the program's steps (property and command handlers), end.</summary>
        public void RunPreflight(IRunContext runContext)
        {
            RunPreflight(runContext, false);
        }

        /// <summary>
        /// With transfer, OnTransferPreflightToRun follows the end: the checked program is handed to the run.
        /// Broadcast steps go to OnPreflightBroadcast; the run context's program time is each step's; each time step ends with OnPreflightSync.
        /// </summary>
        public void RunPreflight(IRunContext runContext, bool transfer)
        {
            PreflightEventHandler begin = OnPreflightBegin;
            if (begin != null)
                begin(new PreflightEventArgs(runContext));
            RetentionTime stepTime = null;
            foreach (IProgramStep step in runContext.ProgramSteps)
            {
                // A time step ends (sync) where the next begins.
                if (stepTime != null && step.Retention.HundredthSeconds != stepTime.HundredthSeconds)
                    OnPreflightSync?.Invoke(new PreflightEventArgs(runContext));
                stepTime = step.Retention;
                RunContext context = runContext as RunContext;
                if (context != null)
                    context.ProgramTime = step.Retention;
                IBroadcastStep broadcast = step as IBroadcastStep;
                if (broadcast != null && OnPreflightBroadcast != null)
                    OnPreflightBroadcast(new BroadcastEventArgs(broadcast.Broadcast, runContext));
                RampStep ramp = step as RampStep;
                if (ramp != null && ramp.Property.Device == this)
                    ramp.Property.SetRamp(ramp.Start, ramp.End, ramp.Duration.Minutes, runContext, true);
                if (step is LatchStep)
                    OnPreflightLatch?.Invoke(new PreflightEventArgs(runContext));
                CommandStep commandStep = step as CommandStep;
                if (commandStep != null && commandStep.Command != null && ((Symbol)commandStep.Command).Device == this)
                    ((Command)commandStep.Command).Preflight(step.Retention, runContext, commandStep.Values);
                PropertyAssignmentStep assignment = step as PropertyAssignmentStep;
                if (assignment != null && ((Symbol)assignment.Property).Device == this)
                    ((Property)assignment.Property).Preflight(assignment.Value, step.Retention, runContext);
            }
            if (stepTime != null)
                OnPreflightSync?.Invoke(new PreflightEventArgs(runContext));
            PreflightEventHandler handler = OnPreflightEnd;
            if (handler != null)
                handler(new PreflightEventArgs(runContext));
            PreflightEventHandler toRun = OnTransferPreflightToRun;
            if (transfer && toRun != null)
                toRun(new PreflightEventArgs(runContext));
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
                case StandardPropertyID.SerialNumber: return "SerialNo";
                case StandardPropertyID.Fluidics: return "Fluidics";
                case StandardPropertyID.LowerLimit: return "LowerLimit";
                case StandardPropertyID.HighLimit: return "UpperLimit";
                case StandardPropertyID.ErrorLimit: return "ErrorLimit";
                case StandardPropertyID.WarningLimit: return "WarningLimit";
                case StandardPropertyID.TrayDescription: return "TrayDescription";
                case StandardPropertyID.Temperature: return "Temperature";
                case StandardPropertyID.TemperatureSetpoint: return "TemperatureSetpoint";
                case StandardPropertyID.InjectBlankInjectionOption: return "BlankInjection";
                case StandardPropertyID.EditInfo: return "EditInfo";
                default: throw new ArgumentOutOfRangeException("id");
            }
        }
    }
}
