// Stand-in for the host kit's symbol type (V2 symbol table).
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public enum SymbolType
    {
        Device,
        System,
        Property,
        Command,
        /// <summary>A data channel of a detector.</summary>
        Channel,
    }
}
