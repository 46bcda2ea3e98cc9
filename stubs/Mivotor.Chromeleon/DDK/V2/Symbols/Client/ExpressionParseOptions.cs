// Stand-in for the host kit's options of parsing a value expression (V2 method).
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public enum ExpressionParseOptions
    {
        None,
        /// <summary>The text must name a symbol of the method's symbol table.</summary>
        Validate,
    }
}
