// Stand-in for the host kit's numeric data type of a property (V2 symbol table).
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface ITypeNumeric
    {
        string ToString(double value, NumericFormatInfo format);
    }
}
