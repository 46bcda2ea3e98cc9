// Stand-in for the host program's method stage (V2 method): its time steps, kept in time order.
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class Stage : IStage
    {
        private readonly EditMethod m_Method;
        private readonly List<ITimeStep> m_TimeSteps = new List<ITimeStep>();

        internal Stage(EditMethod method, SeparationMethodStage kind)
        {
            m_Method = method;
            Kind = kind;
        }

        public SeparationMethodStage Kind { get; private set; }
        public IList<ITimeStep> TimeSteps { get { return m_TimeSteps; } }

        private Symbols.MethodTime? m_Time;

        /// <summary>Where the stage ends: as set, else at its last time step (0 without one).</summary>
        public Symbols.MethodTime Time
        {
            get { return m_Time ?? Symbols.MethodTime.FromSeconds(m_TimeSteps.Count == 0 ? 0 : ((TimeStep)m_TimeSteps[m_TimeSteps.Count - 1]).Time * 60); }
            set { m_Time = value; }
        }

        /// <summary>The time step at that time; with create, a new one is put in time order.</summary>
        public TimeStep GetTimeStep(double time, bool create)
        {
            int i = 0;
            for (; i < m_TimeSteps.Count; i++)
            {
                var step = (TimeStep)m_TimeSteps[i];
                if (step.Time == time)
                    return step;
                if (step.Time > time)
                    break;
            }
            if (!create)
                return null;
            var added = new TimeStep(m_Method, time);
            m_TimeSteps.Insert(i, added);
            return added;
        }
    }
}
