// Stand-in for the host kit's device symbol (V2 symbol table).
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface IDevice : IStruct
    {
    }
}
