// Stand-in for the host kit's data type of a property or parameter (V2 symbol table).
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface IType
    {
    }
}
