// Stand-in for the host kit's value expression of a step (V2 method): the text a value is given by.
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface IValueExpression
    {
        /// <summary>Takes the text as the expression; with Validate, FormatException when it names no symbol of the method's symbol table.</summary>
        void Parse(string text, ExpressionParseOptions options);
    }
}
