// Stand-in for the host program's symbol table of a method (V2): the devices, and the host's own commands beside them.
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Driver;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class SymbolTable : ISymbolTable
    {
        private readonly List<Symbol> m_Roots;

        /// <summary>The devices, and the host's command Wait (its parameter: the path of the condition waited for).</summary>
        public SymbolTable(IEnumerable<Symbol> devices)
        {
            m_Roots = devices.ToList();
            m_Roots.Add(new CommandSymbol("Wait", null, default(AuditLevel)));
        }

        /// <summary>The symbol at a full dotted path, or null.</summary>
        public Symbols.Client.ISymbol Child(string name)
        {
            int dot = name.IndexOf('.');
            var root = m_Roots.FirstOrDefault(s => s.Name == (dot < 0 ? name : name.Substring(0, dot)));
            return root == null || dot < 0 ? root : root.Find(name.Substring(dot + 1));
        }
    }
}
