// Stand-in for the host kit's ISymbol: a node of the symbol tree (device, struct, property, command).
namespace Mivotor.Chromeleon.Symbols
{
    public interface ISymbol
    {
        string Name { get; }
    }
}
