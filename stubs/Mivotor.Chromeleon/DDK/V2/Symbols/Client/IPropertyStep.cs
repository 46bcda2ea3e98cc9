// Stand-in for the host kit's property step (V2 method): a property setting in a time step, with its value.
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface IPropertyStep : ISymbolStep
    {
        ISymbolValue SymbolValue { get; }
    }
}
