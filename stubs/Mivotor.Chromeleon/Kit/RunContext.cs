// Stand-in for the host program's run context of a preflight check (behind IRunContext): the program's steps, checked against the devices' current values.
using System.Collections;
using System.Collections.Generic;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class RunContext : IRunContext
    {
        public RunContext(bool semantic, bool ready, bool preExec, bool manual, IList<IProgramStep> steps)
        {
            IsSemanticCheck = semantic;
            IsReadyCheck = ready;
            IsPreExecCheck = preExec;
            IsManual = manual;
            IsSample = !manual;
            ProgramSteps = new Steps(steps);
            ProgramTime = new RetentionTime(0);
        }

        public bool IsSemanticCheck { get; private set; }
        public bool IsReadyCheck { get; private set; }
        public bool IsPreExecCheck { get; private set; }
        public bool IsManual { get; private set; }
        public bool IsSample { get; private set; }
        public bool IsEmergency { get { return false; } }
        public bool IsPowerFailure { get { return false; } }
        public IProgramSteps ProgramSteps { get; private set; }
        public object CustomData { get; set; }
        /// <summary>The time of the step being checked; the program's end once all are.</summary>
        public RetentionTime ProgramTime { get; internal set; }

        /// <summary>The program starts from the values the devices hold now.</summary>
        public IPrecondition Precondition(IDevice device)
        {
            return new Precondition();
        }

        private class Steps : IProgramSteps
        {
            private readonly IList<IProgramStep> m_Steps;

            public Steps(IList<IProgramStep> steps)
            {
                m_Steps = steps;
            }

            public int Count { get { return m_Steps.Count; } }
            public IEnumerator<IProgramStep> GetEnumerator() { return m_Steps.GetEnumerator(); }
            IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        }
    }
}
