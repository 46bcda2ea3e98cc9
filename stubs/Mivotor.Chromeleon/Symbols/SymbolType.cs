// Stand-in for the host kit's SymbolType: what kind of symbol a symbol is.
namespace Mivotor.Chromeleon.Symbols
{
    public enum SymbolType
    {
        DEVICE,
        PROPERTY,
        COMMAND,
        STRUCT,
        FLUIDICS_COMPONENT,
        Container,
    }
}
