// Stand-in for the host program's SmartX plug-in host: starts a SmartX plug-in on a device, keeps its startup, standby and shutdown settings, and builds the smart methods from its tasks.
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using CmSmartXMethodChangedArgs = Mivotor.Chromeleon.InstrumentMethod.Interfaces.SmartX.SmartXMethodChangedArgs;

namespace Host.SmartX
{
    /// <summary>
    /// The host's order: <see cref="Start"/> (the plug-in's Initialize, then OnEndInitialize), then
    /// <see cref="ChangeBaseMethod"/> (BaseMethodChanged, then each node's OnUpdateSelected and value,
    /// parents first), then <see cref="Build"/> per method kind.
    /// </summary>
    public class SmartXHost : ISmartXPlugIn
    {
        private readonly IList<IDevice> m_AllDevices;

        public SmartXHost(IDevice symbol, string driverId, SymbolTable symbolTable, BaseMethod baseMethod)
        {
            Symbol = symbol;
            DriverID = driverId;
            SymbolTable = symbolTable;
            BaseMethod = baseMethod;
            m_AllDevices = symbolTable.ChildrenOfType(SymbolType.Device).Cast<IDevice>().ToList();
            Startup = new SmartXPart(this, SmartXMethodType.Startup);
            Standby = new SmartXPart(this, SmartXMethodType.Standby);
            Shutdown = new SmartXPart(this, SmartXMethodType.Shutdown);
        }

        public event EventHandler<SmartXMethodChangedArgs> BaseMethodChanged;
        public event EventHandler OnEndInitialize;

        public IDevice Symbol { get; private set; }
        public string DriverID { get; private set; }
        public SymbolTable SymbolTable { get; private set; }
        public IBaseMethod BaseMethod { get; private set; }
        public SmartXPart Startup { get; private set; }
        public SmartXPart Standby { get; private set; }
        public SmartXPart Shutdown { get; private set; }
        public ISmartStartup SmartStartup { get { return Startup; } }
        public ISmartShutdown SmartShutdown { get { return Shutdown; } }
        public ISmartStandby SmartStandby { get { return Standby; } }

        public IList<IDevice> GetAllDevices()
        {
            return m_AllDevices;
        }

        public SmartXPart Part(SmartXMethodType kind)
        {
            return kind == SmartXMethodType.Shutdown ? Shutdown : kind == SmartXMethodType.Standby ? Standby : Startup;
        }

        public void Start(IInitSmartXPlugIn plugIn)
        {
            plugIn.Initialize(this);
            OnEndInitialize?.Invoke(this, EventArgs.Empty);
        }

        public void ChangeBaseMethod()
        {
            BaseMethodChanged?.Invoke(this, new SmartXMethodChangedArgs(BaseMethod, new CmSmartXMethodChangedArgs()));
            foreach (var part in new[] { Startup, Standby, Shutdown })
                foreach (var node in Roots(part).SelectMany(r => r.Walk()))
                {
                    node.RaiseUpdateSelected();
                    (node as ValueNode)?.Update();
                }
        }

        /// <summary>The tops of a settings tree: the registered devices, then the nodes that stand in no tree.</summary>
        public IEnumerable<SettingsNode> Roots(SmartXPart part)
        {
            return part.SettingsOf.Devices.Where(d => d.Parent == null).Cast<SettingsNode>()
                .Concat(part.SettingsOf.Nodes.Where(n => n.Parent == null && !(n is DeviceNode)));
        }

        /// <summary>A node of the part's settings by its settings id, or null.</summary>
        public SettingsNode FindNode(SmartXMethodType kind, string settingsId)
        {
            return Part(kind).SettingsOf.Nodes.FirstOrDefault(n => n.SettingsID == settingsId);
        }

