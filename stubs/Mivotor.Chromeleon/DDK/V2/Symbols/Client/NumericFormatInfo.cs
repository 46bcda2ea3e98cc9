// Stand-in for the host kit's numeric format (V2 symbol table): the default writes a value with its type's digits, no unit.
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public sealed class NumericFormatInfo : FormatInfo
    {
        public static readonly NumericFormatInfo DefaultFormat = new NumericFormatInfo();
    }
}
