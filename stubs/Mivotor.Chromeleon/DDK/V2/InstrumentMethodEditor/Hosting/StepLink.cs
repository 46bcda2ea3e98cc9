// Stand-in for the host program's link of a control to a property step (V2 editor).
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class StepLink : IStepLink
    {
        private readonly SymbolStep m_Step;

        internal StepLink(ISymbol symbol, IEditorComponent component, SymbolStep step)
        {
            Symbol = symbol;
            Component = component;
            m_Step = step;
        }

        public ISymbol Symbol { get; private set; }
        public IEditorComponent Component { get; private set; }
        /// <summary>The step while it stands in the method, else null.</summary>
        public ISymbolStep ConnectedStep { get { return m_Step.Owner == null ? null : m_Step; } }
        public ISymbolValue PropertySymbolValue { get { return m_Step.SymbolValue; } }
    }
}
