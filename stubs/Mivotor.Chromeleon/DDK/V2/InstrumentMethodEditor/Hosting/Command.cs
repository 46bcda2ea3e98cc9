// Stand-in for the host program's command symbol (V2 symbol table), with the names of its parameters.
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class Command : Symbol, ICommand
    {
        public Command(string name, Symbol parent, AuditLevel auditLevel, params string[] parameters)
            : base(name, SymbolType.Command, parent, auditLevel)
        {
            Parameters = parameters;
        }

        public IList<string> Parameters { get; private set; }
    }
}
