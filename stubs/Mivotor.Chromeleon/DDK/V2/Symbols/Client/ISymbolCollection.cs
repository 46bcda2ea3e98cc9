// Stand-in for the host kit's list of symbols (V2 symbol table): the children of a symbol, also by name.
using System.Collections.Generic;

namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface ISymbolCollection : IEnumerable<ISymbol>
    {
        /// <summary>The symbol of that name, or null.</summary>
        ISymbol this[string name] { get; }
        int Count { get; }
    }
}
