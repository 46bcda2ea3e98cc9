// Stand-in for the host program's method stage (V2 method): its time steps, kept in time order.
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class Stage : IStage
    {
        private readonly EditMethod m_Method;
        private readonly TimeStepList m_TimeSteps;

        internal Stage(EditMethod method, SeparationMethodStage kind)
        {
            m_Method = method;
            Kind = kind;
            // The host calls the stage of the settings before the run by its own name.
            Name = kind == SeparationMethodStage.DeviceCommands ? "InstrumentSetup" : kind.ToString();
            Time = MethodTime.Zero;
            m_TimeSteps = new TimeStepList(this);
        }

        /// <summary>A named stage of a smart method, starting at the given method time with a time step there.</summary>
        public Stage(string name, MethodTime time)
        {
            Kind = SeparationMethodStage.SmartStartup;
            Name = name;
            Time = time;
            m_TimeSteps = new TimeStepList(this);
            GetTimeStep(time.Minutes, true);
        }

        public SeparationMethodStage Kind { get; private set; }
        public string Name { get; private set; }
        public MethodTime Time { get; set; }
        public MethodTime Duration { get { return m_TimeSteps.Count == 0 ? MethodTime.Zero : MethodTime.FromMinutes(((TimeStep)m_TimeSteps[m_TimeSteps.Count - 1]).Time); } }
        public ITimeStepCollection TimeSteps { get { return m_TimeSteps; } }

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
            var added = new TimeStep(m_Method, time, this);
            m_TimeSteps.Insert(i, added);
            return added;
        }

        private class TimeStepList : List<ITimeStep>, ITimeStepCollection
        {
            private readonly Stage m_Stage;

            public TimeStepList(Stage stage)
            {
                m_Stage = stage;
            }

            public ITimeStep GetOrCreateTimeStep(MethodTime time)
            {
                return m_Stage.GetTimeStep(time.Minutes, true);
            }
        }
    }
}
