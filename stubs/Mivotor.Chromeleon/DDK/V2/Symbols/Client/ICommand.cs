// Stand-in for the host kit's command symbol (V2 symbol table).
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface ICommand : ISymbol
    {
    }
}
