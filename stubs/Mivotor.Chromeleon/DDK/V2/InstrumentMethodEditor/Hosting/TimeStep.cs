// Stand-in for the host program's time step (V2 method): the steps of a stage at one time (minutes).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class TimeStep : ITimeStep
    {
        private readonly StepList m_Steps;

        internal TimeStep(EditMethod method, double time, Stage stage)
        {
            Time = time;
            Stage = stage;
            m_Steps = new StepList(this, method);
        }

        public double Time { get; private set; }
        public IStage Stage { get; private set; }
        public ISymbolStepCollection SymbolSteps { get { return m_Steps; } }

        public void Remove()
        {
            while (m_Steps.Count > 0)
                m_Steps.RemoveAt(m_Steps.Count - 1);
            ((Stage)Stage).TimeSteps.Remove(this);
        }
        /// <summary>The device settings before the run stand at the initial time; other steps at their minutes.</summary>
        MethodTime ITimeStep.Time { get { return ((Stage)Stage).Kind == SeparationMethodStage.DeviceCommands ? MethodTime.Initial : MethodTime.FromMinutes(Time); } }

        /// <summary>Keeps each step's Owner and tells the method of every change; it is read by a copy, as a page's background
        /// worker (007's preview) reads the steps while the page changes them.</summary>
        private class StepList : Collection<ISymbolStep>, ISymbolStepCollection
        {
            public new IEnumerator<ISymbolStep> GetEnumerator()
            {
                lock (Items)
                    return new List<ISymbolStep>(Items).GetEnumerator();
            }

            IEnumerator<ISymbolStep> IEnumerable<ISymbolStep>.GetEnumerator() { return GetEnumerator(); }
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }

            public void Insert(ISymbolStep newStep, ISymbolStep before)
            {
                int index = IndexOf(before);
                Insert(index < 0 ? Count : index, newStep);
            }

            private readonly TimeStep m_TimeStep;
            private readonly EditMethod m_Method;

            public StepList(TimeStep timeStep, EditMethod method)
            {
                m_TimeStep = timeStep;
                m_Method = method;
            }

            protected override void InsertItem(int index, ISymbolStep item)
            {
                var step = (SymbolStep)item;
                if (step.Owner != null)
                    step.Remove();
                lock (Items)
                    base.InsertItem(System.Math.Min(index, Count), step);
                step.Owner = m_TimeStep;
                m_Method?.OnChanged();
            }

            protected override void RemoveItem(int index)
            {
                ((SymbolStep)this[index]).Owner = null;
                lock (Items)
                    base.RemoveItem(index);
                m_Method?.OnChanged();
            }

            protected override void SetItem(int index, ISymbolStep item)
            {
                RemoveItem(index);
                InsertItem(index, item);
            }

            protected override void ClearItems()
            {
                while (Count > 0)
                    RemoveItem(Count - 1);
            }
        }
    }
}
