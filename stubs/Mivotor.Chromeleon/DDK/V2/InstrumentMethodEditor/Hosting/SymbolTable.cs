// Stand-in for the host program's symbol table of a method (V2): the devices, and the host's own commands beside them.
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class SymbolTable : ISymbol
    {
        private readonly List<Symbol> m_Roots;

        /// <summary>The devices, and the host's command Wait (its one parameter: the path of the condition waited for).</summary>
        public SymbolTable(IEnumerable<Symbol> devices)
        {
            m_Roots = devices.ToList();
            m_Roots.Add(new Command("Wait", null, default(AuditLevel), "Condition"));
        }

        public string Path { get { return string.Empty; } }
        public string Name { get { return string.Empty; } }
        public AuditLevel AuditLevel { get { return default(AuditLevel); } }
        public ISymbolCollection Children { get { return new SymbolCollection(m_Roots); } }

        public ISymbol Child(string name)
        {
            return Children[name];
        }

        public IEnumerable<ISymbol> ChildrenOfType(SymbolType type)
        {
            return m_Roots.Where(s => s.Type == type);
        }

        /// <summary>The symbol at a full dotted path, or null.</summary>
        public Symbol Find(string path)
        {
            int dot = path.IndexOf('.');
            var root = (Symbol)Child(dot < 0 ? path : path.Substring(0, dot));
            return root == null || dot < 0 ? root : root.Find(path.Substring(dot + 1));
        }
    }
}
