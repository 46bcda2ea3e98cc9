// Stand-in for the host program's run context (behind IRunContext).
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class RunContext : IRunContext, IUserInfo
    {
        public RunContext(bool semantic, bool ready, bool preExec, bool manual, IList<IProgramStep> steps)
        {
            IsSemanticCheck = semantic;
            IsReadyCheck = ready;
            IsPreExecCheck = preExec;
            IsManual = manual;
            ProgramSteps = new Steps(steps);
            InstrumentMethodType = manual ? InstrumentMethodTypeID.MeManual : InstrumentMethodTypeID.MeInstrumentMethod;
            InstrumentID = (InstrumentID)1;
        }

        /// <summary>What the user does by hand (a command or property of the host's command line).</summary>
        public static RunContext Manual()
        {
            return new RunContext(false, false, false, true, new IProgramStep[0]);
        }

        public bool IsSemanticCheck { get; private set; }
        public bool IsReadyCheck { get; private set; }
        public bool IsPreExecCheck { get; private set; }
        public bool IsManual { get; private set; }
        public bool IsSample { get; set; }
        public bool IsExecution { get; set; }
        public bool IsEmergency { get; set; }
        public bool IsPowerFailure { get { return false; } }
        public IProgramSteps ProgramSteps { get; private set; }
        public RetentionTime ProgramTime { get; set; }
        public InstrumentMethodTypeID InstrumentMethodType { get; set; }
        public InstrumentID InstrumentID { get; set; }
        public IUserInfo UserInfo { get { return this; } }
        public object CustomData { get; set; }

        /// <summary>The user of this machine.</summary>
        public string Name { get { return Environment.UserName; } }
        public bool MayOverrideFailedDiagnostics { get { return false; } }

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
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
        }
    }
}
