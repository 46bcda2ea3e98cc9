// Stand-in for the host program's list of symbols (V2 symbol table): a symbol's children, also by name.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class SymbolCollection : ISymbolCollection
    {
        private readonly IList<Symbol> m_Symbols;

        public SymbolCollection(IList<Symbol> symbols)
        {
            m_Symbols = symbols;
        }

        public ISymbol this[string name] { get { return m_Symbols.FirstOrDefault(s => s.Name == name); } }
        public int Count { get { return m_Symbols.Count; } }

        public IEnumerator<ISymbol> GetEnumerator()
        {
            return m_Symbols.Cast<ISymbol>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
