// Stand-in for the host kit's range of a numeric data type (V2 symbol table).
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface INumericRange
    {
        double Minimum { get; }
        double Maximum { get; }
    }
}
