// Stand-in for the host kit's plug-in frame namespace (Mivotor.Chromeleon.DDK.V2.PluginFrame): parts import it and use none of its types, so it holds one internal marker.
namespace Mivotor.Chromeleon.DDK.V2.PluginFrame
{
    internal static class NamespaceMarker
    {
    }
}
