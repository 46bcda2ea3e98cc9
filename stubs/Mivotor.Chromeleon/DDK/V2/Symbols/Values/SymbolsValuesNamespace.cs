// Stand-in for the host kit's namespace Symbols.Values (V2), which 007 imports and uses nothing of: one internal marker.
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Values
{
    internal static class NamespaceMarker
    {
    }
}
