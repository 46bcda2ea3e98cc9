// Stand-in for the host kit's numeric format (V2 symbol table): the default writes a value with its type's digits, no unit.
namespace Mivotor.Chromeleon.DDK.V2.Symbols
{
    public class NumericFormatInfo : FormatInfo
    {
        public static readonly new NumericFormatInfo DefaultFormat = new NumericFormatInfo();

        public NumericFormatInfo()
            : base(false)
        {
        }

        public NumericFormatInfo(bool useNames)
            : base(useNames)
        {
        }

        /// <summary>Appends the type's unit.</summary>
        public bool UseUnits { get; set; }
    }
}
