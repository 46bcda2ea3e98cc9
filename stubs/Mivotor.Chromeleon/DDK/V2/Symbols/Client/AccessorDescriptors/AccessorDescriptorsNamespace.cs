// Stand-in for the host kit's namespace Symbols.Client.AccessorDescriptors (V2), which 018 imports and uses nothing of: one internal marker.
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client.AccessorDescriptors
{
    internal static class NamespaceMarker
    {
    }
}
