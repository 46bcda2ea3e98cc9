// Stand-in for the host kit's command symbol (V2 symbol table); its children are its parameters.
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface ICommand : ISymbol
    {
        /// <summary>The parameter of that name, or null.</summary>
        ISymbol FindParameter(string name);
    }
}
