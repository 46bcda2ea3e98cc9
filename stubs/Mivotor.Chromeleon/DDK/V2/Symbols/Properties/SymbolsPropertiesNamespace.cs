// Stand-in for the host kit's namespace Symbols.Properties (V2), which 007 imports and uses nothing of: one internal marker.
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Properties
{
    internal static class NamespaceMarker
    {
    }
}
