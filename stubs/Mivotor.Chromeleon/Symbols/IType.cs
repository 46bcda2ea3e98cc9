// Stand-in for the host kit's IType: a symbol's data type (string, int or double).
namespace Mivotor.Chromeleon.Symbols
{
    public interface IType : IDataType
    {
    }
}
