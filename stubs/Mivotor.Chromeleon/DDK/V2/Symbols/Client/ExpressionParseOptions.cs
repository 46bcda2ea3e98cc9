// Stand-in for the host kit's options of parsing a step's value expression (V2).
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public enum ExpressionParseOptions
    {
        None = 0,
    }
}
