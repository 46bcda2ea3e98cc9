// Stand-in for the host kit's range of a data type (V2 symbol table).
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface IRange<T>
    {
        T Minimum { get; }
        T Maximum { get; }
    }
}
