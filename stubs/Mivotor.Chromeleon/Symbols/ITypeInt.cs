// Stand-in for the host kit's ITypeInt: an integer type with limits and named values.
namespace Mivotor.Chromeleon.Symbols
{
    public interface ITypeInt : IType
    {
        void AddNamedValue(string name, int value);
    }
}
