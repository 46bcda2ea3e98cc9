// Stand-in for the host kit's property step (V2 method): a property set to a value expression.
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IPropertyStep : ISymbolStep
    {
        ISymbolValue SymbolValue { get; }
        IValueExpression ValueExpression { get; }
    }
}
