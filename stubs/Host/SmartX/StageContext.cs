// Stand-in for the host program's SmartX stage definition: collects the stages the tasks ask for, with their durations and minimum delays, and the system-wide tasks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Host.SmartX
{
    public class StageContext : ISmartXDefineStageContext, ISystemTaskCollection
    {
        private readonly Dictionary<SystemTaskId, object> m_SystemTasks = new Dictionary<SystemTaskId, object>();

        public StageContext()
        {
            m_SystemTasks[SystemTaskId.WakeupWait] = new WaitTask();
            m_SystemTasks[SystemTaskId.SystemWait] = new WaitTask();
            m_SystemTasks[SystemTaskId.ManualPurge] = new ManualPurgeTask();
        }

        /// <summary>Each stage asked for, with the longest duration asked.</summary>
        public Dictionary<string, MethodTime> Durations { get; } = new Dictionary<string, MethodTime>();
        /// <summary>Each stage with the tasks that asked for it, in the order they asked.</summary>
        public List<KeyValuePair<string, object>> Registrations { get; } = new List<KeyValuePair<string, object>>();
        /// <summary>(first, second, delay): the second stage starts at least this long after the first.</summary>
        public List<Tuple<string, string, MethodTime>> MinimumDelays { get; } = new List<Tuple<string, string, MethodTime>>();

        public ISystemTaskCollection SystemTasks { get { return this; } }
        public WaitTask WakeupWait { get { return (WaitTask)m_SystemTasks[SystemTaskId.WakeupWait]; } }
        public WaitTask SystemWait { get { return (WaitTask)m_SystemTasks[SystemTaskId.SystemWait]; } }
        public ManualPurgeTask ManualPurge { get { return (ManualPurgeTask)m_SystemTasks[SystemTaskId.ManualPurge]; } }

        public void RegisterStage(string stageName, MethodTime stageDuration)
        {
            RegisterStage(stageName, stageDuration, null);
        }

        public void RegisterStage(string stageName, MethodTime stageDuration, object task)
        {
            MethodTime known;
            if (!Durations.TryGetValue(stageName, out known) || known < stageDuration)
                Durations[stageName] = stageDuration;
            if (task != null)
                Registrations.Add(new KeyValuePair<string, object>(stageName, task));
        }

        public void AddStageMinimumDelayTime(string firstStage, string secondStage, MethodTime minimumDelayTime)
        {
            MinimumDelays.Add(Tuple.Create(firstStage, secondStage, minimumDelayTime));
        }

        public object Find(SystemTaskId id)
        {
            object task;
            return m_SystemTasks.TryGetValue(id, out task) ? task : null;
        }

        public IEnumerator<KeyValuePair<SystemTaskId, object>> GetEnumerator()
        {
            return m_SystemTasks.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>A wait the host writes once for all tasks: until every clause holds.</summary>
    public class WaitTask : ICommonWaitTask
    {
        public List<string> Clauses { get; } = new List<string>();

        /// <summary>The property as a condition of its own (e.g. Ready).</summary>
        public void AddCompareClause(IProperty property)
        {
            Clauses.Add(property.Path);
        }

        public void AddCompareClause(IProperty property, string compareConstant)
        {
            Clauses.Add(property.Path + " == " + compareConstant);
        }

        public void AddCompareClause(string compareClause)
        {
            Clauses.Add(compareClause);
        }

        public string Expression { get { return string.Join(" and ", Clauses); } }
    }

    /// <summary>
    /// The operator's manual purge of the pumps, which the host runs once for all: it asks each pump's
    /// task whether to take part, then has them write the sub-tasks' steps one minute apart.
    /// </summary>
    public class ManualPurgeTask : ICommonPumpManualPurgeTask
    {
        public static readonly MethodTime SubTaskDuration = MethodTime.FromMinutes(1);

        public event EventHandler<PumpManualPurgeCreateStepsArgs> OnSubTaskCreateSteps;
        public event EventHandler<PumpManualPurgeCanCreateStepsArgs> OnSubTaskCanCreateSteps;
        public event EventHandler<PumpManualPurgeGetPumpPropertiesArgs> OnSubTaskGetPumpProperties;

        /// <summary>Whether the purge task of the create handler's pump (the handlers' common target) takes part in the sub-task.</summary>
        private bool CanCreateSteps(object pumpTask, PumpManualPurgeSubTask id)
        {
            var args = new PumpManualPurgeCanCreateStepsArgs(id);
            foreach (EventHandler<PumpManualPurgeCanCreateStepsArgs> handler in OnSubTaskCanCreateSteps?.GetInvocationList() ?? new Delegate[0])
                if (handler.Target == pumpTask)
                    handler(this, args);
            return args.CanCreateSteps;
        }

        /// <summary>Whether any pump takes part in the sub-task.</summary>
        public bool CanCreateSteps(PumpManualPurgeSubTask id)
        {
            return (OnSubTaskCreateSteps?.GetInvocationList() ?? new Delegate[0]).Any(h => CanCreateSteps(h.Target, id));
        }

        /// <summary>The pumps taking part: name, purge flow and unit, whether a second solvent follows.</summary>
        public List<PumpManualPurgeGetPumpPropertiesArgs> GetPumps()
        {
            var pumps = new List<PumpManualPurgeGetPumpPropertiesArgs>();
            foreach (EventHandler<PumpManualPurgeGetPumpPropertiesArgs> handler in OnSubTaskGetPumpProperties?.GetInvocationList() ?? new Delegate[0])
            {
                if (!CanCreateSteps(handler.Target, PumpManualPurgeSubTask.Prepare))
                    continue;
                var args = new PumpManualPurgeGetPumpPropertiesArgs();
                handler(this, args);
                pumps.Add(args);
            }
            return pumps;
        }

        /// <summary>Has each pump that takes part in the sub-task write its steps.</summary>
        public void CreateSteps(PumpManualPurgeCreateStepsArgs args)
        {
            foreach (EventHandler<PumpManualPurgeCreateStepsArgs> handler in OnSubTaskCreateSteps?.GetInvocationList() ?? new Delegate[0])
                if (CanCreateSteps(handler.Target, args.Id))
                    handler(this, args);
        }
    }
}
