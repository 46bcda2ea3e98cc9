// Stand-in for the namespace GC7890BaseSchemaHelper of the maker's GC7890 driver library: the config
// helper imports it but uses none of its members, so it holds no type that anything calls.
namespace GC7890BaseSchemaHelper
{
    internal static class NamespaceMarker
    {
    }
}
