// Stand-in for the host program's symbol table of an instrument: its devices and the system commands a method may call.
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Host.SmartX
{
    public class SymbolTable : ISymbolTable, ISymbol
    {
        /// <summary>The system commands: Wait (until a condition holds), Delay, Message, Log, and the blocks of a program.</summary>
        public static readonly string[] SystemCommands = { "Wait", "Delay", "Message", "Log", "If", "Else", "EndIf", "While", "EndWhile", "Comment" };

        private readonly List<Symbol> m_Children = new List<Symbol>();

        public SymbolTable(IEnumerable<Symbol> devices)
        {
            m_Children.AddRange(devices);
            foreach (string name in SystemCommands)
                m_Children.Add(new CommandSymbol(name, null, AuditLevel.AllUsers));
        }

        public string Name { get { return string.Empty; } }
        public string Path { get { return string.Empty; } }
        public ISymbol Parent { get { return null; } }
        public SymbolType Type { get { return SymbolType.System; } }
        public AuditLevel AuditLevel { get { return AuditLevel.AllUsers; } }
        public ISymbolCollection Children { get { return new SymbolCollection(m_Children); } }

        /// <summary>The instrument's table carries no driver information.</summary>
        public string GetAdditionalInformation()
        {
            return string.Empty;
        }

        /// <summary>A device, a system command, or (dotted) a symbol below a device; null when none.</summary>
        public ISymbol Child(string name)
        {
            int dot = name.IndexOf('.');
            var top = m_Children.FirstOrDefault(c => c.Name == (dot < 0 ? name : name.Substring(0, dot)));
            return top == null || dot < 0 ? top : top.Child(name.Substring(dot + 1));
        }

        public ISymbolCollection ChildrenOfType(SymbolType type)
        {
            return new SymbolCollection(m_Children.Where(c => c.Type == type).ToList());
        }

        public string HelpText { get { return string.Empty; } }
    }
}
