// Stand-in for the host kit's symbol type (V2 symbol table).
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public enum SymbolType
    {
        /// <summary>The instrument: the root of the symbol table, holding the devices.</summary>
        Instrument,
        Device,
        System,
        Property,
        Command,
        Channel,
        /// <summary>A parameter of a command.</summary>
        Parameter,
    }
}
