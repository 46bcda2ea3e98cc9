// Stand-in for the host kit's property symbol (V2 symbol table): a symbol with a value of a type.
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface IProperty : ISymbol
    {
        IType ValueType { get; }
    }
}