        /// <summary>
        /// Builds the smart method of that kind (a startup for the scope): the tasks that can create steps
        /// define their stages; the stages follow in the order of SmartStartupStage or SmartShutdownStage
        /// (others after them), each starting when the one before has lasted its longest duration, or
        /// later where a minimum delay asks; then each task writes its steps into each stage it asked for,
        /// and the host writes the common waits and the manual purge.
        /// </summary>
        public SmartMethod Build(SmartXMethodType kind, StartupScope scope = StartupScope.SystemStart)
        {
            var part = Part(kind);
            var context = new StageContext();
            foreach (var task in (kind == SmartXMethodType.Startup ? part.TasksFor(scope) : part).Where(t => t.CanCreateSteps).ToList())
                task.OnDefineStages(new SmartXDefineStageArgs(context, task));
            bool startup = kind == SmartXMethodType.Startup;
            if (context.WakeupWait.Clauses.Count > 0)
                context.RegisterStage(SmartStartupStage.WakeUp.ToString(), MethodTime.Zero);
            if (context.SystemWait.Clauses.Count > 0)
                context.RegisterStage(SmartStartupStage.SystemWait.ToString(), MethodTime.Zero);
            bool purge = context.ManualPurge.CanCreateSteps(PumpManualPurgeSubTask.Prepare);
            if (purge)
                context.RegisterStage(SmartStartupStage.PurgePump.ToString(), MethodTime.FromMinutes(3 * ManualPurgeTask.SubTaskDuration.Minutes));

            var order = Enum.GetNames(startup ? typeof(SmartStartupStage) : typeof(SmartShutdownStage)).ToList();
            Func<string, int> rank = name => order.Contains(name) ? order.IndexOf(name) : order.Count;
            var names = context.Durations.Keys.OrderBy(rank).ToList();
            var method = new SmartMethod(kind, SymbolTable);
            var start = new Dictionary<string, MethodTime>();
            MethodTime next = MethodTime.Zero;
            foreach (string name in names)
            {
                MethodTime time = next;
                foreach (var delay in context.MinimumDelays.Where(d => d.Item2 == name && start.ContainsKey(d.Item1)))
                    if (time < start[delay.Item1] + delay.Item3)
                        time = start[delay.Item1] + delay.Item3;
                start[name] = time;
                method.AddStage(name, time);
                next = time + context.Durations[name];
            }

            foreach (var registration in context.Registrations.OrderBy(r => rank(r.Key)).ToList())
                ((ISmartXTask)registration.Value).OnCreateSteps(new SmartXCreateStepsArgs(method, method.GetStage(registration.Key), kind));

            if (context.WakeupWait.Clauses.Count > 0)
            {
                var stage = method.GetStage(SmartStartupStage.WakeUp.ToString());
                method.AddSystemCommandStep(stage.TimeSteps.GetOrCreateTimeStep(stage.Time + context.Durations[stage.Name]), "Wait", context.WakeupWait.Expression);
            }
            if (context.SystemWait.Clauses.Count > 0)
                method.AddSystemCommandStep(method.GetStage(SmartStartupStage.SystemWait.ToString()).TimeSteps[0], "Wait", context.SystemWait.Expression);
            if (purge)
                WritePurge(method, context.ManualPurge, kind);
            return method;
        }

        /// <summary>The manual purge: the operator's message, then each sub-task a minute after the one before.</summary>
        private static void WritePurge(SmartMethod method, ManualPurgeTask purge, SmartXMethodType kind)
        {
            var stage = method.GetStage(SmartStartupStage.PurgePump.ToString());
            Func<double, ITimeStep> at = minutes => stage.TimeSteps.GetOrCreateTimeStep(stage.Time + MethodTime.FromMinutes(minutes));
            var pumps = purge.GetPumps();
            method.AddSystemCommandStep(at(0), "Message", "\"Open the purge valve of " + string.Join(", ", pumps.Select(p =>
                p.PumpName + " (" + (p.FlowType == null ? p.PurgeFlow.ToString(System.Globalization.CultureInfo.InvariantCulture)
                    : p.FlowType.ToString(p.PurgeFlow, new NumericFormatInfo { UseUnits = true })) + ")")) + ".\"");
            purge.CreateSteps(new PumpManualPurgeCreateStepsArgs(method, at(0), at(0), PumpManualPurgeSubTask.Prepare, kind));
            purge.CreateSteps(new PumpManualPurgeCreateStepsArgs(method, at(0), at(1), PumpManualPurgeSubTask.RampUpFlow, kind));
            double end = 2;
            if (pumps.Any(p => p.NeedSecondPurgeStep))
            {
                purge.CreateSteps(new PumpManualPurgeCreateStepsArgs(method, at(1), at(2), PumpManualPurgeSubTask.ChangeSolvents, kind));
                end = 3;
            }
            purge.CreateSteps(new PumpManualPurgeCreateStepsArgs(method, at(end - 1), at(end), PumpManualPurgeSubTask.RampDownFlow, kind));
            purge.CreateSteps(new PumpManualPurgeCreateStepsArgs(method, at(end), at(end), PumpManualPurgeSubTask.Finish, kind));
            method.AddSystemCommandStep(at(end), "Message", "\"Close the purge valve.\"");
        }
    }
}
