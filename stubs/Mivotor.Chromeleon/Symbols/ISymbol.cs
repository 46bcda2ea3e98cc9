// Stand-in for the host kit's ISymbol: a node of the symbol tree (device, struct, property, command).
namespace Mivotor.Chromeleon.Symbols
{
    public interface ISymbol
    {
        string Name { get; }
        /// <summary>The symbol it belongs to (a device's properties, commands and structs: the device; a struct's properties: the struct); null for a device.</summary>
        ISymbol Owner { get; }
    }
}
