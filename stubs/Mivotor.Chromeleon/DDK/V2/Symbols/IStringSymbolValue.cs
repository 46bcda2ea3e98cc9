// Stand-in for the host kit's text symbol value (V2).
namespace Mivotor.Chromeleon.DDK.V2.Symbols
{
    public interface IStringSymbolValue : ISymbolValue
    {
        string Value { get; }
    }
}
