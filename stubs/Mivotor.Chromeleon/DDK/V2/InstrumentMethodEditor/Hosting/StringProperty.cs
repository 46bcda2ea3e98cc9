// Stand-in for the host program's string property symbol (V2 symbol table), with the value the driver gives it.
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class StringProperty : Symbol, IStringProperty
    {
        public StringProperty(string name, Symbol parent, AuditLevel auditLevel, string value)
            : base(name, SymbolType.Property, parent, auditLevel)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }
}
