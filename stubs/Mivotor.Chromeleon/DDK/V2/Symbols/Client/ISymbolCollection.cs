// Stand-in for the host kit's children of a symbol (V2 symbol table), by name.
using System.Collections.Generic;

namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface ISymbolCollection : IEnumerable<ISymbol>
    {
        /// <summary>The child of that name, or null.</summary>
        ISymbol this[string name] { get; }
    }
}
