// Stand-in for the host kit's ITypeDouble: a floating-point type with limits and precision.
namespace Mivotor.Chromeleon.Symbols
{
    public interface ITypeDouble : IType
    {
        int Digits { get; set; }
    }
}
