// Stand-in for the host kit's text data type (V2 symbol table).
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface ITypeString : IType
    {
    }
}
