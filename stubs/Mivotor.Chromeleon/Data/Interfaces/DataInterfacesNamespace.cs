// Stand-in for the host's namespace Data.Interfaces, which 007 imports and uses nothing of: one internal marker.
namespace Mivotor.Chromeleon.Data.Interfaces
{
    internal static class NamespaceMarker
    {
    }
}
