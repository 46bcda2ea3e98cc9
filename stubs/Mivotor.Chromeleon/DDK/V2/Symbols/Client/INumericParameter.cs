// Stand-in for the host kit's numeric parameter of a command (V2 symbol table).
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface INumericParameter : ISymbol
    {
        IType ValueType { get; }
        ITypeNumeric DataType { get; }
        /// <summary>True when a command step must give the parameter.</summary>
        bool Required { get; }
    }
}
