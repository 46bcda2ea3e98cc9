// Stand-in for the host program's run context of a preflight check (behind IRunContext): the program's steps, checked against the devices' current values.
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
            ProgramSteps = steps;
        }

        public bool IsSemanticCheck { get; private set; }
        public bool IsReadyCheck { get; private set; }
        public bool IsPreExecCheck { get; private set; }
        public bool IsManual { get; private set; }
        public IEnumerable<IProgramStep> ProgramSteps { get; private set; }

        /// <summary>The program starts from the values the devices hold now.</summary>
        public IPrecondition Precondition(IDevice device)
        {
            return new Precondition();
        }
    }
}
