// Stand-in for the host kit's ITypeString: a string type of a maximum length.
namespace Mivotor.Chromeleon.Symbols
{
    public interface ITypeString : IType
    {
    }
}
