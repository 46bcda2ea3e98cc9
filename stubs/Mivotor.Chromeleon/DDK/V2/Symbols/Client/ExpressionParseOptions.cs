// Stand-in for the host kit's options of parsing a step's value expression (V2 symbol table).
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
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
        /// <summary>Read a number in the data type the step has now.</summary>
        UseCurrentDataType = 16,
        Strict = 32,
        CheckForLegalValue = 64,
    }
}
