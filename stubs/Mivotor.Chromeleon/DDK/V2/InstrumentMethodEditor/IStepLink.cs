// Stand-in for the host kit's step link (V2): a property's step that the method keeps at a stage for a component.
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IStepLink
    {
        ISymbol Symbol { get; }
        IEditorComponent Component { get; }
        /// <summary>The property's step in the method, or null while it has none.</summary>
        ISymbolStep ConnectedStep { get; }
        /// <summary>The value of the property in the method, as a page edits it.</summary>
        ISymbolValue PropertySymbolValue { get; }
    }
}
