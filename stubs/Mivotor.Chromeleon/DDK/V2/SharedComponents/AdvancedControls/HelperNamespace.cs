// Stand-in for the host kit's advanced control helpers namespace (V2 shared components): parts import it and use none of its types, so it holds one internal marker.
namespace Mivotor.Chromeleon.DDK.V2.SharedComponents.AdvancedControls.Helper
{
    internal static class NamespaceMarker
    {
    }
}
