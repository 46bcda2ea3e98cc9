// Stand-in for the host kit's help manager namespace (Mivotor.HelpManager): parts import it and use none of its types, so it holds one internal marker.
namespace Mivotor.HelpManager
{
    internal static class NamespaceMarker
    {
    }
}
