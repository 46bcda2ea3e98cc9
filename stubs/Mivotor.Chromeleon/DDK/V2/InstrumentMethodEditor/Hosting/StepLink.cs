// Stand-in for the host program's step link (V2 method): a property's step in the first time step of a stage, which the method keeps for a component.
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class StepLink : IStepLink
    {
        private readonly EditMethod m_Method;
        private readonly SeparationMethodStage m_Stage;

        internal StepLink(EditMethod method, INumericProperty property, IEditorComponent component, SeparationMethodStage stage)
        {
            m_Method = method;
            m_Stage = stage;
            Symbol = property;
            Component = component;
            if (ConnectedStep == null)
                method.PutStep(new SymbolStep(property) { Value = (property as NumericProperty)?.Default }, stage, 0);
        }

        public ISymbol Symbol { get; private set; }
        public IEditorComponent Component { get; private set; }

        public ISymbolStep ConnectedStep
        {
            get
            {
                var time = m_Method.Stage(m_Stage).TimeSteps.FirstOrDefault();
                return time == null ? null : time.SymbolSteps.FirstOrDefault(s => s.Symbol == Symbol);
            }
        }

        /// <summary>The step's value, or null once the step left the method.</summary>
        public ISymbolValue PropertySymbolValue
        {
            get
            {
                var step = ConnectedStep as SymbolStep;
                return step == null ? null : step.SymbolValue;
            }
        }
    }
}
