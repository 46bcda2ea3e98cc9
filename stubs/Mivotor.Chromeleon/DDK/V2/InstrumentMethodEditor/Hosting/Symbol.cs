// Stand-in for the host program's symbol table (V2): a node of a device's tree, as the host builds it from the driver.
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class Symbol : ISymbol
    {
        private readonly List<Symbol> m_Children = new List<Symbol>();

        public Symbol(string name, SymbolType type, Symbol parent, AuditLevel auditLevel)
        {
            Name = name;
            Type = type;
            Parent = parent;
            AuditLevel = auditLevel;
            if (parent != null)
                parent.m_Children.Add(this);
        }

        public string Name { get; private set; }
        public SymbolType Type { get; private set; }
        public Symbol Parent { get; private set; }
        public AuditLevel AuditLevel { get; private set; }
        /// <summary>Of a device: the id of its driver, which picks the editor plug-in.</summary>
        public string DriverId { get; set; }
        public string HelpText { get; set; }
        public IList<Symbol> Children { get { return m_Children; } }
        ISymbol ISymbol.Parent { get { return Parent; } }
        ISymbolCollection ISymbol.Children { get { return new SymbolCollection(m_Children); } }
        /// <summary>Dotted from the device: the instrument at the root has no name and is not part of it.</summary>
        public string Path { get { return Parent == null || Parent.Name.Length == 0 ? Name : Parent.Path + "." + Name; } }
        /// <summary>The driver's additional information (XML); empty when it gives none.</summary>
        public string AdditionalInformation { get; set; } = string.Empty;

        public string GetAdditionalInformation()
        {
            return AdditionalInformation;
        }


        public ISymbol Child(string name)
        {
            return name.IndexOf('.') >= 0 ? Find(name) : m_Children.FirstOrDefault(c => c.Name == name);
        }

        /// <summary>A standalone device is a device too.</summary>
        public ISymbolCollection ChildrenOfType(SymbolType type)
        {
            return new SymbolCollection(m_Children.Where(c => c.Type == type || (type == SymbolType.Device && c.Type == SymbolType.StandaloneDevice)).ToList());
        }

        /// <summary>The symbol at a dotted path below this one, or null.</summary>
        public Symbol Find(string relativePath)
        {
            Symbol s = this;
            foreach (string part in relativePath.Split('.'))
                if ((s = (Symbol)s?.Child(part)) == null)
                    return null;
            return s;
        }

        public override string ToString()
        {
            return Path;
        }
    }
}
