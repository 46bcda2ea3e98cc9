// Stand-in for the host kit's value expression of a step (V2): a constant, a symbol's value or a small expression, as text.
namespace Mivotor.Chromeleon.DDK.V2.Symbols
{
    public interface IValueExpression
    {
        /// <summary>The number, when the expression is a numeric constant; else null.</summary>
        double? ValueAsConstantDouble { get; }
        /// <summary>The text, when the expression is a constant; else null.</summary>
        string ValueAsConstantString { get; }
        string Format(ExpressionFormatOptions options);
        void Parse(string text);
        void Parse(string text, ExpressionParseOptions options);
    }

    [System.Flags]
    public enum ExpressionParseOptions
    {
        None = 0,
        /// <summary>Take the text as a value's binding text (a number in the property's format).</summary>
        BindingValues = 1,
        /// <summary>Take a number as a constant.</summary>
        ScalarConstants = 2,
        SkipTaskInvoke = 4,
        /// <summary>Check the text as the method will run it (the stand-in keeps any text as the expression).</summary>
        Validate = 8,
    }

    public enum ExpressionFormatOptions
    {
        None,
        /// <summary>Write a constant in the type's format.</summary>
        UseFormat,
    }
}
