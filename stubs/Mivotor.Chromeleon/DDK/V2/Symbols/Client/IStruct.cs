// Stand-in for the host kit's structure symbol (V2 symbol table): a group of properties, one of which may stand for the whole.
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface IStruct : ISymbol
    {
        /// <summary>The property that setting the structure itself sets, or null.</summary>
        IProperty DefaultSetProperty { get; }
        /// <summary>The property that reading the structure itself reads, or null.</summary>
        IProperty DefaultGetProperty { get; }
    }
}
