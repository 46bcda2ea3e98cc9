// Stand-in for the host kit's value expression of a step (V2): a constant, a symbol's value or a small expression, as text.
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.Symbols
{
    public interface IValueExpression
    {
        /// <summary>The number, when the expression is a numeric constant; else null.</summary>
        double? ValueAsConstantDouble { get; set; }
        /// <summary>The text, when the expression is a constant; else null.</summary>
        string ValueAsConstantString { get; }
        string Format(ExpressionFormatOptions options);
        void Parse(string text);
        void Parse(string text, ExpressionParseOptions options);
    }


    public enum ExpressionFormatOptions
    {
        None,
        /// <summary>Write a constant in the type's format.</summary>
        UseFormat,
    }
}
