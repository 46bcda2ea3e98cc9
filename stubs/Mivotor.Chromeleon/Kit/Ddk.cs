// Stand-in for the host program's side of IDDK: keeps the symbol tree and values the driver creates, prints the audit
// trail, and gives the host stand-in (stubs/Host) get/set/do/tree/preflight on it. Thread-safe: drivers call it from their own threads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Text;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class Ddk : IDDK
    {
        private readonly List<Device> m_Devices = new List<Device>();
        private readonly List<string> m_AuditTrail = new List<string>();
        private readonly TextWriter m_Output;
        private readonly List<Port> m_Ports = new List<Port>();
        private readonly Diagnostics m_Diagnostics;

        public event CommandEventHandler OnPreflightDisconnect;

        public Ddk(TextWriter output)
        {
            m_Output = output;
            m_Diagnostics = new Diagnostics(this);
            IsConnected = true;
        }

        /// <summary>Guards the symbol tree, the values, the data and the output.</summary>
        internal object Lock { get { return m_Devices; } }

        /// <summary>False once the driver has told the host that its instrument is disconnected.</summary>
        public bool IsConnected { get; private set; }

        public IList<Device> Devices
        {
            get { lock (Lock) return m_Devices.ToArray(); }
        }

        /// <summary>Every audit line printed so far.</summary>
        public string[] AuditTrail
        {
            get { lock (Lock) return m_AuditTrail.ToArray(); }
        }

        public IDevice CreateDevice(string name, string helpText)
        {
            return Add(new Device(this, name, helpText));
        }

        public IChannel CreateChannel(string name, string helpText, ITypeDouble signalType)
        {
            return Add(new Channel(this, name, helpText, (DoubleType)signalType));
        }

        public IDevice CreateDeviceOnInstrument(string name, string helpText, long instrumentMap)
        {
            return Add(new Device(this, name, helpText) { InstrumentMap = instrumentMap });
        }

        public IChannel CreateChannelOnInstrument(string name, string helpText, ITypeDouble signalType, long instrumentMap)
        {
            return Add(new Channel(this, name, helpText, (DoubleType)signalType) { InstrumentMap = instrumentMap });
        }

        public IInputPort_Provider CreateInputPort(IPortProvidingDriver driver, string name)
        {
            return AddPort(driver, name);
        }

        public IPumpStrokePort_Provider CreatePumpStrokePort(IPortProvidingDriver driver, string name)
        {
            return AddPort(driver, name);
        }

        public IPort AllocatePort(IPortUsingDriver driver, PortTypes type, string name)
        {
            foreach (Port port in Ports)
                if (port.PortName == name)
                {
                    port.AllocatedBy.Add(port);
                    return port;
                }
            return null;
        }

        public void FreePort(IPortUsingDriver driver, IPort port)
        {
            Port p = port as Port;
            if (p != null)
                p.AllocatedBy.Remove(p);
        }

        /// <summary>The value of Device.Property of this host's symbol table (the instrument name aside).</summary>
        public void RequestPropertyValue(string instrumentName, string deviceName, string propertyName, RequestPropertyValueCallback callback)
        {
            string value = null;
            bool found = true;
            try
            {
                value = GetValue(deviceName + "." + propertyName);
            }
            catch (ArgumentException)
            {
                found = false;
            }
            callback(new RequestPropertyValueArgs((InstrumentID)1, found, value));
        }

        private Port AddPort(IPortProvidingDriver driver, string name)
        {
            Port port = new Port(this, driver.GetType().Name, name);
            lock (Lock)
                m_Ports.Add(port);
            return port;
        }

        /// <summary>The ports the drivers provide.</summary>
        public IList<Port> Ports
        {
            get { lock (Lock) return m_Ports.ToArray(); }
        }

        /// <summary>The instruments the driver runs on, a bit each: instrument 1 unless set.</summary>
        public long? InstrumentMap { get; set; } = 1;

        public void AuditMessage(AuditLevel level, string text)
        {
            string line = "audit [" + LevelName(level) + "] " + text;
            lock (Lock)
            {
                m_AuditTrail.Add(line);
                Write(line);
            }
        }

        public string GetInstrumentName(InstrumentID instrument)
        {
            return "Instrument" + (long)instrument;
        }

        public DDK.DiagnosticsV2.IDiagnostics Diagnostics { get { return m_Diagnostics; } }
        public ILogger Logger { get { return m_Diagnostics; } }

        public ITypeString CreateString(int maximumLength)
        {
            return new StringType(maximumLength);
        }

        public ITypeInt CreateInt(int lowerLimit, int upperLimit)
        {
            return new IntType(lowerLimit, upperLimit);
        }

        public ITypeDouble CreateDouble(double minimum, double maximum, int digits)
        {
            return new DoubleType(minimum, maximum, digits);
        }

        public void Disconnect()
        {
            lock (Lock)
                IsConnected = false;
            Write("DDK: the driver reports its instrument disconnected");
        }

        internal void Audit(Device device, AuditLevel level, string text)
        {
            string line = "audit " + device.Name + " [" + LevelName(level) + "] " + text;
            lock (Lock)
            {
                m_AuditTrail.Add(line);
                Write(line);
            }
        }

        private static readonly string[] s_LevelNames = { "Normal", "Warning", "Abort", "Emergency", "AuditMessage", "AuditWarning", "AuditWarningAudit", "AuditArchiveProtocol", "Debug" };

        /// <summary>One name per level (the parts' aliases share the values); status flags are left out.</summary>
        private static string LevelName(AuditLevel level)
        {
            int value = (int)level & 0xFF;
            return level == AuditLevel.AuditOff ? "AuditOff" : value < s_LevelNames.Length ? s_LevelNames[value] : value.ToString();
        }

        /// <summary>Prints a line of the host, in turn with the driver's audit lines.</summary>
        public void Write(string line)
        {
            lock (Lock)
            {
                m_Output.WriteLine(line);
                m_Output.Flush();
            }
        }

        /// <summary>Device, Device.Symbol or Device.Struct.Property of the symbol table.</summary>
        public Symbol Find(string path)
        {
            string[] parts = path.Split('.');
            Symbol symbol = null;
            foreach (Device d in Devices)
                if (d.Visible && d.Name == parts[0])
                    symbol = d;
            for (int i = 1; i < parts.Length && symbol != null; i++)
            {
                if (symbol is Device)
                    symbol = ((Device)symbol).Find(parts[i]);
                else if (symbol is Struct)
                    symbol = ((Struct)symbol).Find(parts[i]);
                else
                    symbol = null;
            }
            if (symbol == null)
                throw new ArgumentException("no symbol " + path);
            return symbol;
        }

        public string GetValue(string path)
        {
            Symbol symbol = Find(path);
            if (symbol is Struct)
                symbol = (Symbol)((Struct)symbol).DefaultGetProperty;
            Property property = symbol as Property;
            if (property == null)
                throw new ArgumentException(path + " has no value");
            return property.Text;
        }

        public void SetValue(string path, string text)
        {
            Symbol symbol = Find(path);
            if (symbol is Struct)
                symbol = (Symbol)((Struct)symbol).DefaultSetProperty;
            Property property = symbol as Property;
            if (property == null)
                throw new ArgumentException(path + " cannot be set");
            property.Set(text);
        }

        /// <summary>Runs a command by hand (retention time 0) with "name=value" parameters.</summary>
        public void RunCommand(string path, params string[] parameters)
        {
            Command command = Find(path) as Command;
            if (command == null)
                throw new ArgumentException(path + " is no command");
            command.Run(new RetentionTime(0), parameters, null);
        }

        /// <summary>
        /// Runs a preflight check of a program on every device. flags: comma-separated of semantic, ready, preexec, manual,
        /// sample (the program of a sample) and transfer (the checked program is then handed to the run); program: steps separated by ';', each
        /// "[minutes] Device.Command [name=value ...]", "[minutes] Device.Property=value",
        /// "[minutes] Device.Property=start..end/minutes" (a ramp), "[minutes] Disconnect" or "[minutes] BROADCAST".
        /// </summary>
        public void Preflight(string flags, string program)
        {
            List<string> flagList = new List<string>(flags.ToLowerInvariant().Split(','));
            List<IProgramStep> steps = new List<IProgramStep>();
            foreach (string line in program.Split(';'))
            {
                string step = line.Trim();
                if (step.Length == 0)
                    continue;
                RetentionTime time = new RetentionTime(0);
                int blank = step.IndexOf(' ');
                if (blank > 0 && char.IsDigit(step[0]))
                {
                    double minutes = double.Parse(step.Substring(0, blank), CultureInfo.InvariantCulture);
                    time = new RetentionTime((int)Math.Round(minutes * 6000));
                    step = step.Substring(blank + 1).Trim();
                }
                Broadcast broadcast;
                if (step == "Disconnect")
                {
                    steps.Add(new CommandStep(time, null));
                    continue;
                }
                if (Enum.TryParse(step, out broadcast))
                {
                    steps.Add(new BroadcastStep(time, broadcast));
                    continue;
                }
                if (step == "Latch")
                {
                    steps.Add(new LatchStep(time));
                    continue;
                }
                string[] words = step.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                int equals = words[0].IndexOf('=');
                if (equals < 0)
                {
                    Command command = Find(words[0]) as Command;
                    if (command == null)
                        throw new ArgumentException(step + " is no command");
                    steps.Add(new CommandStep(time, command, command.ParseValues(words.Skip(1))));
                    continue;
                }
                Symbol symbol = Find(step.Substring(0, equals).Trim());
                if (symbol is Struct)
                    symbol = (Symbol)((Struct)symbol).DefaultSetProperty;
                Property property = symbol as Property;
                if (property == null)
                    throw new ArgumentException(step + " sets no property");
                string value = step.Substring(equals + 1).Trim();
                int range = value.IndexOf("..", StringComparison.Ordinal);
                if (range > 0 && property is DoubleProperty)
                {
                    string[] end = value.Substring(range + 2).Split('/');
                    steps.Add(new RampStep(time, (DoubleProperty)property, (double)property.Type.Parse(value.Substring(0, range)),
                        (double)property.Type.Parse(end[0]), new RetentionTime(double.Parse(end[1], CultureInfo.InvariantCulture))));
                    continue;
                }
                steps.Add(new PropertyAssignmentStep(time, property, property.ToPropertyValue(value.Length == 0 ? null : property.Type.Parse(value))));
            }
            RunContext context = new RunContext(flagList.Contains("semantic"), flagList.Contains("ready"),
                flagList.Contains("preexec"), flagList.Contains("manual"), steps) { IsSample = flagList.Contains("sample") };
            foreach (IProgramStep step in steps)
            {
                CommandStep disconnect = step as CommandStep;
                if (disconnect != null && disconnect.Command == null && OnPreflightDisconnect != null)
                    OnPreflightDisconnect(new CommandEventArgs(step.Retention, null, null, context));
            }
            Batch batch = new Batch(context);
            bool inBatch = flagList.Contains("batch");
            foreach (Device device in Devices)
                device.RaiseRunEvent(inBatch ? "batchbegin" : null, batch);
            foreach (Device device in Devices)
                device.RunPreflight(context, flagList.Contains("transfer"));
            foreach (Device device in Devices)
                device.RaiseRunEvent(inBatch ? "batchend" : null, batch);
            if (flagList.Contains("run"))
                Run(batch, steps);
        }

        /// <summary>The running sequence, or null.</summary>
        public SequencePreflight Sequence { get; private set; }

        /// <summary>
        /// Starts a sequence of one sample per vial, each "position" or "position@volume" (e.g. "R:A2@5"): each sample's
        /// program is an Inject from its position, with its volume where one is given (a sample run, ready and pre-exec
        /// checked; its program time is that of its last step). The devices see the batch preflight, each sample, the sequence start.
        /// </summary>
        public void StartSequence(IList<string> vials)
        {
            var samples = new List<SamplePreflight>();
            for (int i = 0; i < vials.Count; i++)
            {
                string[] vial = vials[i].Split('@');
                var steps = new List<IProgramStep>();
                foreach (Device device in Devices)
                    if (device.InjectHandler != null)
                    {
                        Command inject = (Command)device.InjectHandler.InjectCommand;
                        var values = new List<string> { "Position=" + vial[0] };
                        if (vial.Length > 1)
                            values.Add("Volume=" + vial[1]);
                        steps.Add(new CommandStep(new RetentionTime(0), inject, inject.ParseValues(values)));
                    }
                RunContext context = new RunContext(false, true, true, false, steps) { IsSample = true, ProgramTime = new RetentionTime(0) };
                samples.Add(new SamplePreflight(i + 1, vial[0], context)
                    { InjectVolume = vial.Length > 1 ? double.Parse(vial[1], CultureInfo.InvariantCulture) : 0 });
            }
            Sequence = new SequencePreflight(samples);
            foreach (Device device in Devices)
                device.SequenceStart(Sequence);
        }

        /// <summary>Runs sample N of the sequence: its program is checked and handed to the run, then its Inject runs.</summary>
        public void RunSample(int number)
        {
            if (Sequence == null)
                throw new InvalidOperationException("no sequence is running");
            Sequence.RunningIndex = number - 1;
            SamplePreflight sample = (SamplePreflight)Sequence.Samples[number - 1];
            foreach (Device device in Devices)
                device.RunPreflight(sample.RunContext, true);
            foreach (IProgramStep step in sample.RunContext.ProgramSteps)
            {
                CommandStep inject = (CommandStep)step;
                ((Command)inject.Command).Run(step.Retention, inject.Values, sample.RunContext);
            }
        }

        public void EndSequence()
        {
            if (Sequence == null)
                throw new InvalidOperationException("no sequence is running");
            foreach (Device device in Devices)
                device.SequenceEnd(Sequence);
            Sequence = null;
        }

        /// <summary>The host sends a broadcast (Abort, Stop, ...) to every device.</summary>
        public void Broadcast(Broadcast broadcast)
        {
            foreach (Device device in Devices)
                device.RaiseBroadcast(broadcast);
        }

        /// <summary>Runs a checked program as a sequence of one injection: each time's steps, then that time's sync (or latch).</summary>
        private void Run(Batch batch, List<IProgramStep> steps)
        {
            foreach (Device device in Devices)
                device.RaiseRunEvent("sequencestart", batch);
            foreach (Device device in Devices)
                device.RaiseRunEvent("transfer", batch);
            steps.Sort((a, b) => a.Retention.HundredthSeconds.CompareTo(b.Retention.HundredthSeconds));
            foreach (IProgramStep step in steps)
            {
                if (step is LatchStep)
                    foreach (Device device in Devices)
                        device.RaiseRunEvent("latch", batch, step.Retention);
                else if (step is CommandStep)
                    ((Command)((CommandStep)step).Command).Run(step.Retention, new string[0], batch.RunContext);
                else if (step is RampStep)
                {
                    RampStep ramp = (RampStep)step;
                    ramp.Property.SetRamp(ramp.Start, ramp.End, ramp.Duration.Minutes, batch.RunContext, false, step.Retention);
                    ramp.Property.Device.RaiseSync(step.Retention, batch.RunContext);
                }
                else
                {
                    PropertyAssignmentStep assignment = (PropertyAssignmentStep)step;
                    ((Property)assignment.Property).Set(Property.ValueOf(assignment.Value), step.Retention, batch.RunContext);
                }
            }
            foreach (Device device in Devices)
                device.RaiseRunEvent("sequenceend", batch);
        }

        public string Tree()
        {
            StringBuilder text = new StringBuilder();
            foreach (Device device in Devices)
            {
                if (!device.Visible)
                    continue;
                Channel channel = device as Channel;
                text.AppendLine(device.Name + "  (" + device.HelpText + (channel != null && channel.Owner != null ? "; channel of " + channel.Owner.Name : "") + ")");
                foreach (Symbol symbol in device.Symbols)
                {
                    Describe(text, "  ", symbol);
                    Struct group = symbol as Struct;
                    if (group != null)
                        foreach (Property p in group.Properties)
                            Describe(text, "    ", p);
                }
            }
            return text.ToString();
        }

        private static void Describe(StringBuilder text, string indent, Symbol symbol)
        {
            Property property = symbol as Property;
            if (property != null)
                text.AppendLine(indent + symbol.Name + " = " + property.Text + (property.Settable ? "  [set]" : ""));
            else if (symbol is Command)
                text.AppendLine(indent + symbol.Name + "()");
            else
                text.AppendLine(indent + symbol.Name + "  (" + symbol.HelpText + ")");
        }

        private T Add<T>(T device) where T : Device
        {
            lock (Lock)
                m_Devices.Add(device);
            return device;
        }
    }
}
