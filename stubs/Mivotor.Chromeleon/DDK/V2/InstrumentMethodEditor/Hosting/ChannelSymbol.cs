// Stand-in for the host program's channel symbol (V2 symbol table): a data channel of a device.
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class ChannelSymbol : StructSymbol, IChannel
    {
        public ChannelSymbol(string name, Symbol parent, AuditLevel auditLevel)
            : base(name, SymbolType.Channel, parent, auditLevel)
        {
        }
    }
}
