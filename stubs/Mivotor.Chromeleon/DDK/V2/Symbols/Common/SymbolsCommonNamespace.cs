// Stand-in for the host kit's namespace Mivotor.Chromeleon.DDK.V2.Symbols.Common: 022 imports it and uses none of its types, so it holds one internal marker.
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Common
{
    internal static class NamespaceMarker
    {
    }
}
