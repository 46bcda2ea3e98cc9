// Stand-in for the host kit's string property symbol (V2 symbol table).
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface IStringProperty : ISymbol
    {
        string Value { get; }
    }
}
