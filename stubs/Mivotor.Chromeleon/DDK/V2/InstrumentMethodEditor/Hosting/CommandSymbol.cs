// Stand-in for the host program's command symbol (V2 symbol table): a command of a device or of the instrument, its parameters as children.
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class CommandSymbol : Symbol, ICommand
    {
        public CommandSymbol(string name, Symbol parent, AuditLevel auditLevel)
            : base(name, SymbolType.Command, parent, auditLevel)
        {
        }
    }
}
