// Stand-in for the host kit's numeric property symbol (V2 symbol table).
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface INumericProperty : IProperty
    {
        ITypeNumeric DataType { get; }
    }
}
