// Stand-in for the host kit's channel symbol (V2 symbol table): a data channel of a device.
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface IChannel : ISymbol
    {
    }
}
