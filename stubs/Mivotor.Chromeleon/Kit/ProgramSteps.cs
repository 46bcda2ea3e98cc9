// Stand-in for the host program's list of a program's steps (behind IProgramSteps).
using System.Collections;
using System.Collections.Generic;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class ProgramSteps : IProgramSteps
    {
        private readonly IList<IProgramStep> m_Steps;

        public ProgramSteps(IList<IProgramStep> steps)
        {
            m_Steps = steps;
        }

        public int Count { get { return m_Steps.Count; } }
        public IEnumerator<IProgramStep> GetEnumerator() { return m_Steps.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
