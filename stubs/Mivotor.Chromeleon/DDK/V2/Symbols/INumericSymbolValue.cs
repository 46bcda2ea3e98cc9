// Stand-in for the host kit's numeric symbol value (V2).
namespace Mivotor.Chromeleon.DDK.V2.Symbols
{
    public interface INumericSymbolValue : ISymbolValue
    {
        double? Value { get; set; }
    }
}
