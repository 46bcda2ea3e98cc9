// Stand-in for the host program's children of a symbol by name (V2 symbol table).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class SymbolCollection : ISymbolCollection
    {
        private readonly IEnumerable<ISymbol> m_Symbols;

        public SymbolCollection(IEnumerable<ISymbol> symbols)
        {
            m_Symbols = symbols;
        }

        public ISymbol this[string name] { get { return m_Symbols.FirstOrDefault(s => s.Name == name); } }

        public IEnumerator<ISymbol> GetEnumerator()
        {
            return m_Symbols.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
