// Stand-in for the host kit's ITypeDouble: a floating-point type with limits and precision.
namespace Mivotor.Chromeleon.Symbols
{
    public interface ITypeDouble : IDataType
    {
        double Minimum { get; }
        double Maximum { get; }
    }
}
