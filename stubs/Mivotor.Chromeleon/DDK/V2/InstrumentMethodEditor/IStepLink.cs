// Stand-in for the host kit's link of a control to a property's step in one stage of the method (V2).
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IStepLink
    {
        ISymbol Symbol { get; }
        /// <summary>The part of the page that writes the step; disabled, the step leaves the method.</summary>
        IEditorComponent Component { get; }
        /// <summary>The step of the property in the stage's first time step, or null.</summary>
        ISymbolStep ConnectedStep { get; }
        /// <summary>The property's value in that step (written into the method when set).</summary>
        ISymbolValue PropertySymbolValue { get; }
    }
}
