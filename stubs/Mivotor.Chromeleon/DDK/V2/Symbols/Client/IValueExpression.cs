// Stand-in for the host kit's value expression of a step (V2): the value of a property step or a command parameter, as text.
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface IValueExpression
    {
        /// <summary>The value when it is a number, else null.</summary>
        double? ValueAsConstantDouble { get; }
        /// <summary>Sets the value from text; FormatException when it is no value of the symbol.</summary>
        void Parse(string text, ExpressionParseOptions options);
    }
}
