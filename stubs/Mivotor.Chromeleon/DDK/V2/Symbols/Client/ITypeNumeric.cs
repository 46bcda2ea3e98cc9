// Stand-in for the host kit's numeric data type of a property (V2 symbol table).
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface ITypeNumeric
    {
        INumericRange Range { get; }
        /// <summary>Decimals a value is written and kept with.</summary>
        int Digits { get; }
        string DefaultUnit { get; }
        string ToString(double value);
        string ToString(double value, FormatInfo format);
    }
}
